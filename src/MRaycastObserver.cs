/*
 * Routes pointer input to MVirtualButton objects each LateUpdate, switching between a mouse mode
 * and a gamepad mode. In mouse mode it raycasts from the first camera on the "UI" layer, and falls
 * back to a raycast from the main camera when that ray finds no enabled button. In gamepad mode
 * PadUpdate moves focus between child buttons by stick direction. PointedButton (hovered) and
 * PushedButton (held) are shared by all three update paths, and hover only moves while nothing is
 * pushed. Presses on nothing are published through publisher as "PushEmpty" events.
 */
using System.Linq;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.InputSystem;
public class MRaycastObserver : MonoBehaviour
{
    /// <summary>
    /// Minimum delay in unscaled seconds between two stick moves in PadUpdate; dtime counts down
    /// from it.
    /// </summary>
    protected float maxdtime = 0.3f;
    /// <summary>
    /// Magnitude below which gamepad input is ignored, both for the mode switch and for stick
    /// navigation.
    /// </summary>
    protected float deadzone = 0.2f;
    [Header("MouseHud")] [SerializeField] private GameObject mouseHud;

    [Header("PadHud")] [SerializeField] private GameObject padHud;

    [Header("OnlyUse Ingame")]
    [SerializeField]
    public RectTransform cursor;

    [SerializeField] protected RectTransform cv;

    [Header("CommonUse")] [SerializeField] protected MPublisher publisher;
    [SerializeField] protected MVirtualButton firstFocusButton;
    /// <summary>
    /// Button currently hovered; it only changes to a new button while PushedButton is null, so a
    /// held push keeps hover from moving.
    /// </summary>
    protected MVirtualButton PointedButton;
    /// <summary>
    /// Button held down between press and release; cleared on release, on loss of app focus, or in
    /// any frame where the left mouse button is not held.
    /// </summary>
    protected MVirtualButton PushedButton;

    protected UnityEngine.Events.UnityAction unClickAction;
    /// <summary>
    /// Null until the first mouse-mode frame, so the first LateUpdate always compares unequal and
    /// selects mouse mode.
    /// </summary>
    protected Vector2? lastMousePos = null;
    public Collider coll;
    /// <summary>
    /// Remaining stick repeat delay, clamped at zero in LateUpdate.
    /// </summary>
    protected float dtime = 0;

    /// <summary>
    /// Starts in mouse mode with the system cursor shown, the pad HUD and in-game cursor hidden,
    /// and any hover cleared.
    /// </summary>
    void Start()
    {
        padHud.SetActive(false);
        mouseHud.SetActive(true);
        if (cursor != null)
            cursor.gameObject.SetActive(false);
        Cursor.visible = true;
        isMouseMode = true;
        PointedButton?.UnHover();
        PointedButton = null;
    }

    /// <summary>
    /// While false, LateUpdate releases any push and ignores all input.
    /// </summary>
    private bool focusOnApp = true;
    private void OnApplicationFocus(bool hasFocus) // window inactive when it's out of focus
    {
        focusOnApp = hasFocus;
    }

    void OnDisable()
    {
        // Skips the HUD change when this object or either HUD has already been destroyed.
        if (this.gameObject.IsDestroyed() ||
            padHud.gameObject.IsDestroyed() ||
            mouseHud.gameObject.IsDestroyed())
        {
            return;
        }

        padHud.SetActive(false);
    }

    void LateUpdate()
    {
        // A mouse-up that happens outside the window would be missed, so the push is released here
        // instead of leaving the button stuck.
        if (!focusOnApp)
        {
            PushedButton?.UnPush();
            PushedButton = null;
            return;
        }

        // Counts the repeat delay down in unscaled time, so pausing or slow motion does not change
        // navigation speed.
        dtime -= Time.unscaledDeltaTime;
        dtime = dtime > 0 ? dtime : 0;

        // A used gamepad takes over from the mouse until the mouse moves or clicks again.
        if (Gamepad.current != null && Gamepad.current.allControls.Any(x => x.magnitude > deadzone))
            isMouseMode = false;
        // lastMousePos is only updated in mouse mode, so even a small mouse movement after a
        // gamepad period differs from it and switches back.
        if (lastMousePos != (Vector2)Input.mousePosition || Input.GetMouseButtonDown(0))
            isMouseMode = true;
        // In gamepad mode only the pad HUD is shown and the mouse raycasts are skipped for this
        // frame.
        if (!isMouseMode)
        {
            mouseHud.SetActive(false);
            padHud.SetActive(true);
            PadUpdate();
            return;
        }

        if (Mouse.current != null)
        {
            Camera uiCamera = null;
            var cameras = Camera.allCameras;
            if (cameras != null)
            {
                // Any is used as a search: it stops at the first camera whose object is on the
                // "UI" layer and stores it in uiCamera.
                cameras.Any(x =>
                {
                    if (x.gameObject.layer == LayerMask.NameToLayer("UI"))
                    {
                        uiCamera = x;
                        return true;
                    }

                    return false;
                });
            }

            lastMousePos = Input.mousePosition;
            var uiHit = false;
            mouseHud.SetActive(true);
            padHud.SetActive(false);

            // The UI camera has priority; MouseUpdate runs only when there is no UI camera or its
            // ray found no enabled button.
            if (uiCamera != null)
                uiHit = UIMouseUpdate(uiCamera);
            if (!uiHit)
                MouseUpdate();
        }
    }

    /// <summary>
    /// Moves focus at most once per repeat delay to the nearest eligible child button in the stick
    /// direction, then applies hover and handles the east and south face buttons.
    /// </summary>
    protected virtual void PadUpdate()
    {
        MVirtualButton target = PointedButton;
        // Releasing the stick clears the delay so the next tilt moves focus at once; holding it
        // moves once every maxdtime (0.3 s).
        if (Gamepad.current.leftStick.magnitude < deadzone)
        {
            dtime = 0;
        }
        else if (dtime <= 0)
        {
            var stick = Gamepad.current.leftStick.value;
            var stickAngle = Mathf.Atan2(stick.y, stick.x) * Mathf.Rad2Deg;

            MVirtualButton[] buttons = this.GetComponentsInChildren<MVirtualButton>();
            MVirtualButton nearest = null;
            var nearestDistance = 0f;
            foreach (var x in buttons)
            {
                // Candidates are active, enabled, have an enabled collider, are not named
                // "EmptyButton" and are not the current focus.
                if (x.gameObject.activeInHierarchy &&
                    x.GetComponentInChildren<Collider>().enabled &&
                    x.enabled &&
                    !x.name.Equals("EmptyButton") &&
                    x != PointedButton)
                {
                    // With nothing focused, reaching firstFocusButton in the loop selects it
                    // immediately and ends the search.
                    if (firstFocusButton == x && PointedButton == null)
                    {
                        target = firstFocusButton;
                        dtime = maxdtime;
                        break;
                    }

                    // Offset is measured from the focused button, or from the world origin when
                    // nothing is focused, and flattened onto the XZ plane, so 0° is +X and 90° is
                    // +Z, matching stick right and up.
                    var offset = PointedButton != null
                        ? x.transform.position - PointedButton.transform.position
                        : x.transform.position;
                    offset.y = 0;
                    var offsetAngle = Mathf.Atan2(offset.z, offset.x) * Mathf.Rad2Deg;


                    // The nearest candidate is kept: one at equal or shorter distance replaces the
                    // previous pick, provided the stick angle and the offset angle fall in the
                    // same sector. The sectors overlap, so for example stickAngle = 40 and
                    // offsetAngle = 20 both fall in the -60..60 sector.
                    if (nearest == null || nearestDistance >= offset.magnitude)
                    {
                        // Example: stick (1, 0) gives stickAngle 0; a button at offset (2, y, 1)
                        // gives offsetAngle about 26.6, so both fall in -60..60 and the button is
                        // taken if it is nearest so far.
                        if (stickAngle <= 60 && stickAngle >= -60 && offsetAngle <= 60 && offsetAngle >= -60)
                        {
                            nearest = x;
                            nearestDistance = offset.magnitude;
                        }
                        else if (stickAngle <= 105 && stickAngle >= -15 && offsetAngle <= 105 && offsetAngle >= -15)
                        {
                            nearest = x;
                            nearestDistance = offset.magnitude;
                        }
                        else if (stickAngle >= -105 && stickAngle <= 15 && offsetAngle >= -105 && offsetAngle <= 15)
                        {
                            nearest = x;
                            nearestDistance = offset.magnitude;
                        }
                        else if (stickAngle <= 150 && stickAngle >= 30 && offsetAngle <= 150 && offsetAngle >= 30)
                        {
                            nearest = x;
                            nearestDistance = offset.magnitude;
                        }
                        else if (stickAngle >= -150 && stickAngle <= -30 && offsetAngle >= -150 && offsetAngle <= -30)
                        {
                            nearest = x;
                            nearestDistance = offset.magnitude;
                        }
                        else if (((offsetAngle <= 180 && offsetAngle >= 75) || offsetAngle <= -175) && ((stickAngle <= 180 && stickAngle >= 75) || stickAngle <= -175))
                        {
                            // The wrap-around sectors accept angles on both sides of ±180:
                            // stickAngle 178 and offsetAngle -177 both match the 75..180 or ≤ -175
                            // test.
                            nearest = x;
                            nearestDistance = offset.magnitude;
                        }
                        else if (((offsetAngle >= -180 && offsetAngle <= -75) || offsetAngle > 175) && ((stickAngle >= -180 && stickAngle <= -75) || stickAngle > 175))
                        {
                            nearest = x;
                            nearestDistance = offset.magnitude;
                        }
                        else if (offsetAngle <= -120 && offsetAngle > 120 && stickAngle <= -120 && stickAngle > 120)
                        {
                            nearest = x;
                            nearestDistance = offset.magnitude;
                        }
                    }
                }
            }

            // If no candidate matched, focus stays where it was; either way the delay restarts.
            target = nearest == null ? target : nearest;
            dtime = maxdtime;
        }

        // A button disabled since the last frame loses focus here without an UnHover call.
        if (PointedButton?.enabled != true)
            PointedButton = null;
        if (target?.enabled != true)
            target = null;
        if (target == null)
        {
            PointedButton?.UnHover();
            PointedButton = null;
        }
        else if (PointedButton != target)
        {
            // While a button is pushed, the focus change waits.
            if(PushedButton == null)
            {
                PointedButton?.UnHover();
                PointedButton = target;
                PointedButton?.Hover();
            } 
        }
        
        // An east press with no focusable target publishes "PushEmpty".
        if(Gamepad.current.buttonEast.wasPressedThisFrame && target == null){
            publisher.CallEvent("PushEmpty");
        }
        
        // PointedButton can only be non-null here when target is, since a null target clears it
        // above; hover is removed for the click and restored afterwards.
        if (Gamepad.current.buttonEast.wasPressedThisFrame && PointedButton != null)
        {
            PointedButton?.UnHover();
            PointedButton = null;
            PushedButton?.UnPush();
            target.Click();

            PointedButton = target;
            PointedButton.Hover();
            PushedButton = null;
        }
        

        // A south press clicks the first active child named "EmptyButton", after publishing
        // "PushEmpty" and clearing hover and push; nothing happens if there is none.
        if (Gamepad.current.buttonSouth.wasPressedThisFrame)
        {
            var emptyButton = GetComponentsInChildren<MVirtualButton>().ToList().Find(x => x.name == "EmptyButton" && x.gameObject.activeInHierarchy);
            if (emptyButton != null)
            {
                publisher.CallEvent("PushEmpty");
                PointedButton?.UnHover();
                PushedButton?.UnPush();
                PointedButton = null;
                emptyButton.Click();
                PushedButton = null;
            }
        }
        
    }

    /// <summary>
    /// Returns false without handling clicks when the ray hits no enabled button, so LateUpdate
    /// falls back to MouseUpdate.
    /// </summary>
    protected virtual bool UIMouseUpdate(Camera camera)
    {
        var ray = camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // The "Button" layer joins the mask only when MTimeSystem._forceTimescale exceeds 0.1;
        // otherwise this ray sees only "UI" colliders.
        if (MTimeSystem._forceTimescale > 0.1f)
            Physics.Raycast(ray, out hit, 100f, LayerMask.GetMask(new[] { "Button", "UI" }));
        else
            Physics.Raycast(ray, out hit, 100f, LayerMask.GetMask(new[] { "UI" }));
        // Exposes the collider hit this frame, or null on a miss.
        coll = hit.collider;
        // The button may sit on a parent of the collider that was hit.
        var button = hit.collider?.gameObject.GetComponentInParent<MVirtualButton>();
        if (button?.enabled != true)
            button = null;
        if (button == null)
        {
            PointedButton?.UnHover();
            PointedButton = null;
            return false;
        }
        else if (PointedButton != button)
        {
            if (PushedButton == null)
            {
                PointedButton?.UnHover();
                PointedButton = button;
                PointedButton?.Hover();
            }
        }

        if (Input.GetMouseButtonDown(0) && button == null)
        {
            publisher.CallEvent("PushEmpty");
        }
        else if (Input.GetMouseButtonDown(0) && PushedButton == null)
        {
            // A press moves the push to the button under the cursor and removes hover; an earlier
            // push is released first in the next branch.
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

        // Release over the same button clicks it, publishing "PushEmpty" first unless the button
        // has an MFieldSlot; releasing over anything else only cancels the push.
        if (Input.GetMouseButtonUp(0) && PushedButton != null &&
            PushedButton == button)
        {
            publisher.CallEvent(PushedButton.GetComponent<MFieldSlot>() == null ? "PushEmpty" : "");
            PushedButton?.UnPush();
            PushedButton?.Click();
            PushedButton = null;
        }
        else if (Input.GetMouseButtonUp(0) && PushedButton != null &&
            PushedButton != button){
            PushedButton?.UnPush();
            PushedButton = null;
        }

        // Ensures no push outlives the held mouse button, even if the release was not seen by this
        // path.
        if (!Input.GetMouseButton(0))
        {
            PushedButton?.UnPush();
            PushedButton = null;
        }


        return true;
    }

    /// <summary>
    /// Static, so the mode is shared by every observer instance, subclasses included.
    /// </summary>
    static bool isMouseMode = true;

    /// <summary>
    /// Same hover, push and click rules as UIMouseUpdate, but the ray comes from Camera.main,
    /// reaches 1000 units and always includes the "Button" and "UI" layers.
    /// </summary>
    protected virtual void MouseUpdate()
    {
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        Physics.Raycast(ray, out hit, 1000f, LayerMask.GetMask(new[] { "Button", "UI" }));
        coll = hit.collider;
        var button = hit.collider?.gameObject.GetComponentInParent<MVirtualButton>();
        if (button?.enabled != true)
            button = null;
        if (button == null)
        {
            PointedButton?.UnHover();
            PointedButton = null;
        }
        else if (PointedButton != button)
        {
            if (PushedButton == null)
            {
                PointedButton?.UnHover();
                PointedButton = button;
                PointedButton?.Hover();
            }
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

        // A click needs press and release over the same enabled button; dragging off before
        // release cancels it.
        if (Input.GetMouseButtonUp(0) && PushedButton != null &&
            PushedButton == button)
        {
            publisher.CallEvent(PushedButton.GetComponent<MFieldSlot>() == null ? "PushEmpty" : "");
            PushedButton?.UnPush();
            PushedButton?.Click();
            PushedButton = null;
        }
        else if (Input.GetMouseButtonUp(0) && PushedButton != null &&
            PushedButton != button){
            PushedButton?.UnPush();
            PushedButton = null;
        }

        if (!Input.GetMouseButton(0))
        {
            PushedButton?.UnPush();
            PushedButton = null;
        }
    }
}
