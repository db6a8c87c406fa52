/*
 * Handles keyboard shortcuts and gamepad input for in-game virtual buttons by raycasting. In
 * MouseUpdate, each key (Q/Escape, W/Escape, Q, W, E) is tied to one serialized button. If that
 * button's collider is enabled and a ray through its on-screen position hits it first on the
 * Button/UI layers, hover and push state is cleared and the button is clicked. Otherwise control
 * ends in the base mouse handling. PadUpdate moves a software cursor with the left stick, hides it
 * after 5 idle seconds, and passes its screen position to CursorUpdate, which picks the hovered
 * button and acts on East/South presses.
 */
using Febucci.UI;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;


public class MInGameRaycastObserver : MRaycastObserver
{
    /// <summary>
    /// Seconds left before the pad cursor hides. It resets to 5 on any pad input and counts down
    /// with unscaled time, so it still runs while the game timescale is 0.
    /// </summary>
    private float dtimeCursor;

    [SerializeField]
    private MVirtualButton book;
    [SerializeField]
    private MVirtualButton eye;
    [SerializeField]
    private MVirtualButton bell;
    [SerializeField]
    private MVirtualButton back;

    [SerializeField]
    private MVirtualButton staffBack;
    protected override void MouseUpdate()
    {
        // Q and Escape both try back first. If back is not hit, Escape goes on to the staffBack
        // check and Q goes on to the book check.
        if (Input.GetKeyDown(KeyCode.Q) || Input.GetKeyDown(KeyCode.Escape))
        {
            if(back.GetColliderAble() == true && back.isActiveAndEnabled)
            {
                RaycastHit hitPos;

                // The button's world position is projected to screen space and a ray is cast back
                // from it, so the click happens only when nothing else on the Button or UI layers
                // lies in front. coll records whatever was hit, or null on a miss.
                Physics.Raycast(Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(back.transform.position)), out hitPos, 1000, LayerMask.GetMask("Button", "UI"));
                coll = hitPos.collider;
                
                // The hit collider may be on a child, so GetComponentInParent walks up to the
                // owning MVirtualButton. A miss yields null, which never equals back.
                if (hitPos.collider?.gameObject.GetComponentInParent<MVirtualButton>() == back)
                {
                    // Hover and push are cleared before the click so the base class holds no stale
                    // pointed or pushed button.
                    PointedButton?.UnHover();
                    PointedButton = null;
                    PushedButton?.UnPush();
                    PushedButton = null;
                    back.Click();

                    return; // Raycast를 한번만 쏘려고 Base Class로 안넘김
                }
                
            }
        }

        if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.Escape))
        {
            // staffBack is the only shortcut button checked for null, so it may be left
            // unassigned.
            if(staffBack != null)
            {
                if(staffBack.GetColliderAble() == true && staffBack.isActiveAndEnabled)
                {
                    RaycastHit hitPos;

                    Physics.Raycast(Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(staffBack.transform.position)), out hitPos, 1000, LayerMask.GetMask("Button", "UI"));
                    coll = hitPos.collider;

                    if (hitPos.collider?.gameObject.GetComponentInParent<MVirtualButton>() == staffBack)
                    {
                        PointedButton?.UnHover();
                        PointedButton = null;
                        PushedButton?.UnPush();
                        PushedButton = null;
                        staffBack.Click();
                        return; // Raycast를 한번만 쏘려고 Base Class로 안넘김
                    }

                }
            }
        }

        // If book is usable but not hit, the frame ends in base.MouseUpdate at once, and the W and
        // E checks are skipped. A miss on back, staffBack or bell instead falls through to the
        // next check.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            if(book.GetColliderAble() == true && book.isActiveAndEnabled)
            {
                RaycastHit hitPos;

                Physics.Raycast(Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(book.transform.position)), out hitPos, 1000, LayerMask.GetMask("Button", "UI"));
                coll = hitPos.collider;
                
                if ((hitPos.collider?.gameObject.GetComponentInParent<MVirtualButton>() == book))
                {
                    PointedButton?.UnHover();
                    PointedButton = null;
                    PushedButton?.UnPush();
                    PushedButton = null;
                    book.Click();
                    return; // Raycast를 한번만 쏘려고 Base Class로 안넘김
                }

                base.MouseUpdate();
                return;
            }
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            if(eye.GetColliderAble() == true && eye.isActiveAndEnabled)
            {
                RaycastHit hitPos;
            
                Physics.Raycast(Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(eye.transform.position)), out hitPos, 1000, LayerMask.GetMask("Button", "UI"));
                coll = hitPos.collider;
                
                if ((hitPos.collider?.gameObject.GetComponentInParent<MVirtualButton>() == eye))
                {
                    PointedButton?.UnHover();
                    PointedButton = null;
                    PushedButton?.UnPush();
                    PushedButton = null;
                    eye.Click();
                    return; // Raycast를 한번만 쏘려고 Base Class로 안넘김
                }

                base.MouseUpdate();
                return;
            }
        }
        
        // If bell is not hit, execution falls through to base.MouseUpdate at the end.
        if (Input.GetKeyDown(KeyCode.E))
        {
            if(bell.GetColliderAble() == true && bell.isActiveAndEnabled)
            {
                RaycastHit hitPos;
            
                Physics.Raycast(Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(bell.transform.position)), out hitPos, 1000, LayerMask.GetMask("Button", "UI"));
                coll = hitPos.collider;
                
                if (hitPos.collider?.gameObject.GetComponentInParent<MVirtualButton>() == bell)
                {
                    PointedButton?.UnHover();
                    PointedButton = null;
                    PushedButton?.UnPush();
                    PushedButton = null;
                    bell.Click();
                    return; // Raycast를 한번만 쏘려고 Base Class로 안넘김
                }
            
            }
        }
        base.MouseUpdate();
    }

    protected override void PadUpdate()
    {
        // The stick is stored in a Vector3 with z = 0 so it can be added directly to the cursor's
        // localPosition.
        Vector3 padVec = new Vector3(Gamepad.current.leftStick.value.x, Gamepad.current.leftStick.value.y);


        // Any stick deflection over 0.01, or any held control, shows the software cursor, hides
        // the system cursor and restarts the 5-second timer.
        if (padVec.magnitude > 0.01f || Gamepad.current.allControls.Any(x => x.IsPressed()))
        {
            Cursor.visible = false;
            cursor.gameObject.SetActive(true);
            dtimeCursor = 5f;
        }
        else if (dtimeCursor > 0)
        {
            dtimeCursor -= Time.unscaledDeltaTime;
        }

        // Once the timer runs out, the cursor is hidden and no raycast or button press runs this
        // frame.
        if (dtimeCursor <= 0f)
        {
            cursor.gameObject.SetActive(false);
            return;
        }

        // At full deflection the cursor moves 1000 local units per second. For example, stick x
        // 0.5 with a 0.02 s unscaled delta moves 0.5 * 1000 * 0.02 = 10 units.
        Vector3 cursorPos = cursor.localPosition + (padVec * 1000f * Time.unscaledDeltaTime);
        // The viewport's top-right corner (1,1) is converted into the local space of cv. The
        // clamps below use it symmetrically, keeping x in [-bx, bx] and y in [-by, by] around the
        // canvas origin.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(cv, Camera.main.ViewportToScreenPoint(Vector2.one), Camera.main, out var screenBounds);

        // For example, bounds (960, 540) with cursorPos (1000, -600) clamp to (960, -540).
        cursorPos.x = cursorPos.x > screenBounds.x ? screenBounds.x : cursorPos.x;
        cursorPos.y = cursorPos.y > screenBounds.y ? screenBounds.y : cursorPos.y;

        cursorPos.x = cursorPos.x < -screenBounds.x ? -screenBounds.x : cursorPos.x;
        cursorPos.y = cursorPos.y < -screenBounds.y ? -screenBounds.y : cursorPos.y;

        cursor.localPosition = cursorPos;

        // The cursor's world position is projected back to a screen point for CursorUpdate's ray.
        CursorUpdate(Camera.main, RectTransformUtility.WorldToScreenPoint(Camera.main, cursor.transform.position));
        return;
    }

    /// <summary>
    /// Casts up to 100 units from the cursor's screen point and always returns true. The hover
    /// target changes only while no button is pushed.
    /// </summary>
    protected virtual bool CursorUpdate(Camera camera, Vector2 cursorPos)
    {
        Ray ray = camera.ScreenPointToRay(cursorPos);
        RaycastHit hitCollider;

        // When _forceTimescale is 0.1 or less, only the UI layer is tested, so Button-layer
        // objects cannot be hovered or clicked with the pad cursor.
        if (MTimeSystem._forceTimescale > 0.1f)
        {
            Physics.Raycast(ray, out hitCollider, 100, LayerMask.GetMask("Button", "UI"));
            coll = hitCollider.collider;
        }
        else
        {
            Physics.Raycast(ray, out hitCollider, 100, LayerMask.GetMask("UI"));
            coll = hitCollider.collider;
        }

        MVirtualButton selectedBtn = hitCollider.collider?.gameObject.GetComponentInParent<MVirtualButton>();

        // A button whose component is disabled is treated like empty space. The != true test also
        // covers a null result.
        if (selectedBtn?.enabled != true)
        {
            selectedBtn = null;
        }

        if (selectedBtn == null)
        {
            PointedButton?.UnHover();
            PointedButton = null;
        }
        else if (PointedButton != selectedBtn && PushedButton == null)
        {
            // A new target gets Hover and the previous one UnHover only when the target differs
            // and nothing is pushed.
            PointedButton?.UnHover();
            PointedButton = selectedBtn;
            PointedButton?.Hover();
        }
        
        // 이스트 버튼
        if((Gamepad.current.buttonEast.wasPressedThisFrame && selectedBtn == null) ||  Gamepad.current.buttonSouth.wasPressedThisFrame)
        {
            // South always, or East over empty space, cancels: it raises PushEmpty and releases
            // any pushed button without clicking. South takes this branch even when a button is
            // under the cursor.
            publisher.CallEvent("PushEmpty");

            PushedButton?.UnPush();
            PushedButton = null;
        }
        else if (Gamepad.current.buttonEast.wasPressedThisFrame && selectedBtn != null)
        {
            PointedButton?.UnHover();
            PointedButton = null;

            // A button carrying MFieldSlot sends an empty event key; any other button sends
            // PushEmpty.
            string sndKey = selectedBtn.GetComponent<MFieldSlot>() == null? "PushEmpty" : "";
            publisher.CallEvent(sndKey);

            PushedButton?.UnPush();
            selectedBtn?.Click();
            PushedButton = null;
        }
            
        return true;
    }
}
