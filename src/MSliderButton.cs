/*
 * Runs a horizontal slider built on a virtual button: while the body is pushed, Update moves the
 * handle to the mouse each frame, and two arrow buttons step the value by a fixed amount. Every
 * route clamps the value, stores it in currentValue, places the handle's anchored x proportionally
 * between minPosition and maxPosition, and raises ValueChangeEvent. HandleSetToArrow lets other
 * code set the value directly.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using Vector2 = UnityEngine.Vector2;
using UnityEngine.UI;

public class MSliderButton : MVirtualButton
{
    [SerializeField] private RectTransform handle;
    [SerializeField] private MVirtualButton leftButton;  // 왼쪽 버튼
    [SerializeField] private MVirtualButton rightButton;  // 오른쪽 버튼
    [SerializeField] private float minPosition;  // 핸들의 최소 위치
    [SerializeField] private float maxPosition;  // 핸들의 최대 위치
    [SerializeField] private float currentValue;  // 현재 값
    [SerializeField] private float clickValue;  // 클릭값
    [SerializeField] private float minValue;  // 최솟값
    [SerializeField] private float maxValue;  // 최대값

    [Header("SliderEvent")]
    public UnityEvent<float> ValueChangeEvent;

    /// <summary>
    /// Set by Push and cleared by UnPush; while true, Update drags the handle to the mouse.
    /// </summary>
    private bool isPush;

    public override void Awake()
    {
        base.Awake();

        leftButton.SetUnHoverAction(UnHover);
        rightButton.SetUnHoverAction(UnHover);

        leftButton.SetHoverAction(Hover);
        // The lambdas read clickValue at click time, so each left click subtracts one step and
        // each right click adds one.
        leftButton.SetClickAction(() => HandleMoveToArrow(-clickValue));

        rightButton.SetHoverAction(Hover);
        rightButton.SetClickAction(() => HandleMoveToArrow(clickValue));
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

        if(isPush)
            HandleMoveToMouse();
    }

    public void HandleSetToArrow(float value)
    {
        // The value is clamped before mapping: with values 0..1 and positions -100..100, a value
        // of 0.25 gives x = -100 + 200 × 0.25 = -50. minValue and maxValue must differ for the
        // division to give a finite position.
        currentValue = Mathf.Clamp(value, minValue, maxValue);

        ValueChangeEvent?.Invoke(currentValue);

        // 현재 값에 대한 노말라이즈된 값을 계산
        float normalizedValue = (currentValue - minValue) / (maxValue - minValue);

        float positionRange = maxPosition - minPosition;

        // 새로운 핸들 위치 계산
        Vector2 newPosition = new Vector2(minPosition + positionRange * normalizedValue, handle.anchoredPosition.y);
        handle.anchoredPosition = newPosition;
    }
    /// <summary>
    /// Same mapping as HandleSetToArrow, but relative to the current value, so repeated clicks stop
    /// at minValue or maxValue.
    /// </summary>
    private void HandleMoveToArrow(float value)
    {
        currentValue = Mathf.Clamp(currentValue + value, minValue, maxValue);

        ValueChangeEvent?.Invoke(currentValue);

        // 현재 값에 대한 노말라이즈된 값을 계산
        float normalizedValue = (currentValue - minValue) / (maxValue - minValue);

        float positionRange = maxPosition - minPosition;

        // 새로운 핸들 위치 계산
        Vector2 newPosition = new Vector2(minPosition + positionRange * normalizedValue, handle.anchoredPosition.y);
        handle.anchoredPosition = newPosition;
    }

    private void HandleMoveToMouse()
    {
        // Measured in the local space of the handle's parent, the same space as the handle's
        // anchoredPosition.
        Vector2 localMousePosition;
        // 마우스 위치를 UI 요소의 로컬 좌표로 변환
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            handle.parent.GetComponent<RectTransform>(),
            Input.mousePosition,
            Camera.main,
            out localMousePosition);

        // 핸들의 새 위치 계산 및 제한
        float newPositionX = Mathf.Clamp(localMousePosition.x, minPosition, maxPosition);
        // The clamp is done in position space and then converted back: a local x of 150 with
        // positions -100..100 clamps to 100, normalizes to 1 and gives maxValue.
        handle.anchoredPosition = new Vector2(newPositionX, handle.anchoredPosition.y);

        // 핸들 위치에 따른 현재 값 계산
        float positionRange = maxPosition - minPosition;
        float normalizedPosition = (newPositionX - minPosition) / positionRange;
        currentValue = normalizedPosition * (maxValue - minValue) + minValue;

        // 값 변경 이벤트 호출
        ValueChangeEvent?.Invoke(currentValue);
    }

    private void UnHover()
    {
        // Passing true includes inactive children, and the result also contains this object.
        Transform[] transforms = transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in transforms)
        {
            if (child.TryGetComponent<Image>(out Image image))
            {
                // Only materials that declare the "_Value" float are reset; others are skipped.
                if (image.material?.HasFloat("_Value") ?? false)
                {
                    image.material?.SetFloat("_Value", 0);
                }
            }

            if (child.TryGetComponent<MLocalText>(out var text))
            {
                if (text.fontMaterial?.HasFloat("_Value") ?? false)
                {
                    text.fontMaterial?.SetFloat("_Value", 0);
                }
            }
            if (child.TryGetComponent<Renderer>(out var renderer))
            {
                if (renderer.material?.HasFloat("_Value") ?? false)
                {
                    renderer.material?.SetFloat("_Value", 0);
                }
            }
        }
    }
}
