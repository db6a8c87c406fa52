/*
 * Opens the option panel through clicks and waits and reads the results back from QualitySettings,
 * Screen, the main camera and the audio mixer. While the panel is open, time is paused. Each
 * choice is applied at once, and after a Restart on the same save folder it is applied again and
 * shown by the panel's buttons and texts. Mixer reads the sound manager's private audioMixer field
 * through Host.Build.Get. Find comes from TitleTests through the static import.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.Universal;
using Xunit;
using static Tests.TitleTests;

namespace Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The assertion makes a misspelled parameter name fail outright instead of reading back a
        /// default value.
        /// </summary>
        static float Mixer(string name)
        {
            var mixer = (AudioMixer)Host.Build.Get(Find<MSoundSettingManager>(), "audioMixer");
            Assert.True(mixer.GetFloat(name, out float value));
            return value;
        }

        [Fact]
        public void SettingsAreAppliedKeptAndAppliedAgainAtTheNextStart()
        {
            var game = new Session();
            // Fourteen seconds gets past the splash to the title, where the Option card can be
            // clicked.
            game.Run("wait 14");
            int level = QualitySettings.GetQualityLevel();
            game.Run("click Option", "wait 0.2");
            Assert.True(MSettingApplier.opened);
            // Opening the panel leaves the quality level as it was and sets the time scale to 0.
            Assert.Equal(level, QualitySettings.GetQualityLevel());
            Assert.Equal(0, Time.timeScale);

            game.Run("click VsyncOff", "click AAOn", "click PPOn", "click GraphicMedium");
            Assert.Equal(1, QualitySettings.vSyncCount);
            Assert.Equal(0, QualitySettings.antiAliasing);
            Assert.Equal(AntialiasingMode.None, Camera.main.GetComponent<UniversalAdditionalCameraData>().antialiasing);
            Assert.False(Camera.main.GetComponent<UnityEngine.Rendering.Volume>().enabled);
            // GraphicMedium selects quality level 1.
            Assert.Equal(1, QualitySettings.GetQualityLevel());

            // The expected levels show one step of 0.1 down from 1 per Left click: Master once
            // gives 0.9, BGM twice gives 0.8, SFX once gives 0.9. They pass through SoundVolume,
            // so the comparison is in decibels to three places.
            game.Run("click SoundCategory", "wait 0.1", "click MasterLeft", "click BGMLeft", "click BGMLeft", "click SFXLeft");
            Assert.Equal(MSoundSettingManager.SoundVolume(0.9f), Mixer("Master"), 3);
            Assert.Equal(MSoundSettingManager.SoundVolume(0.8f), Mixer("BGM"), 3);
            Assert.Equal(MSoundSettingManager.SoundVolume(0.9f), Mixer("SFX"), 3);

            // ModeRight switches to Windowed and ResolutionRight picks the 1600-wide entry, which
            // the checks after the restart confirm as 1600 X 900.
            game.Run("click ScreenCategory", "wait 0.1", "click ModeRight", "click ResolutionRight");
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            Assert.Equal(1600, Screen.width);

            // Closing the panel restores time scale 1 and turns the raycast observer back on.
            game.Run("click Close", "wait 0.1");
            Assert.False(MSettingApplier.opened);
            Assert.Equal(1, Time.timeScale);
            Assert.True(Find<MRaycastObserver>("RaycastObserver").enabled);

            // The restart resets the statics, so these values can come only from the save folder.
            // A 0.1 s wait shows they are applied at start, before the title appears.
            game.Restart().Run("wait 0.1");
            Assert.Equal(1, QualitySettings.vSyncCount);
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            Assert.Equal(900, Screen.height);
            Assert.Equal(MSoundSettingManager.SoundVolume(0.8f), Mixer("BGM"), 3);
            Assert.False(Camera.main.GetComponent<UnityEngine.Rendering.Volume>().enabled);
            game.Run("wait 14", "click Option", "wait 0.2");
            // The panel's buttons show what was kept: VsyncOn is visible and AAOn is hidden.
            Assert.True(Find<MVirtualButton>("VsyncOn").gameObject.activeSelf);
            Assert.False(Find<MVirtualButton>("AAOn").gameObject.activeSelf);
            game.Run("click ScreenCategory", "wait 0.1");
            Assert.Equal("Windowed", Find<MLocalText>("ModeText").text);
            Assert.Equal("1600 X 900", Find<MLocalText>("ResolutionText").text);
        }

        [Fact]
        public void SoundVolumeTurnsALevelIntoDecibels()
        {
            // Worked values: level 1 gives 0 dB and 0.1 gives -20 dB, which fit 20·log10 of the
            // level, while 0 gives the floor of -144 dB.
            Assert.Equal(0, MSoundSettingManager.SoundVolume(1));
            Assert.Equal(-20, MSoundSettingManager.SoundVolume(0.1f), 3);
            Assert.Equal(-144, MSoundSettingManager.SoundVolume(0));
        }

        [Fact]
        public void ScreenBarsListTheKeptModeAndTheResolutionsLargestFirst()
        {
            var game = new Session();
            // Setting the kept mode and resolution before the panel opens makes the screen bars
            // start from them.
            MSettingApplier.TempScreenMode = "Windowed";
            MSettingApplier.TempScreenResolution = "1280 X 720";
            game.Run("wait 14", "click Option", "wait 0.1", "click ScreenCategory", "wait 0.1");
            Assert.Equal(new[] { "1920 X 1080", "1600 X 900", "1280 X 720" }, Find<MScreenSettingManager>().ScreenResolutionBar.barDatas);
            Assert.Equal("1280 X 720", Find<MLocalText>("ResolutionText").text);
            // 1280 X 720 is the last entry, so Right is hidden and Left is shown. Windowed is
            // likewise the last mode, which hides ModeRight.
            Assert.False(Find<MVirtualButton>("ResolutionRight").gameObject.activeSelf);
            Assert.True(Find<MVirtualButton>("ResolutionLeft").gameObject.activeSelf);
            Assert.False(Find<MVirtualButton>("ModeRight").gameObject.activeSelf);
            // Moving the mode applies it to the screen at once and stores the new name in
            // TempScreenMode.
            game.Run("click ModeLeft");
            Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
            Assert.Equal("FullScreenWindow", MSettingApplier.TempScreenMode);
        }
    }
}
