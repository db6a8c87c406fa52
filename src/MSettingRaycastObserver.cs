/*
 * Runs the settings menu from the mouse or a gamepad. The mouse path raycasts the UI layer to
 * hover buttons, pushes on press, and clicks only when the release lands on the button that was
 * pushed. The gamepad path has two modes: left mode moves through the leftbuttons tabs vertically,
 * skipping inactive ones, and East clicks the focused tab and enters right mode. Right mode moves
 * virtualIndex over the rows of whichever panel is open, lights that row's background object, and
 * turns stick tilts or East presses into clicks on buttons picked by fixed indexes. A stick action
 * needs dtime at or below 0, then sets it to maxdtime, and returning the stick inside the deadzone
 * clears it to 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class MSettingRaycastObserver : MRaycastObserver
{
    /// <summary>
    /// True while the gamepad focus is on the tab list, and false while it is on the rows of the
    /// open panel.
    /// </summary>
    private bool leftMode;
    [SerializeField] List<MVirtualButton> leftbuttons;

    [SerializeField] List<MVirtualButton> ScreenButtons;
    [SerializeField] List<MVirtualButton> GraphicButtons;
    [SerializeField] List<MVirtualButton> SoundButtons;
    [SerializeField] MVirtualButton buttonWest;

    [SerializeField] MToggleButtonManager graphicLevel;

    /// <summary>
    /// Row highlight objects for each panel; every update hides them all, then RightMode shows only
    /// the current row.
    /// </summary>
    [SerializeField] GameObject[] Graphicback;
    [SerializeField] GameObject[] Screenback;
    [SerializeField] GameObject[] Soundback;
    /// <summary>
    /// Current row in the open panel, clamped to that panel's background count.
    /// </summary>
    int virtualIndex = 0;

    /// <summary>
    /// Focuses the first tab and clicks it without sound, so the menu opens on that category.
    /// </summary>
    public void OnOpen()
    {
        leftMode = true;
        PointedButton?.UnHover();
        PointedButton = leftbuttons[0];
        (leftbuttons[0] as MToggleButton).ClickWithoutSound();
    }

    public bool GetMode()
    {
        return leftMode;
    }

    protected override void MouseUpdate()
    {
        // Mouse use resets the gamepad state, so a later pad input starts in left mode at row 0.
        dtime = 0;
        virtualIndex = 0;
        leftMode = true;

        foreach (GameObject one in Graphicback)
        {
            one.gameObject.SetActive(false);
        }
        foreach (GameObject one in Screenback)
        {
            one.gameObject.SetActive(false);
        }
        foreach (GameObject one in Soundback)
        {
            one.gameObject.SetActive(false);
        }

        Vector3 mousePos = Input.mousePosition;
        Physics.Raycast(Camera.main.ScreenPointToRay(mousePos), out RaycastHit hit, 1000f, LayerMask.GetMask("UI"));

        // When nothing is hit, the collider is null and so is the button.
        coll=hit.collider;
        var button = hit.collider?.gameObject.GetComponentInParent<MVirtualButton>();

        // A disabled button component is treated as no button.
        if (button?.enabled != true)
        {
            button = null;
        }
        if (button == null)
        {
            PointedButton?.UnHover();
            PointedButton = null;
        }
        else if (PointedButton != button && PushedButton == null)
        {
            PointedButton?.UnHover();
            PointedButton = button;
            PointedButton?.Hover();
        }

        if (Input.GetMouseButtonDown(0) && button == null)
        {
            publisher.CallEvent("PushEmpty");
        }
        else if (Input.GetMouseButtonDown(0) && PushedButton == null)
        {
            PointedButton?.UnHover();
            PointedButton = null;
            PushedButton = button;
            PushedButton?.Push();
        }
        else if (Input.GetMouseButtonDown(0) && PushedButton != null)
        {
            PointedButton?.UnHover();
            PointedButton = null;
            PushedButton?.UnPush();
            PushedButton = button;
            PushedButton?.Push();
        }

        // A release over the button that was pushed clicks it; a release anywhere else only
        // cancels the push.
        if (Input.GetMouseButtonUp(0) && PushedButton != null && PushedButton == button)
        {
            PushedButton?.UnPush();
            PushedButton?.Click();
            PushedButton = null;
        }
        else if (Input.GetMouseButtonUp(0) && PushedButton != null && PushedButton != button)
        {
            PushedButton?.UnPush();
            PushedButton = null;
        }

        // Whenever the left mouse button is not held, no button stays pushed.
        if (!Input.GetMouseButton(0))
        {
            PushedButton?.UnPush();
            PushedButton = null;
        }
    }

    protected override void PadUpdate()
    {
        // West clicks buttonWest in either mode.
        if (Gamepad.current.buttonWest.wasPressedThisFrame)
        {
            buttonWest.Click();
        }
        foreach (GameObject one in Graphicback)
        {
            one.gameObject.SetActive(false);
        }
        foreach (GameObject one in Screenback)
        {
            one.gameObject.SetActive(false);
        }
        foreach (GameObject one in Soundback)
        {
            one.gameObject.SetActive(false);
        }
        // Backgrounds are hidden before the mode runs, so at most the current row ends up lit.
        if (!leftMode) RightMode();
        else LeftMode();
    }

    public void RightMode()
    {
        // South returns focus to the tab list at row 0.
        if (Gamepad.current.buttonSouth.wasPressedThisFrame)
        {
            virtualIndex = 0;
            leftMode = true;
        }
        // Letting the stick go clears the delay, so the next tilt acts at once, while a held tilt
        // has to wait for dtime.
        if (Gamepad.current.leftStick.magnitude < deadzone) dtime = 0;


        // Tilting up lowers the index and tilting down raises it, so rows run top to bottom.
        if (Gamepad.current.leftStick.y.value > deadzone && dtime <= 0f)
        {
            dtime = maxdtime;
            virtualIndex--;
        }
        if (Gamepad.current.leftStick.y.value < -deadzone && dtime <= 0f)
        {
            dtime = maxdtime;
            virtualIndex++;
        }

        // The open panel is detected by whether its first button's parent is active; example: with
        // 4 graphic rows, an index of 5 is clamped to 3.
        if (GraphicButtons[0].transform.parent.gameObject.activeInHierarchy)
        {
            virtualIndex = virtualIndex > Graphicback.Length - 1 ? Graphicback.Length - 1 : virtualIndex;
            virtualIndex = virtualIndex < 0 ? 0 : virtualIndex;
            Graphicback[virtualIndex].SetActive(true);

            // Row 0 changes the graphics level: left selects the previous one, and right or East
            // selects the next.
            if (virtualIndex == 0 && Gamepad.current.leftStick.x.value < -deadzone && dtime <= 0f)
            {
                graphicLevel.SelectPrev();
                dtime = maxdtime;

            }
            else if (virtualIndex == 0 && (Gamepad.current.leftStick.x.value > deadzone && dtime <= 0f || Gamepad.current.buttonEast.wasPressedThisFrame))
            {
                graphicLevel.SelectNext();
                dtime = maxdtime;
            }

            if (virtualIndex == 1 && Gamepad.current.buttonEast.wasPressedThisFrame)
            {
                // Rows 1 to 3 are button pairs (0,1), (2,3) and (4,5) with only one of each shown,
                // and East clicks whichever one is active.
                GraphicButtons[GraphicButtons[0].gameObject.activeSelf ? 0 : 1].Click();
            }
            if (virtualIndex == 2 && Gamepad.current.buttonEast.wasPressedThisFrame)
            {
                GraphicButtons[GraphicButtons[2].gameObject.activeSelf ? 2 : 3].Click();
            }
            if (virtualIndex == 3 && Gamepad.current.buttonEast.wasPressedThisFrame)
            {
                GraphicButtons[GraphicButtons[4].gameObject.activeSelf ? 4 : 5].Click();
            }
        }

        if (ScreenButtons[0].transform.parent.gameObject.activeInHierarchy)
        {
            virtualIndex = virtualIndex > Screenback.Length - 1 ? Screenback.Length - 1 : virtualIndex;
            virtualIndex = virtualIndex < 0 ? 0 : virtualIndex;
            Screenback[virtualIndex].SetActive(true);

            // Each screen row maps left to the even-index button and right to the odd-index button
            // of its pair: row 0 uses 0 and 1, and row 1 uses 2 and 3.
            if (virtualIndex == 0 && Gamepad.current.leftStick.x.value < -deadzone && dtime <= 0f)
            {
                ScreenButtons[0].Click();
                dtime = maxdtime;
            }
            else if (virtualIndex == 0 && Gamepad.current.leftStick.x.value > deadzone && dtime <= 0f)
            {
                ScreenButtons[1].Click();
                dtime = maxdtime;
            }

            if (virtualIndex == 1 && Gamepad.current.leftStick.x.value < -deadzone && dtime <= 0f)
            {
                ScreenButtons[2].Click();
                dtime = maxdtime;
            }
            else if (virtualIndex == 1 && Gamepad.current.leftStick.x.value > deadzone && dtime <= 0f)
            {
                ScreenButtons[3].Click();
                dtime = maxdtime;
            }
        }

        // The sound panel is detected by its first button's own active state, and its three rows
        // use the pairs (0,1), (2,3) and (4,5) with left and right.
        if (SoundButtons[0].gameObject.activeInHierarchy)
        {
            virtualIndex = virtualIndex > Soundback.Length - 1 ? Soundback.Length - 1 : virtualIndex;
            virtualIndex = virtualIndex < 0 ? 0 : virtualIndex;
            Soundback[virtualIndex].SetActive(true);

            if (virtualIndex == 0 && Gamepad.current.leftStick.x.value < -deadzone && dtime <= 0f)
            {
                SoundButtons[0].Click();
                dtime = maxdtime;
            }
            else if (virtualIndex == 0 && Gamepad.current.leftStick.x.value > deadzone && dtime <= 0f)
            {
                SoundButtons[1].Click();
                dtime = maxdtime;
            }

            if (virtualIndex == 1 && Gamepad.current.leftStick.x.value < -deadzone && dtime <= 0f)
            {
                SoundButtons[2].Click();
                dtime = maxdtime;
            }
            else if (virtualIndex == 1 && Gamepad.current.leftStick.x.value > deadzone && dtime <= 0f)
            {
                SoundButtons[3].Click();
                dtime = maxdtime;
            }

            if (virtualIndex == 2 && Gamepad.current.leftStick.x.value < -deadzone && dtime <= 0f)
            {
                SoundButtons[4].Click();
                dtime = maxdtime;
            }
            else if (virtualIndex == 2 && Gamepad.current.leftStick.x.value > deadzone && dtime <= 0f)
            {
                SoundButtons[5].Click();
                dtime = maxdtime;
            }
        }
    }

    public void LeftMode()
    {
        // With no focused tab, the focus goes to the tab matching the open panel: graphics 0,
        // sound 1, anything else 2.
        if (PointedButton == null)
        {
            if (GraphicButtons[0].transform.parent.gameObject.activeInHierarchy)
                PointedButton = leftbuttons[0];
            else if (SoundButtons[0].transform.parent.gameObject.activeInHierarchy)
                PointedButton = leftbuttons[1];
            else PointedButton = leftbuttons[2];
        }
        virtualIndex = 0;
        if (Gamepad.current.leftStick.magnitude < deadzone) dtime = 0;

        if (Gamepad.current.leftStick.y.value > deadzone && dtime <= 0f)
        {

            // Up steps backwards with wraparound (with 3 tabs, index 0 goes to 2) and keeps
            // stepping past inactive tabs.
            int idx = leftbuttons.FindIndex(x => x == PointedButton);
            do
            {
                PointedButton?.UnHover();
                PointedButton = leftbuttons[(idx + leftbuttons.Count - 1) % leftbuttons.Count];
                idx = (idx + leftbuttons.Count - 1) % leftbuttons.Count;
            } while (PointedButton.gameObject.activeSelf == false);

            dtime = maxdtime;
        }

        if (Gamepad.current.leftStick.y.value < -deadzone && dtime <= 0f)
        {
            int idx = leftbuttons.FindIndex(x => x == PointedButton);

            do
            {
                PointedButton?.UnHover();
                // Down steps forward with the same wraparound through the modulo.
                PointedButton = leftbuttons[(idx + 1) % leftbuttons.Count];
                idx ++;
            } while (PointedButton.gameObject.activeSelf == false);

            dtime = maxdtime;
        }

        Ray ray = new Ray();
        if (Camera.main == null)
        {
            PointedButton?.UnHover();
            PointedButton = null;
            return;
        }
        // A ray is cast from the camera toward the focused tab, and the tab is hovered only if it
        // is the first UI hit.
        ray.origin = Camera.main.transform.position;
        ray.direction = PointedButton.transform.position - Camera.main.transform.position;
        Physics.Raycast(ray, out RaycastHit hit, 1000f, LayerMask.GetMask("UI"));
        if (PointedButton?.gameObject.activeSelf == true)
        {
            if (hit.collider?.gameObject == PointedButton?.gameObject)
                PointedButton?.Hover();
        }

        // East clicks the focused tab and switches to its panel's rows, starting at row 0.
        if (Gamepad.current.buttonEast.wasPressedThisFrame)
        {
            virtualIndex = 0;
            PointedButton.Click();
            leftMode = false;
        }
    }
}
