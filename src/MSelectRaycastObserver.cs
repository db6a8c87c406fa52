/*
 * Replaces spatial gamepad navigation with fixed mappings: each face button, or a left or right
 * stick tilt, clicks one assigned button directly without hover. The base class still decides
 * between mouse and gamepad mode and calls PadUpdate. Resetted fades the resetted canvas group in
 * and then out, restarting the fade if called again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class MSelectRaycastObserver : MRaycastObserver
{

    [SerializeField] private MVirtualButton startButton;

    [SerializeField] private MVirtualButton backButton;

    [SerializeField] private MVirtualButton resetButton;
    
    [SerializeField] private MVirtualButton settingButton;

    [SerializeField] private MVirtualButton leftButton;

    [SerializeField] private MVirtualButton rightButton;

    [SerializeField] private CanvasGroup resetted;

    Coroutine resetting;
    bool isPressed;

    /// <summary>
    /// Clears hover every gamepad frame; when several inputs fire in one frame the later check
    /// wins, so a stick tilt outranks any face button.
    /// </summary>
    protected override void PadUpdate()
    {
        PointedButton?.UnHover();
        PointedButton = null;

        MVirtualButton target = null;
        if (Gamepad.current.buttonEast.wasPressedThisFrame)
        {
            target = startButton;
        }

        if (Gamepad.current.buttonSouth.wasPressedThisFrame)
        {
            target = backButton;
        }

        if (Gamepad.current.buttonNorth.wasPressedThisFrame)
        {
            target = settingButton;
        }

        if (Gamepad.current.buttonWest.wasPressedThisFrame)
        {
            target = resetButton;
        }

        // Tilts past the deadzone pick the left or right button, gated by the inherited dtime.
        if (Gamepad.current.leftStick.x.value < -deadzone && dtime <= 0)
        {
            target = leftButton;
        }

        if (Gamepad.current.leftStick.x.value > deadzone && dtime <= 0)
        {
            target = rightButton;
        }

        if (target == null)
        {
            return;
        }

        RaycastHit hit;
        // The press only counts if a ray from the main camera toward the target hits that button
        // first on the "Button" layer, so a covered or off-screen button is not clicked.
        Ray ray = new Ray()
        {
            origin = Camera.main.transform.position,
            direction = target.transform.position - Camera.main.transform.position
        };

        Physics.Raycast(ray, out hit, 10000f, LayerMask.GetMask(new[] { "Button" }));

        if (target == hit.collider?.GetComponent<MVirtualButton>() && target != null)
        {
            target.Click();
        }
    }

    public void Resetted()
    {
        // Stops a running fade so two coroutines never change alpha at once; the new fade
        // continues from the current alpha.
        if (resetting != null)
        {
            StopCoroutine(resetting);
        }

        resetting = StartCoroutine(FadeInOut());
    }

    IEnumerator FadeInOut()
    {
        // Alpha changes by unscaled delta time, so each half takes about one second from 0 or 1
        // regardless of time scale; the yield comes first, so the first step happens next frame.
        while (resetted.alpha < 1)
        {
            yield return null;
            resetted.alpha += Time.unscaledDeltaTime;
        }

        resetted.alpha = 1;
        yield return null;

        while (resetted.alpha > 0)
        {
            yield return null;
            resetted.alpha -= Time.unscaledDeltaTime;
        }

        resetted.alpha = 0;

        resetting = null;
    }
}
