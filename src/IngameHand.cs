/*
 * Fans a hand of cards that slides between a hidden and a shown height, and tracks which card is
 * hovered and which is clicked. Update shows each child that holds a collider and hides the rest.
 * It then eases the shown cards toward fanned angles and depths. UpdateMode sets selected and
 * pressed from a mouse raycast, and the next Update uses them to raise those cards.
 */
using UnityEngine;

public class IngameHand : MonoBehaviour
{
    public void Shuffle()
    {
        for (int i = 0; i < 20; i++)
            transform.GetChild(Random.Range(0, transform.childCount)).SetAsFirstSibling();
    }

    private bool _Hidden = true;
    public Card selected;
    public Card pressed;
    private bool _mouseMode = true;

    public void Update()
    {
        if (_Hidden)
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(0, -1.2f, 0), 3 * Time.deltaTime);
        else
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(0, -0.65f, 0), 3 * Time.deltaTime);

        int count = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            var cardCollider = transform.GetChild(i).GetComponentInChildren<Collider>(true);
            if (cardCollider != null)
            {
                cardCollider.enabled = true;
                transform.GetChild(i).gameObject.SetActive(true);
                count++;
            }
            else
            {
                transform.GetChild(i).gameObject.SetActive(false);
                // Moving child i to the front shifts only the earlier children, so no later child
                // is skipped.
                transform.GetChild(i).SetAsFirstSibling();
            }
        }
        int shownIndex = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                // The target angle reduces to (count - 1) - 2 * shownIndex: five cards get 4, 2,
                // 0, -2 and -4 degrees, so the middle card stands upright.
                var rot = Quaternion.RotateTowards(transform.GetChild(i).localRotation, Quaternion.Euler(0, 0, 5f * (count - 1) / 5 - 2 * shownIndex), Time.deltaTime * 30);
                // Each later card sits 0.01 further back in z, and all cards shift 0.3 back while
                // any card is pressed.
                var pos = Vector3.MoveTowards(transform.GetChild(i).localPosition, new Vector3(0, -5.4f, 1.1f - 0.01f * shownIndex + (pressed == null ? 0 : 0.3f)), Time.deltaTime * 0.6f);
                if (pressed == transform.GetChild(i).GetComponentInChildren<Card>())
                {
                    // Only the inner child rises: to 5.6 when pressed, 5.5 when hovered, and 5.4
                    // otherwise.
                    transform.GetChild(i).GetChild(0).transform.localPosition = Vector3.MoveTowards(transform.GetChild(i).GetChild(0).localPosition, Vector3.up * 5.6f, Time.deltaTime);
                }
                else if (selected == transform.GetChild(i).GetComponentInChildren<Card>())
                {
                    transform.GetChild(i).GetChild(0).transform.localPosition = Vector3.MoveTowards(transform.GetChild(i).GetChild(0).localPosition, Vector3.up * 5.5f, Time.deltaTime);
                }
                else
                {
                    transform.GetChild(i).GetChild(0).transform.localPosition = Vector3.MoveTowards(transform.GetChild(i).GetChild(0).localPosition, Vector3.up * 5.4f, Time.deltaTime);
                }
                transform.GetChild(i).transform.localRotation = rot;
                transform.GetChild(i).transform.localPosition = pos;
                shownIndex++;
            }
        }
    }

    public void SetHidden(bool isHidden)
    {
        _Hidden = isHidden;
    }

    [SerializeField] private Camera zoomCamera;
    /// <summary>
    /// Returns true to end the mode, either when not continuing or when a click lands on a card.
    /// </summary>
    public bool UpdateMode(bool continuing) //return 종료
    {
        if (!continuing)
        {
            return true;
        }

        var pos = Input.mousePosition;
        Physics.Raycast(Camera.main.ScreenPointToRay(pos), out var hit, 100, LayerMask.GetMask("CardButton"));
        selected = hit.collider?.GetComponentInParent<Card>();
        // The pressed card never counts as hovered, so clicking it again, or clicking empty space,
        // sets pressed to null.
        selected = pressed == selected ? null : selected;

        if (Input.GetMouseButtonDown(0))
        {
            pressed = selected;
            return pressed != null;
        }

        return false;
    }
}
