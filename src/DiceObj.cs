/*
 * Scales a dice object to 1.3 times its 0.04 base size while hovered and back when not. A click
 * disables and unhovers its CustomButton if it has one.
 */
using UnityEngine;

public class DiceObj : MonoBehaviour
{
    Vector3 _originVector;

    public void Start()
    {
        _originVector = Vector3.one * 0.04f;
    }
    public void Hovered()
    {
        transform.localScale = _originVector * 1.3f;
    }
    public void UnHovered()
    {
        transform.localScale = _originVector * 1;
    }
    public void Clicked()
    {
        var button = transform.GetComponent<CustomButton>();
        button?.SetInteractable(false);
        button?.SetHover(false);
    }
}
