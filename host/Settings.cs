// The settings overlay under MSettingApplier, which lives across scenes.
using UnityEngine;
using UnityEngine.Audio;
using static Host.Build;

namespace Host
{
    public static class Settings
    {
        public static MSettingApplier Build()
        {
            var applier = Obj("MSettingApplier").AddComponent<MSettingApplier>();
            var root = Obj("SettingRoot", applier.transform, false);
            var fade = Obj("BlackFade", applier.transform).AddComponent<CanvasGroup>();
            fade.alpha = 0;
            var graphics = Obj("Graphic", root.transform).AddComponent<MGraphicsSettingManager>();
            var screen = Obj("Screen", root.transform).AddComponent<MScreenSettingManager>();
            var sound = Obj("Sound", root.transform).AddComponent<MSoundSettingManager>()
                .Set("audioMixer", new AudioMixer());
            return applier.Set("root", root).Set("blackFade", fade)
                .Set("graphicsSetting", graphics).Set("screenSetting", screen).Set("soundSetting", sound);
        }
    }
}
