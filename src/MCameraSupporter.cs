/*
 * Applies saved graphics settings whenever the object is enabled: FXAA or none on the URP camera
 * data from the "antialiasing" flag, and the attached Volume's enabled state from the "PP" flag,
 * both defaulting to on.
 */
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class MCameraSupporter : MonoBehaviour
{
    private void OnEnable()
    {
        Camera.SetupCurrent(Camera.main);
        GetComponent<UniversalAdditionalCameraData>().antialiasing
            = MSaver.GetBool("antialiasing", true) ? AntialiasingMode.FastApproximateAntialiasing : AntialiasingMode.None;

        if(GetComponent<Volume>() != null && !GetComponent<Volume>().IsDestroyed())
        {
            GetComponent<Volume>().enabled = MSaver.GetBool("PP", true);
        }
    }
}
