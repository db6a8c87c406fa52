/*
 * Applies the quality level, vsync, antialiasing and post-processing volume choices to Unity and
 * records each one in MSettingApplier's temp fields. Start shows one button of each two-button
 * pair from the stored flag: index 0 when the option is off and index 1 when it is on. The
 * antialiasing and post-processing setters act on Camera.allCameras at call time, so only cameras
 * present at that moment are changed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class MGraphicsSettingManager : MonoBehaviour
{

    [SerializeField] MToggleButtonManager graphicLevel;

    [SerializeField] MVirtualButton[] VsyncButton;
    [SerializeField] MVirtualButton[] AntialiasingButton;
    [SerializeField] MVirtualButton[] PPButton;
    public void Start()
    {
        graphicLevel.Resetting();
        VsyncButton[0].gameObject.SetActive(!MSettingApplier.tempVsync);
        VsyncButton[1].gameObject.SetActive(MSettingApplier.tempVsync);

        AntialiasingButton[0].gameObject.SetActive(!MSettingApplier.tempAntialiasing);
        AntialiasingButton[1].gameObject.SetActive(MSettingApplier.tempAntialiasing);

        PPButton[0].gameObject.SetActive(!MSettingApplier.tempPP);
        PPButton[1].gameObject.SetActive(MSettingApplier.tempPP);
    }
    public void SetAntialiasing(bool enable)
    {
        MSettingApplier.tempAntialiasing = enable;
        // MSAA at 4 samples when on, together with FXAA on each URP camera below.
        QualitySettings.antiAliasing = enable ? 4 : 0;
        // All with a lambda that returns true is used as a loop that visits every camera.
        Camera.allCameras.ToList().All((x) => { x.GetComponent<UniversalAdditionalCameraData>().antialiasing = enable ? AntialiasingMode.FastApproximateAntialiasing : AntialiasingMode.None; return true; });
    }

    public void SetVsync(bool enable)
    {
        MSettingApplier.tempVsync = enable;
        // 1 waits for every vertical blank and 0 disables vsync.
        QualitySettings.vSyncCount = enable ? 1 : 0;
    }

    public void SetPP(bool enable)
    {
        MSettingApplier.tempPP = enable;
        Camera.allCameras.ToList().All((x) => {
            // Only cameras that carry a Volume component are changed.
            if (x.GetComponent<UnityEngine.Rendering.Volume>() != null)
            {
                x.GetComponent<UnityEngine.Rendering.Volume>().enabled = enable;
            }
            return true;
        });

    }

    public void SetGraphicsLevel(int level)
    {
        MSettingApplier.tempGraphicsLevel = level;
        QualitySettings.SetQualityLevel(level);
    }
}
