/*
 * Opens a slot menu next to a field slot. It maps the slot's world position through the main
 * camera into the parent's local space, places itself there, and binds its buttons to that slot's
 * actions.
 */
using UnityEngine;

public class UIOption : MonoBehaviour
{
    private FieldSlot _currentSlot;

    public CustomUIButton[] buttons;

    public void ClickSlot(FieldSlot slot)
    {
        Vector2 uiPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(), RectTransformUtility.WorldToScreenPoint(Camera.main, slot.transform.position), Camera.main, out uiPosition);
        transform.localPosition = uiPosition;
        _currentSlot = slot;
        buttons[0].Set(slot.SetReversed, "카드 뒤집기", this);
        buttons[1].Set(slot.Change, "위치 변경", this);
        buttons[2].Set(slot.SetCardNull, "손으로 가져오기", this);
        // Each button is shown again here because ClickChangeSlot hides the third one.
        buttons[0].gameObject.SetActive(true);
        buttons[1].gameObject.SetActive(true);
        buttons[2].gameObject.SetActive(true);
        gameObject.SetActive(true);
    }
    public void ClickChangeSlot(FieldSlot slot)
    {
        Vector2 uiPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(), RectTransformUtility.WorldToScreenPoint(Camera.main, slot.transform.position), Camera.main, out uiPosition);
        transform.localPosition = uiPosition;
        _currentSlot = slot;
        buttons[0].Set(slot.SetReversed, "카드 뒤집기", this);
        buttons[1].Set(slot.Change, "위치 변경", this);
        buttons[0].gameObject.SetActive(true);
        buttons[1].gameObject.SetActive(true);
        // Only the SetReversed and Change buttons are offered here.
        buttons[2].gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
}
