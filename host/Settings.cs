// The settings overlay under MSettingApplier, which lives across scenes. Its root holds its own
// camera (drawn over the scene's), the category column (Graphic, Sound, Screen), one panel per
// category with its rows, and the close button, all raycast by MSettingRaycastObserver.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using static Host.Build;

namespace Host
{
    public static class Settings
    {
        public static MSettingApplier Build()
        {
            var applier = Obj("MSettingApplier").AddComponent<MSettingApplier>();
            var fade = Obj("BlackFade", applier.transform).AddComponent<CanvasGroup>();
            fade.alpha = 0;
            // The root is raised 1000 units above the origin and starts inactive. Its camera sits
            // 10 units behind it.
            var root = Obj("SettingRoot", applier.transform, new Vector3(0, 1000, 0), false);
            var camera = Camera("SettingCamera", root.transform, new Vector3(0, 0, -10));
            // Depth 10 renders this camera after any camera of lower depth, so the overlay draws
            // over the scene.
            camera.gameObject.tag = "MainCamera";
            camera.depth = 10;

            var observer = Obj("SettingObserver", root.transform).AddComponent<MSettingRaycastObserver>();
            observer.Set("mouseHud", Obj("MouseHud", observer.transform))
                .Set("padHud", Obj("PadHud", observer.transform, false))
                .Set("publisher", observer.gameObject.AddComponent<MPublisher>());
            var ui = observer.transform;

            // The three panels share one spot and all start inactive. The category toggles show
            // one at a time.
            var graphicPanel = Obj("Graphic", ui, new Vector3(1, 0, 0), false);
            var soundPanel = Obj("Sound", ui, new Vector3(1, 0, 0), false);
            var screenPanel = Obj("Screen", ui, new Vector3(1, 0, 0), false);
            var panels = new[] { graphicPanel, soundPanel, screenPanel };

            var categories = Obj("Categories", ui).AddComponent<MToggleButtonManager>();
            var leftbuttons = new List<MVirtualButton>();
            string[] names = { "Graphic", "Sound", "Screen" };
            for (int i = 0; i < 3; i++)
            {
                // This is copied per pass. Otherwise the lambda below would capture the loop's
                // shared i, which is 3 once the loop ends and past the end of panels.
                var shown = panels[i];
                // The category toggles stack down the left at x = -6, on y = 2, 0 and -2.
                var category = Toggle(names[i] + "Category", categories.transform, new Vector3(-6, 2 - 2 * i, 0), "Setting_" + names[i]);
                On(category, "_clickEvent", () =>
                {
                    foreach (var panel in panels)
                        panel.SetActive(panel == shown);
                });
                leftbuttons.Add(category);
            }
            // The list is typed MVirtualButton for the observer, but every entry is an
            // MToggleButton, so the cast back holds. Graphic is the default.
            categories.Set("defaultToggleButton", leftbuttons[0]).Set("childrenToggles", leftbuttons.ConvertAll(b => (MToggleButton)b).ToArray())
                .Set("key", "SettingCategory");

            var graphics = graphicPanel.AddComponent<MGraphicsSettingManager>();
            var level = Obj("GraphicLevel", graphicPanel.transform).AddComponent<MToggleButtonManager>();
            string[] levels = { "Low", "Medium", "High" };
            var levelButtons = new MToggleButton[levels.Length];
            for (int i = 0; i < levels.Length; i++)
            {
                // Copied per pass for the closure, as with shown above.
                int index = i;
                // The level toggles sit at x = -1, 1 and 3 on the row y = 3.
                levelButtons[i] = Toggle("Graphic" + levels[i], level.transform, new Vector3(-1 + 2 * i, 3, 0), "Setting_" + levels[i]);
                On(levelButtons[i], "_clickEvent", () => graphics.SetGraphicsLevel(index));
            }
            // High (index 2) is the default level.
            level.Set("defaultToggleButton", levelButtons[2]).Set("childrenToggles", levelButtons).Set("key", "GraphicsLevel");
            // These rows sit at y = 1, -1 and -3 under the level row at 3. Rows below is given the
            // same four heights.
            var vsync = Pair("Vsync", graphicPanel.transform, 1, graphics.SetVsync);
            var antialiasing = Pair("AA", graphicPanel.transform, -1, graphics.SetAntialiasing);
            var pp = Pair("PP", graphicPanel.transform, -3, graphics.SetPP);
            graphics.Set("graphicLevel", level).Set("VsyncButton", vsync).Set("AntialiasingButton", antialiasing).Set("PPButton", pp);

            var sound = soundPanel.AddComponent<MSoundSettingManager>().Set("audioMixer", new AudioMixer());
            var master = Slider("Master", soundPanel.transform, 3, sound.SetMaster);
            var bgm = Slider("BGM", soundPanel.transform, 1, sound.SetBGM);
            var sfx = Slider("SFX", soundPanel.transform, -1, sound.SetSFX);
            sound.Set("master", master).Set("bgm", bgm).Set("sfx", sfx);

            var screen = screenPanel.AddComponent<MScreenSettingManager>();
            var mode = Bar("Mode", screenPanel.transform, 2, new[] { "FullScreenWindow", "Windowed" });
            var resolution = Bar("Resolution", screenPanel.transform, 0, new[] { "1920 X 1080" });
            screen.Set("ScreenModeBar", mode).Set("ScreenResolutionBar", resolution);

            var close = Button<MVirtualButton>("Close", ui, new Vector3(7, 4, 0), new Vector3(1, 1, 0.1f), "UI");
            Text("CloseLabel", close.transform, "Setting_Close");
            On(close, "_clickEvent", applier.CloseSetting);

            // Each row's buttons are listed left to right: off before on, and left arrow before
            // right. The Rows heights match each panel's rows: graphic 3, 1, -1, -3; sound 3, 1,
            // -1; screen 2, 0.
            observer.Set("leftbuttons", leftbuttons).Set("buttonWest", close).Set("graphicLevel", level)
                .Set("GraphicButtons", new List<MVirtualButton> { vsync[0], vsync[1], antialiasing[0], antialiasing[1], pp[0], pp[1] })
                .Set("SoundButtons", new List<MVirtualButton> { Arrow(master, "leftButton"), Arrow(master, "rightButton"), Arrow(bgm, "leftButton"), Arrow(bgm, "rightButton"), Arrow(sfx, "leftButton"), Arrow(sfx, "rightButton") })
                .Set("ScreenButtons", new List<MVirtualButton> { Arrow(mode, "leftButton"), Arrow(mode, "rightButton"), Arrow(resolution, "leftButton"), Arrow(resolution, "rightButton") })
                .Set("Graphicback", Rows(graphicPanel.transform, 3, 1, -1, -3))
                .Set("Soundback", Rows(soundPanel.transform, 3, 1, -1))
                .Set("Screenback", Rows(screenPanel.transform, 2, 0))
                .Set("firstFocusButton", leftbuttons[0]);

            return applier.Set("root", root).Set("blackFade", fade).Set("settingObserver", observer)
                .Set("graphicsSetting", graphics).Set("screenSetting", screen).Set("soundSetting", sound);
        }

        static MToggleButton Toggle(string name, Transform parent, Vector3 position, string key)
        {
            var toggle = Button<MToggleButton>(name, parent, position, new Vector3(1.8f, 1, 0.1f), "UI");
            Text(name + "Label", toggle.transform, key);
            return toggle;
        }

        /// <summary>The off and on buttons of a setting, one over the other; the shown one switches the setting.</summary>
        static MVirtualButton[] Pair(string name, Transform panel, float y, UnityAction<bool> set)
        {
            Text(name + "Label", Obj(name, panel, new Vector3(-1, y, 0)).transform, "Setting_" + name);
            var off = Button<MVirtualButton>(name + "Off", panel, new Vector3(2, y, 0), new Vector3(1.5f, 1, 0.1f), "UI");
            var on = Button<MVirtualButton>(name + "On", panel, new Vector3(2, y, 0), new Vector3(1.5f, 1, 0.1f), "UI");
            Text(name + "OffLabel", off.transform, "Setting_Off");
            Text(name + "OnLabel", on.transform, "Setting_On");
            // Each click passes set the opposite state, hides the clicked button and shows its
            // twin at the same spot. So off sets true and on sets false.
            On(off, "_clickEvent", () => { set(true); off.gameObject.SetActive(false); on.gameObject.SetActive(true); });
            On(on, "_clickEvent", () => { set(false); on.gameObject.SetActive(false); off.gameObject.SetActive(true); });
            return new[] { off, on };
        }

        static MSliderButton Slider(string name, Transform panel, float y, UnityAction<float> changed)
        {
            Text(name + "Label", Obj(name, panel, new Vector3(-1, y, 0)).transform, "Setting_" + name);
            // The handle's range of -1.5 to 1.5 spans the slider's width of 3. With a clickValue
            // of 0.1, the value range 0 to 1 is ten steps. The arrows sit at x = 0 and 4, one on
            // each side.
            var slider = Button<MSliderButton>(name + "Slider", panel, new Vector3(2, y, 0), new Vector3(3, 0.5f, 0.1f), "UI");
            var handle = Obj(name + "Handle", slider.transform).AddComponent<RectTransform>();
            slider.gameObject.AddComponent<RectTransform>();
            // A persistent listener, so the setter given by the sound manager hears each value
            // change.
            slider.ValueChangeEvent.AddPersistentListener(changed);
            return slider.Set("handle", handle)
                .Set("leftButton", Button<MVirtualButton>(name + "Left", panel, new Vector3(0, y, 0), new Vector3(0.5f, 0.5f, 0.1f), "UI"))
                .Set("rightButton", Button<MVirtualButton>(name + "Right", panel, new Vector3(4, y, 0), new Vector3(0.5f, 0.5f, 0.1f), "UI"))
                .Set("minPosition", -1.5f).Set("maxPosition", 1.5f).Set("clickValue", 0.1f).Set("minValue", 0f).Set("maxValue", 1f);
        }

        static MHorizontalMoveButton Bar(string name, Transform panel, float y, string[] barDatas)
        {
            // The arrows are ±2 from the bar at x = 2, so they land at x = 0 and 4, like the
            // slider arrows.
            var bar = Obj(name + "Bar", panel, new Vector3(2, y, 0)).AddComponent<MHorizontalMoveButton>();
            bar.barDatas = barDatas;
            return bar.Set("text", Text(name + "Text", bar.transform))
                .Set("leftButton", Button<MVirtualButton>(name + "Left", bar.transform, new Vector3(-2, 0, 0), new Vector3(0.5f, 0.5f, 0.1f), "UI"))
                .Set("rightButton", Button<MVirtualButton>(name + "Right", bar.transform, new Vector3(2, 0, 0), new Vector3(0.5f, 0.5f, 0.1f), "UI"));
        }

        /// <summary>
        /// Reads an arrow out of a slider or bar by field name. The cast throws if the field holds
        /// anything but an MVirtualButton.
        /// </summary>
        static MVirtualButton Arrow(object owner, string field) => (MVirtualButton)Get(owner, field);

        /// <summary>The highlights that show the gamepad's row.</summary>
        static GameObject[] Rows(Transform panel, params float[] ys) =>
            System.Array.ConvertAll(ys, y => Obj("RowBack", panel, new Vector3(2, y, 0.05f), false));
    }
}
