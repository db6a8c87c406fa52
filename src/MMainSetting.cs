/*
 * Keeps one persistent settings object. On its first Awake it fits the startup window to the
 * display and loads saved toggles and volumes from PlayerPrefs into static fields. Resolution and
 * full-screen mode are kept in two statics, so changing either one re-applies the other; other
 * code reads the current* fields directly.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MMainSetting : MonoBehaviour
{
	public static MMainSetting Instance;
	/// <summary>
	/// Last applied resolution and mode. SetScreenReso and SetScreenMod each pass the other's
	/// stored value back to Screen.SetResolution.
	/// </summary>
	public static Resolution Reso;
	public static FullScreenMode FullScreenMode;
	public static bool currentScreenShake = false;
	public static bool currentCharacterAnimation = false;
	public static bool currentEffect = false;
	public static bool currentBlur = false;
    public static float currentMasterVolume = 0;
    public static float currentBGMVolume = 0;
    public static float currentSFXVolume = 0;
    private void Awake()
    {
        // Any later copy destroys its whole GameObject and stops, so the first instance stays in
        // Instance.
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this);
		SetOpeningScreenReso();
		// Booleans are stored as ints, with 1 meaning true. A missing key reads as 0, so every
		// toggle starts off and every volume starts at 0 until a value is saved.
		currentScreenShake = PlayerPrefs.GetInt("currentScreenShake", 0) == 1;
		currentCharacterAnimation = PlayerPrefs.GetInt("currentCharacterAnimation", 0) == 1;
		currentEffect = PlayerPrefs.GetInt("currentEffect", 0) == 1;
		currentBlur = PlayerPrefs.GetInt("currentBlur", 0) == 1;
		currentMasterVolume = PlayerPrefs.GetFloat("currentMasterVolume", 0);
		currentBGMVolume = PlayerPrefs.GetFloat("currentBGMVolume", 0);
		currentSFXVolume = PlayerPrefs.GetFloat("currentSFXVolume", 0);
	}

	private void SetOpeningScreenReso()
	{
		int width = Screen.width;
		int height = Screen.height;
		FullScreenMode fsm = Screen.fullScreenMode;
		// Example: with a 1920x1080 display, a 2560x1440 window in any mode becomes 1920x1080
		// FullScreenWindow. A 1280x720 non-windowed screen is also switched, while a 1280x720
		// windowed one is kept.
		bool isNeedToChange = fsm != FullScreenMode.Windowed && (Screen.width != Screen.currentResolution.width || Screen.height != Screen.currentResolution.height);
		if (width > Screen.currentResolution.width || height > Screen.currentResolution.height || isNeedToChange)
		{
			width = Screen.currentResolution.width;
			height = Screen.currentResolution.height;
			fsm = FullScreenMode.FullScreenWindow;
		}
		Resolution res = new Resolution { width = width, height = height, refreshRate = Screen.currentResolution.refreshRate };
		Screen.SetResolution(res.width, res.height, fsm, res.refreshRate);
		Reso = res;
		FullScreenMode = fsm;
	}

	public void SetScreenReso(Resolution resolution)
	{
		Reso = resolution;
		Screen.SetResolution(Reso.width, Reso.height, FullScreenMode, Reso.refreshRate);
	}
	public void SetScreenMod(FullScreenMode fullScreenMode)
	{
		FullScreenMode = fullScreenMode;
		Screen.SetResolution(Reso.width, Reso.height, FullScreenMode, Reso.refreshRate);
	}
}
