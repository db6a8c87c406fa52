/*
 * A button that, when clicked, sets itself as the Selected button of the nearest parent
 * MToggleButtonManager, with or without a click sound.
 */
using UnityEngine;

public class MToggleButton : MVirtualButton
{    
    private MToggleButtonManager toggleButtonManager;

    /// <summary>
    /// Returns the manager cached in Awake; if none was cached, it searches the parents again on
    /// every access without caching the result.
    /// </summary>
    private MToggleButtonManager ToggleButtonManager
    {
        get
        {
            if (toggleButtonManager != null)
                return toggleButtonManager;

            return GetComponentInParent<MToggleButtonManager>(true);
        }
    }

    public override void Awake()
    {
        base.Awake();

        toggleButtonManager = toggleButtonManager == null ? GetComponentInParent<MToggleButtonManager>(true) : toggleButtonManager;
    }

    public override void Click()
    {
        MSoundManager.Instance.PlaySFX("Click", 1f);
        base.Click();

        ToggleButtonManager.Selected = this;
    }
    public void ClickWithoutSound()
    {
        base.Click();

        ToggleButtonManager.Selected = this;
    }
}
