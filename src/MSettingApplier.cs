using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lives for the whole session and holds the settings: the temp values that the settings screens
/// show and change, the game's own time scale, and the overlay under root. Time.timeScale follows
/// timeScale, and is 0 while the overlay is open. The values are kept in MSaver when the overlay
/// closes, and applied again at start.
/// </summary>
public class MSettingApplier : MonoBehaviour
{
    public static MSettingApplier _settingApplier;

    public static float timeScale = 1f;
    public static bool opened = false;
    /// <summary>
    /// Whether the overlay may open now: scenes shut it down while they move on.
    /// </summary>
    private static bool openable = true;

    public static string TempScreenMode = "FullScreenWindow";
    public static string TempScreenResolution = "1920 X 1080";
    public static bool tempVsync = false;
    public static bool tempAntialiasing = true;
    public static bool tempPP = true;
    public static int tempGraphicsLevel = 2;
    public static float tempMaster = 1f;
    public static float tempBgm = 1f;
    public static float tempSfx = 1f;

    public GameObject root;
    [SerializeField] private CanvasGroup blackFade;
    [SerializeField] private MSettingRaycastObserver settingObserver;
    [SerializeField] private MGraphicsSettingManager graphicsSetting;
    [SerializeField] private MScreenSettingManager screenSetting;
    [SerializeField] private MSoundSettingManager soundSetting;
    /// <summary>
    /// The scene's own raycast observers, paused while the overlay takes the pointer.
    /// </summary>
    private List<MRaycastObserver> pausedObservers = new List<MRaycastObserver>();

    private void Awake()
    {
        _settingApplier = this;
        DontDestroyOnLoad(gameObject);
        opened = false;

        TempScreenMode = MSaver.GetString("ScreenMode", TempScreenMode);
        TempScreenResolution = MSaver.GetString("ScreenResolution", TempScreenResolution);
        tempGraphicsLevel = MSaver.GetInt("GraphicsLevel", tempGraphicsLevel);
        tempVsync = MSaver.GetBool("Vsync", tempVsync);
        tempAntialiasing = MSaver.GetBool("antialiasing", tempAntialiasing);
        tempPP = MSaver.GetBool("PP", tempPP);
        tempMaster = MSaver.GetFloat("MasterVolume", tempMaster);
        tempBgm = MSaver.GetFloat("BGMVolume", tempBgm);
        tempSfx = MSaver.GetFloat("SFXVolume", tempSfx);
    }

    /// <summary>
    /// Applies the kept values through the settings screens once every object has woken.
    /// </summary>
    private void Start()
    {
        graphicsSetting.SetGraphicsLevel(tempGraphicsLevel);
        graphicsSetting.SetVsync(tempVsync);
        graphicsSetting.SetAntialiasing(tempAntialiasing);
        graphicsSetting.SetPP(tempPP);
        screenSetting.SetScreen(TempScreenResolution, TempScreenMode);
        soundSetting.SetMaster(tempMaster);
        soundSetting.SetBGM(tempBgm);
        soundSetting.SetSFX(tempSfx);
    }

    private void Update()
    {
        Time.timeScale = opened ? 0 : timeScale;
    }

    public static void OpenUp()
    {
        openable = true;
    }

    public static void ShutDown()
    {
        openable = false;
    }

    public void OpenSettingBySomething()
    {
        if (!openable || opened)
        {
            return;
        }
        opened = true;
        pausedObservers = FindObjectsByType<MRaycastObserver>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).Where(x => x.enabled).ToList();
        pausedObservers.ForEach(x => x.enabled = false);
        root.SetActive(true);
        settingObserver.OnOpen();
    }

    /// <summary>
    /// Closes the overlay, gives the pointer back to the scene and keeps the values it shows.
    /// </summary>
    public void CloseSetting()
    {
        opened = false;
        root.SetActive(false);
        pausedObservers.Where(x => x != null).ToList().ForEach(x => x.enabled = true);
        MSaver.SaveString("ScreenMode", TempScreenMode);
        MSaver.SaveString("ScreenResolution", TempScreenResolution);
        MSaver.SaveInt("GraphicsLevel", tempGraphicsLevel);
        MSaver.SaveBool("Vsync", tempVsync);
        MSaver.SaveBool("antialiasing", tempAntialiasing);
        MSaver.SaveBool("PP", tempPP);
        MSaver.SaveFloat("MasterVolume", tempMaster);
        MSaver.SaveFloat("BGMVolume", tempBgm);
        MSaver.SaveFloat("SFXVolume", tempSfx);
    }

    /// <summary>
    /// Loads scene sceneIndex behind the black screen: with fade it darkens over a second of real
    /// time first, otherwise the scene changes at once. The new scene then shows out of the black.
    /// </summary>
    public void ToSceneN(int sceneIndex, bool fade = true)
    {
        StartCoroutine(MoveScene(sceneIndex, fade));
    }

    /// <summary>
    /// As ToSceneN, but the screen cuts to black at once, as after a shot.
    /// </summary>
    public void ToSceneNShoot(int sceneIndex, bool fade)
    {
        blackFade.alpha = 1;
        ToSceneN(sceneIndex, fade);
    }

    private IEnumerator MoveScene(int sceneIndex, bool fade)
    {
        while (fade && blackFade.alpha < 1)
        {
            blackFade.alpha += Time.unscaledDeltaTime;
            yield return null;
        }
        blackFade.alpha = 1;
        SceneManager.LoadScene(sceneIndex);
        yield return null;
        while (blackFade.alpha > 0)
        {
            blackFade.alpha -= Time.unscaledDeltaTime;
            yield return null;
        }
    }
}
