using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the BGM, a second BGM layer and one-shot SFX by name, through its three AudioSources.
/// Clips are found by name in Resources. The main layer keeps the track it played before the
/// current one, so that playBeforeBGM can go back to it. The volume settings act through the
/// mixer; a volume here is a ratio of the setting.
/// </summary>
public class MSoundManager : MonoBehaviour
{
    public static MSoundManager Instance;

    [SerializeField] private AudioSource bgmSource;
    [SerializeField] private AudioSource bgm2Source;
    [SerializeField] private AudioSource sfxSource;

    private string currentBGM;
    private string beforeBGM;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// A null name stops the main layer. The track repeats when loop is set, and plays at
    /// targetVolumeRatio of the BGM volume.
    /// </summary>
    public void PlayBGM(string bgmName = null, bool loop = false, float targetVolumeRatio = 1f)
    {
        if (bgmName != currentBGM)
        {
            beforeBGM = currentBGM;
        }
        currentBGM = bgmName;
        Play(bgmSource, bgmName, loop, targetVolumeRatio);
    }

    /// <summary>
    /// Stops the second layer and plays again the main track that played before the current one.
    /// </summary>
    public void playBeforeBGM()
    {
        Play(bgm2Source, null, false, 1f);
        currentBGM = beforeBGM;
        Play(bgmSource, beforeBGM, true, 1f);
    }

    /// <summary>
    /// The second layer plays over the main one; a null name stops it.
    /// </summary>
    public void PlayBGM2(string bgmName = null, bool loop = true)
    {
        Play(bgm2Source, bgmName, loop, 1f);
    }

    /// <summary>
    /// Fades the second layer out over fadeTime seconds of real time, then stops it.
    /// </summary>
    public void StopBGM2(int fadeTime)
    {
        StartCoroutine(FadeOut(bgm2Source, fadeTime));
    }

    public void PlaySFX(string sfxName, float volume = 1f)
    {
        sfxSource.PlayOneShot(Resources.Load<AudioClip>(sfxName), volume);
    }

    /// <summary>
    /// A track that already plays is left playing, with only its volume set.
    /// </summary>
    private void Play(AudioSource source, string clipName, bool loop, float volume)
    {
        source.volume = volume;
        source.loop = loop;
        if (clipName == null)
        {
            source.Stop();
            source.clip = null;
        }
        else if (source.clip == null || source.clip.name != clipName || !source.isPlaying)
        {
            source.clip = Resources.Load<AudioClip>(clipName);
            source.Play();
        }
    }

    private IEnumerator FadeOut(AudioSource source, float fadeTime)
    {
        AudioClip fading = source.clip;
        float startVolume = source.volume;
        for (float t = 0; t < fadeTime && source.clip == fading; t += Time.unscaledDeltaTime)
        {
            source.volume = startVolume * (1 - t / fadeTime);
            yield return null;
        }
        if (source.clip == fading)
        {
            Play(source, null, false, startVolume);
        }
    }
}
