/*
 * Sets MSettingApplier.timeScale to zero each time this object is enabled.
 */
using Steamworks;
using UnityEngine;

public class InfoCanvas : MonoBehaviour
{
    private void OnEnable()
    {
        MSettingApplier.timeScale = 0f;
    }
}
