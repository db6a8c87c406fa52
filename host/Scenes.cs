// The scene builders by build index, and the objects that live across scenes. Each builder makes
// only the objects, components and serialized references that its scripts read.
using Stubs;
using UnityEngine;
using static Host.Build;

namespace Host
{
    public static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene(0, () => { Persistent(); TitleScene.Build(); });
            Engine.RegisterScene(1, () => { Persistent(); RoomScene.Build(); });
            Engine.RegisterScene(8, () => { Persistent(); RoomScene.Build(); });
            for (int stage = 0; stage < 12; stage++)
            {
                int stageNum = stage;
                Engine.RegisterScene(stageNum < 6 ? stageNum + 2 : stageNum + 3, () => { Persistent(); StageScene.Build(stageNum); });
            }
            Engine.RegisterScene(16, () => { Persistent(); StageScene.Build(12); });
        }

        /// <summary>MSaver with the locale table, MMainSetting, MSoundManager and MSettingApplier, made once.</summary>
        public static void Persistent()
        {
            if (MSaver.instance != null)
                return;
            Obj("MSaver").AddComponent<MSaver>().Set("keyFile", Data("locale.tsv"));
            Obj("MMainSetting").AddComponent<MMainSetting>();
            var sound = Obj("MSoundManager").AddComponent<MSoundManager>();
            sound.Set("bgmSource", Obj("BGM", sound.transform).AddComponent<AudioSource>())
                .Set("bgm2Source", Obj("BGM2", sound.transform).AddComponent<AudioSource>())
                .Set("sfxSource", Obj("SFX", sound.transform).AddComponent<AudioSource>());
            Settings.Build();
        }
    }
}
