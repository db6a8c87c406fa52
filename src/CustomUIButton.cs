/*
 * Configures a button inside a UIOption. A click runs the given action and then hides the option,
 * the label is set, and the box collider is resized to the laid-out rectangle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CustomUIButton : CustomButton
{
    public void Set(UnityAction action, string text, UIOption option)
    {
        actionClick.RemoveAllListeners();
        actionClick.AddListener(action);
        actionClick.AddListener(delegate
        {
            option.gameObject.SetActive(false);
        });
        GetComponentInChildren<TextMeshProUGUI>().text = text;
        // The layout is rebuilt first so that sizeDelta reflects the new text before the collider
        // is sized from it.
        LayoutRebuilder.ForceRebuildLayoutImmediate(option.GetComponent<RectTransform>());
        Vector2 size = GetComponent<RectTransform>().sizeDelta;
        // The centre is shifted left by half the width, so the collider spans the full rect width
        // from there.
        GetComponent<BoxCollider>().center = new Vector3(-size.x / 2, 0, 0);
        GetComponent<BoxCollider>().size = new(size.x, size.y, 2);
    }
}
