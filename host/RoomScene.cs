// Scenes 1 and 8, the chapter rooms (8 is the EX room): the camera turns between six chapters,
// and its buttons enter, reset, turn left or right, go back to the title or open the settings.
// The room's animator has "Default" and "Move" (one second each).
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class RoomScene
    {
        public static void Build()
        {
            var root = Obj("RoomScene").transform;
            var manager = Obj("SelectSceneManager", root).AddComponent<MSelectSceneManager>();
            var anim = manager.gameObject.AddComponent<Animator>();
            // The animator starts in "Default"; "Move" is the one-second turn between chapters.
            anim.defaultState = "Default";

            var camera = Camera("Main Camera", root, Vector3.zero);
            camera.gameObject.tag = "MainCamera";
            var view = camera.transform;
            var observer = Obj("RaycastObserver", view).AddComponent<MSelectRaycastObserver>();
            var ui = observer.transform;

            // The buttons sit 8 units ahead of the camera and turn with it. Enter is in the middle
            // with Reset under it, the arrows are at x = ±4, and Back and Option are in the top
            // corners at x = ±6.
            var enter = Button<MVirtualButton>("Enter", ui, new Vector3(0, 0, 8), new Vector3(2, 2, 0.1f));
            var reset = Button<MVirtualButton>("Reset", ui, new Vector3(0, -3, 8), new Vector3(2, 1, 0.1f));
            var left = Button<MVirtualButton>("Left", ui, new Vector3(-4, 0, 8), new Vector3(1, 1, 0.1f));
            var right = Button<MVirtualButton>("Right", ui, new Vector3(4, 0, 8), new Vector3(1, 1, 0.1f));
            var back = Button<MVirtualButton>("Back", ui, new Vector3(-6, 3, 8), new Vector3(1.5f, 1, 0.1f));
            var setting = Button<MVirtualButton>("Option", ui, new Vector3(6, 3, 8), new Vector3(1.5f, 1, 0.1f));
            Text("EnterLabel", enter.transform, "Room_Enter");
            Text("ResetLabel", reset.transform, "Room_Reset");
            Text("BackLabel", back.transform, "Room_Back");
            Text("OptionLabel", setting.transform, "Title_Option");
            var option = setting.gameObject.AddComponent<MOptionButton>();
            // The "Resetted" notice starts hidden at alpha 0 and is handed to the observer, whose
            // Resetted runs on every reset click.
            var resetted = Obj("Resetted", ui).AddComponent<CanvasGroup>();
            resetted.alpha = 0;
            Text("ResettedLabel", resetted.transform, "Room_Resetted");

            On(enter, "_clickEvent", manager.SceneMove);
            // Reset has two listeners, run in the order added: the manager resets the stage, then
            // the observer shows the notice.
            On(reset, "_clickEvent", manager.ResetStage);
            On(reset, "_clickEvent", observer.Resetted);
            On(left, "_clickEvent", manager.MoveLeft);
            On(right, "_clickEvent", manager.MoveRight);
            On(back, "_clickEvent", manager.BlackFade);
            On(setting, "_clickEvent", option.Click);

            // This 20 by 20 wall is on the "Button" layer at z = 2, between the camera and the
            // buttons at z = 8. While it is enabled, a ray straight ahead meets it first. The
            // manager holds its collider.
            var wall = Obj("FrontWall", view, new Vector3(0, 0, 2)).AddComponent<BoxCollider>();
            wall.gameObject.layer = LayerMask.NameToLayer("Button");
            wall.size = new Vector3(20, 20, 0.1f);
            var cube = Obj("Cube", root, new Vector3(0, -2, 0)).AddComponent<MeshRenderer>();
            // There is one material per chapter: index i gets the name Chapter(i + 1), so Chapter1
            // to Chapter6.
            var materials = new Material[6];
            for (int i = 0; i < 6; i++)
                materials[i] = new Material { name = $"Chapter{i + 1}" };

            observer.Set("mouseHud", Obj("MouseHud", ui)).Set("padHud", Obj("PadHud", ui, false))
                .Set("publisher", observer.gameObject.AddComponent<MPublisher>())
                .Set("startButton", enter).Set("backButton", back).Set("resetButton", reset)
                .Set("settingButton", setting).Set("leftButton", left).Set("rightButton", right)
                .Set("resetted", resetted);
            // The curve is linear from (0, 0) to (1, 1), one unit long like the animator's
            // one-second states.
            manager.Set("text", Text("ChapterText", ui)).Set("light", Obj("Light", root).AddComponent<Light>())
                .Set("frontWallcollider", wall).Set("fadeImage", Obj("Fade", ui).AddComponent<Image>())
                .Set("animationCurve", AnimationCurve.Linear(0, 0, 1, 1)).Set("cameraT", view)
                .Set("Enter", enter.GetComponent<Collider>()).Set("Reset", reset.GetComponent<Collider>())
                .Set("Left", left.GetComponent<Collider>()).Set("Right", right.GetComponent<Collider>())
                .Set("cube", cube).Set("materials", materials);
        }
    }
}
