/*
 * Spreads its children in a row at z 3, moving them on Time.deltaTime and yawing each by ten
 * degrees per unit of x. It then passes the frame to the mouse handler or the pad handler, as
 * chosen by the public _mouseMode flag.
 */
using UnityEngine;

public class IngamePocket : MonoBehaviour
{
    bool _lock = false;
    int selected;

    [SerializeField] private Transform insidePocket;

    [SerializeField] private Canvas canvas;

    [SerializeField] private IngameHand ingameHand;

    private void Update()
    {
        // centre is the middle index, so with 4 children they sit at x -1.125, -0.375, 0.375 and
        // 1.125 at 0.75 spacing.
        float centre = transform.childCount / 2f - 0.5f;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).transform.localPosition = Vector3.MoveTowards(transform.GetChild(i).transform.localPosition, new Vector3((i - centre) * 0.75f, 0, 3), Time.deltaTime * 10);
            // The angle follows the current x rather than the target, so a child turns as it
            // slides; the outer one of four ends near 11.25 degrees.
            transform.GetChild(i).localEulerAngles = new Vector3(0, transform.GetChild(i).transform.localPosition.x * 10, 0);
        }
        if (_mouseMode)
            UpdateMouseMode();
        else
            UpdatePadMode();
    }

    void UpdateMouseMode()
    {
    }

    void UpdatePadMode()
    {
    }

    void SelectDice(Dice dice)
    {
    }

    public bool _mouseMode = true;
}
