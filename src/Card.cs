/*
 * Animates a card toward whatever it is parented to. When LateUpdate sees the parent change, it
 * records the current position, scale and last rotation and restarts a one-second curved move to
 * the parent's pose. Unparented cards raise the shader value _Value up to 0.3, and parented ones
 * lower it to -1.3. BacktoHand reparents the card so it animates back, while BacktoHandImediate
 * snaps it to the hand and resets the stored origin.
 */
using UnityEngine;

public class Card : MonoBehaviour
{
    float time = 1;
    float speed = 10;
    [SerializeField]int type;
    [SerializeField] Transform hand;
    Vector3 originPosition;
    Quaternion originRotation;
    Vector3 originScale;
    /// <summary>
    /// The rotation written on the last parented frame; it becomes the start rotation of the next
    /// move.
    /// </summary>
    Quaternion prevRotation;
    Transform preparent;
    float nextArcOffset;
    float arcOffset;
    public void Start()
    {
        originPosition = transform.parent.position;
        originRotation = transform.parent.rotation;
        originScale = Vector3.one;
    }
    public void Change(bool Own)
    {
        // The offset applies to the next move only, because LateUpdate copies it and then sets
        // nextArcOffset back to 0.
        nextArcOffset = Own ? 1.5f : -1.5f;
    }
    public int GetEType() => type;
    public void BacktoHand() 
    {
        transform.SetParent(hand);
        transform.SetAsFirstSibling();
    }
    public void BacktoHandImediate()
    {
        transform.SetParent(hand);
        transform.position = hand.position;
        transform.rotation = hand.rotation;
        originPosition = hand.position;
        originRotation = hand.rotation;
        prevRotation = hand.rotation;
        transform.localScale = Vector3.one;
        transform.SetAsFirstSibling();
    }
    void LateUpdate()
    {
        if (preparent != transform.parent)
        {
            preparent = transform.parent;
            time = 0;
            originPosition = transform.position;
            originScale = transform.localScale;
            // The move starts from prevRotation, not from the current transform rotation.
            originRotation = prevRotation;
            arcOffset = nextArcOffset;
            nextArcOffset = 0;
        }
        if(transform.parent == null)
        {
            // Once renderer.material has created a per-renderer instance, sharedMaterial returns
            // that instance, so this reads back last frame's value and steps it by 2 per second.
            var v = GetComponentInChildren<Renderer>().sharedMaterial.GetFloat("_Value");
            v += Time.deltaTime * 2;
            v = v > 0.3f ? 0.3f : v;
            foreach (var renderer in GetComponentsInChildren<Renderer>())
            {
                renderer.material.SetFloat("_Value", v);
            }
        }
        else
        {
            var v = GetComponentInChildren<Renderer>().sharedMaterial.GetFloat("_Value");
            v -= 2 * Time.deltaTime;
            v = v < -1.3f ? -1.3f : v;
            foreach (var renderer in GetComponentsInChildren<Renderer>())
            {
                renderer.material.SetFloat("_Value", v);
            }
            // time can end slightly above 1 after the last step, but Lerp clamps t, so the card
            // lands exactly on the parent's pose.
            if (time <= 1)
            {
                time += Time.deltaTime;
                // Example: origin (0,0,0), parent at (2,0,0) and arcOffset 1.5 give a control
                // point of (1, 0.03, 1.5).
                Vector3 middlePos = originPosition + transform.parent.position;
                middlePos /= 2;
                middlePos += ((Vector3.forward + Vector3.up * 0.02f) * arcOffset);
                // A quadratic Bezier whose control point is the midpoint pushed by arcOffset, so
                // the card arcs off to one side.
                transform.position = Vector3.Lerp(Vector3.Lerp(originPosition, middlePos, time), Vector3.Lerp(middlePos, transform.parent.position, time), time);
                transform.rotation = Quaternion.Lerp(originRotation, transform.parent.rotation, time);
                transform.localScale = Vector3.Lerp(originScale, Vector3.one, time);
            }
            prevRotation = transform.rotation;
        }
    }
}
