/*
 * Pulls every child toward the local origin each frame at ten units per second of
 * MTimeSystem.scaledDeltaTime, and yaws each child by ten degrees per unit of x offset.
 */
using UnityEngine;

public class IngameInsidePocket : MonoBehaviour
{
    [SerializeField] private Transform pocketToward;
    private void Update()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).transform.localPosition = Vector3.MoveTowards(transform.GetChild(i).transform.localPosition, Vector3.zero, MTimeSystem.scaledDeltaTime * 10);
            transform.GetChild(i).localEulerAngles = new Vector3(0, transform.GetChild(i).transform.localPosition.x * 10, 0);
        }
        CustomButton[] buttons = GetComponentsInChildren<CustomButton>();
        foreach (var item in buttons)
        {
            item.SetInteractable(true);
        }
        if (Input.GetKeyDown(KeyCode.I) && transform.childCount > 0)
            transform.GetChild(0).SetParent(pocketToward);
    }
}
