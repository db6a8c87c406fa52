/*
 * Links three slider buttons to AudioMixer exposed parameters and keeps their linear values in
 * MSettingApplier's static fields. Start moves the sliders to the stored values, and each setter
 * records a value and writes its decibel form to the mixer.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MSoundSettingManager : MonoBehaviour
{
    [SerializeField] private AudioMixer audioMixer;
    [SerializeField] private MSliderButton master;
    [SerializeField] private MSliderButton bgm;
    [SerializeField] private MSliderButton sfx;

    public void Start()
    {
        master.HandleSetToArrow(MSettingApplier.tempMaster);
        bgm.HandleSetToArrow(MSettingApplier.tempBgm);
        sfx.HandleSetToArrow(MSettingApplier.tempSfx);
    }
    public void SetMaster(float value)
    {
        MSettingApplier.tempMaster = value;
        audioMixer.SetFloat("Master", SoundVolume(value));
    }
    public void SetBGM(float value)
    {
        MSettingApplier.tempBgm = value;
        audioMixer.SetFloat("BGM", SoundVolume(value));
    }
    public void SetSFX(float value)
    {
        MSettingApplier.tempSfx = value;
        audioMixer.SetFloat("SFX", SoundVolume(value));
    }

    /// <summary>
    /// Converts a linear volume to decibels: 1 gives 0 dB, 0.5 about -6 dB, and 0.1 gives -20 dB.
    /// Zero maps to -144 because Log10(0) is negative infinity.
    /// </summary>
    public static float SoundVolume(float value)
    {
        if (value != 0)
        {
            value = Mathf.Log10(value) * 20;
        }
        else
        {
            value = -144;
        }
        return value;
    }
}
