/*
 * Shows a tutorial image picked by the current language and sets MSettingApplier.timeScale to 0
 * while enabled, restoring it to 1 on disable. A page sound plays on enable, on disable and on
 * each page turn.
 */
using UnityEngine;
using UnityEngine.UI;

public class Part2Tutorial : MonoBehaviour
{
    [SerializeField] Sprite[] spr;
    [SerializeField] UnityEngine.UI.Image img;
    void OnEnable()
    {
        MSoundManager.Instance.PlaySFX("Page");
        MSettingApplier.timeScale = 0;
        // spr must be ordered by the numeric value of MLocalText.currentLocation.
        img.sprite = spr[(int)MLocalText.currentLocation];
    }
    public void OnNextPrev()
    {
        MSoundManager.Instance.PlaySFX("Page");
    }
    void OnDisable()
    {
        MSoundManager.Instance.PlaySFX("Page");
        MSettingApplier.timeScale = 1;
    }
}
