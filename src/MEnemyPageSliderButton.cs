/*
 * A vertical slider keeps a float value between minValue and maxValue and maps it linearly onto
 * the handle's anchored y between minPosition and maxPosition. The value can change in three ways:
 * the up and down arrow buttons step it by clickValue, the mouse wheel steps it in LateUpdate
 * while the slider is not pushed, and while it is pushed the handle follows the mouse y. Every
 * change clamps the value, moves the handle and raises ValueChangeEvent with the new value.
 * SetHandleSizeFitter rescales the handle height and travel limits from values captured in Awake,
 * so it has no effect until Awake has run.
 */
using UnityEngine;
using UnityEngine.Events;

public class MEnemyPageSliderButton : MVirtualButton
{
    /// <summary>
    /// The handle's height and y position are driven here, and its parent's rect is the local space
    /// that mouse positions are converted into.
    /// </summary>
    [SerializeField] private RectTransform handle;

    [SerializeField] private MVirtualButton upButton;
    [SerializeField] private MVirtualButton downButton;

    /// <summary>
    /// These are the travel limits of the handle's y, in the parent's local units, and
    /// SetHandleSizeFitter overwrites them.
    /// </summary>
    [SerializeField] private float minPosition;
    [SerializeField] private float maxPosition;

    /// <summary>
    /// Kept inside [minValue, maxValue] by every method that writes it.
    /// </summary>
    [SerializeField] private float currentValue;

    /// <summary>
    /// Step per arrow click; the down button applies it negated.
    /// </summary>
    [SerializeField] private float clickValue;

    [SerializeField] private float minValue;
    [SerializeField] private float maxValue;

    [HeaderAttribute("SliderEvent")] public UnityEvent<float> ValueChangeEvent;

    /// <summary>
    /// True between Push and UnPush, and LateUpdate uses it to choose dragging over wheel
    /// scrolling.
    /// </summary>
    private bool isPush = false;

    /// <summary>
    /// Base values captured once in Awake, so repeated SetHandleSizeFitter calls scale from a fixed
    /// base instead of compounding.
    /// </summary>
    private float originHandleSize = 0;
    private float originMinPosition = 0;
    private float originMaxPosition = 0;

    private bool isFetchOriginProperty = false;

    public override void Awake()
    {
        base.Awake();
        downButton.SetHoverAction(Hover);
        downButton.SetClickAction(() => HandleMoveToArrow(-clickValue));

        upButton.SetHoverAction(Hover);
        upButton.SetClickAction(() => HandleMoveToArrow(clickValue));

        originHandleSize = handle.sizeDelta.y;
        originMinPosition = minPosition;
        originMaxPosition = maxPosition;

        isFetchOriginProperty = true;
    }

    public override void Push()
    {
        base.Push();
        isPush = true;
    }

    public override void UnPush()
    {
        base.UnPush();
        isPush = false;
    }

    private void Update()
    {
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    private void LateUpdate()
    {
        if (isPush) HandleMoveToMouse();
        else HandleMoveToArrow(Input.mouseScrollDelta.y * 0.1f);
    }

    /// <summary>
    /// multipleValue is the handle's share of the track, e.g. 0.5 halves the handle and the travel
    /// range; with 1 both position limits become 0.
    /// </summary>
    public void SetHandleSizeFitter(float multipleValue)
    {
        if (!isFetchOriginProperty) return;

        // Width is kept and only the height is scaled.
        handle.sizeDelta = new Vector2(handle.rect.width, originHandleSize * multipleValue);

        // Example: with original limits -100 and 100 and a multipleValue of 0.5, the limits become
        // -50 and 50.
        minPosition = originMinPosition * (1 - multipleValue);
        maxPosition = originMaxPosition * (1 - multipleValue);

        // The handle is repositioned so the current value keeps the same relative place inside the
        // new range.
        float percent = (currentValue - minValue) / (maxValue - minValue);
        float dist = maxPosition - minPosition;

        handle.anchoredPosition = new Vector3(handle.anchoredPosition.x,
            minPosition + dist * percent);
    }

    /// <summary>
    /// Sets an absolute value, whereas HandleMoveToArrow adds a delta to the current one.
    /// </summary>
    public void HandleSetToArrow(float value)
    {
        currentValue = Mathf.Clamp(value, minValue, maxValue);

        ValueChangeEvent?.Invoke(currentValue);


        // Example: with a range of 0 to 10, a value of 2.5 and limits of -100 and 100, percent is
        // 0.25, dist is 200 and y is -50.
        float percent = (currentValue - minValue) / (maxValue - minValue);
        float dist = maxPosition - minPosition;

        handle.anchoredPosition = new Vector3(handle.anchoredPosition.x,
            minPosition + dist * percent);
    }

    private void HandleMoveToArrow(float value)
    {
        currentValue = Mathf.Clamp(currentValue + value, minValue, maxValue);

        ValueChangeEvent?.Invoke(currentValue);

        float percent = (currentValue - minValue) / (maxValue - minValue);
        float dist = maxPosition - minPosition;

        handle.anchoredPosition = new Vector3(handle.anchoredPosition.x,
            minPosition + dist * percent);
    }

    private void HandleMoveToMouse()
    {
        Vector2 mousePos;

        // Converts the screen mouse position into the handle parent's local space through the main
        // camera, so it can be compared with minPosition and maxPosition.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(handle.parent.
            GetComponent<RectTransform>(), Input.mousePosition, Camera.main, out mousePos);

        float pos = Mathf.Clamp(mousePos.y, minPosition, maxPosition);

        handle.anchoredPosition = new Vector3(handle.anchoredPosition.x, pos);

        float dist = maxPosition - minPosition;
        // A handle that fills the track leaves no travel, and the value stays at its minimum.
        float percent = dist == 0 ? 0 : (pos - minPosition) / dist;

        // The inverse of the value-to-position mapping.
        currentValue = percent * (maxValue - minValue) + minValue;

        ValueChangeEvent?.Invoke(currentValue);
    }
}
