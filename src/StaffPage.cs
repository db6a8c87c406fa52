/*
 * Scrolls a staff list with a slider. Awake records the visible mask height and subscribes
 * MoveToContent to slider changes. OnEnable sizes the slider handle to the visible share of the
 * content, and MoveToContent shifts the content's y by the slider value times the hidden height.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StaffPage : Page
{
    [SerializeField] MEnemyPageSliderButton slider;
    [SerializeField] RectTransform rectMaskBox;
    [SerializeField] RectTransform infoBox;
    [SerializeField] RectTransform content;
    [SerializeField] float upperPosition;
    float originInfoboxSize;
    private void Awake()
    {
        slider.ValueChangeEvent.AddListener(MoveToContent);
        originInfoboxSize = rectMaskBox.rect.height;
    }
    private void OnEnable()
    {
        // Hidden height is the info box height above the mask height plus a 40-unit margin.
        // Example: mask 500 and info 1000 give 540, so the handle scale is 500 / 1040, about 0.48.
        float addHeightSize = infoBox.rect.height - originInfoboxSize + 40;
        float sliderHandleSizeMagnifier = (originInfoboxSize) / (originInfoboxSize + addHeightSize);
        slider.SetHandleSizeFitter(sliderHandleSizeMagnifier);
    }
    public void MoveToContent(float value) 
    {
        float y = upperPosition;
        float addHeightSize = infoBox.rect.height - originInfoboxSize + 40;
        // A value of 0 puts the content at upperPosition, and a value of 1 moves it by the full
        // hidden height.
        y -= value * addHeightSize;
        content.anchoredPosition = new Vector3(content.anchoredPosition.x, y);
    }
}
