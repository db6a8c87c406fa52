// Scene 0, the title: the splash (PreTitleSetup), the three cards, the up (language) and down
// (quit) buttons, the option and community buttons, and the language panel (TitleLanguage), all
// in front of the main camera and raycast by one MRaycastObserver.
//
// The camera's animator holds the title's clips: "Start" (the intro, which shows the title when
// it ends), one state per card named as the card ("Card1" the EX card leads to GoGame, "Card2"
// new game to scene 1, "Card3" continue to the saved stage), "ZoomIn" (to the language panel),
// "ZoomOut" (back to the title) and "GameIn" (to scene 8).
using System.Collections.Generic;
using UnityEngine;
using static Host.Build;

namespace Host
{
    public static class TitleScene
    {
        public static void Build()
        {
            // The title lies on a table seen from above, so that the gamepad's focus moves over the
            // table's plane (x right, z up), as MRaycastObserver.PadUpdate measures it.
            var root = Obj("TitleScene").transform;
            root.rotation = Quaternion.Euler(90, 0, 0);
            var camera = Camera("Main Camera", root, new Vector3(0, 0, -10));
            camera.gameObject.tag = "MainCamera";
            var anim = camera.gameObject.AddComponent<Animator>();
            anim.defaultState = "Start";
            anim.SetLength("Start", 3);
            anim.enabled = false;

            var mat = new Material();
            var observer = Obj("RaycastObserver", root).AddComponent<MRaycastObserver>();
            observer.Set("mouseHud", Obj("MouseHud", observer.transform))
                .Set("padHud", Obj("PadHud", observer.transform, false))
                .Set("publisher", observer.gameObject.AddComponent<MPublisher>());
            // The title's buttons are the title's own, so ZoomIn, which hides the title, hides them.
            var title = Obj("Title", observer.transform, false).AddComponent<Title>();
            var firstFocus = new List<MVirtualButton>();
            var buttons = title.transform;

            var cards = new GameObject[3];
            string[] labels = { "Title_EX", "Title_NewGame", "Title_Continue" };
            for (int i = 0; i < 3; i++)
            {
                var card = Button<MVirtualButton>($"Card{i + 1}", buttons, new Vector3(-3 + 3 * i, 0, 0), new Vector3(2, 3, 0.1f));
                card.gameObject.AddComponent<MeshRenderer>();
                var canvas = Obj("Canvas", card.transform).AddComponent<Canvas>();
                Text($"Card{i + 1}Label", canvas.transform, labels[i]);
                On(card, "_hoverEvent", () => title.CardHover(card));
                On(card, "_unHoverEvent", title.UnHover);
                On(card, "_clickEvent", () => title.CardClick(card));
                cards[i] = card.gameObject;
                firstFocus.Add(card);
            }
            observer.Set("firstFocusButton", firstFocus[1]);
            var continueLabel = Text("ContinueStage", cards[2].GetComponentInChildren<Canvas>(true).transform);

            var exLock = Button<MVirtualButton>("Card1Lock", buttons, new Vector3(-3, 0, -0.5f), new Vector3(2, 3, 0.1f));
            var refusal = exLock.gameObject.AddComponent<Animator>();
            On(exLock, "_clickEvent", title.GoGame);

            var up = Button<MVirtualButton>("ButtonUp", buttons, new Vector3(0, 3, 0), new Vector3(2, 1, 0.1f));
            Text("LanguageLabel", up.transform, "Title_Language");
            On(up, "_hoverEvent", () => title.UpButtonHover(up));
            On(up, "_unHoverEvent", title.UnHover);
            On(up, "_clickEvent", () => title.UpButtonClick(up));
            var down = Button<MVirtualButton>("ButtonDown", buttons, new Vector3(0, -3, 0), new Vector3(2, 1, 0.1f));
            Text("QuitLabel", down.transform, "Title_Quit");
            On(down, "_hoverEvent", () => title.DownButtonHover(down));
            On(down, "_unHoverEvent", title.UnHover);
            On(down, "_clickEvent", () => title.DownButtonClick(down));
            var option = Button<MVirtualButton>("Option", buttons, new Vector3(5, 3, 0), new Vector3(2, 1, 0.1f));
            Text("OptionLabel", option.transform, "Title_Option");
            On(option, "_clickEvent", title.Option);
            var community = Button<MVirtualButton>("Community", buttons, new Vector3(5, -3, 0), new Vector3(2, 1, 0.1f));
            Text("CommunityLabel", community.transform, "Title_Community");
            On(community, "_clickEvent", title.OpenCommunity);

            var lang = Obj("Language", observer.transform, new Vector3(0, 0, -2), false);
            var language = lang.AddComponent<TitleLanguage>();
            string[] names = { "Korean", "English", "Japanese", "CN_gan", "CN_bun" };
            for (int i = 0; i < names.Length; i++)
            {
                int index = i;
                var button = Button<MVirtualButton>(names[i], lang.transform, new Vector3(-4 + 2 * i, 0, 0), new Vector3(1.5f, 1, 0.1f));
                Text(names[i] + "Label", button.transform, names[i]);
                On(button, "_hoverEvent", () => language.HoverButton(index));
                On(button, "_unHoverEvent", language.UnHoverButton);
                On(button, "_clickEvent", () => language.ClickButton(index));
            }
            // The empty space around the panel: a click there, or the gamepad's south button, closes it.
            var outside = Button<MVirtualButton>("EmptyButton", lang.transform, new Vector3(0, 0, 1), new Vector3(20, 12, 0.1f));
            On(outside, "_clickEvent", language.ClickOutside);
            language.Set("underline", Obj("Underline", root, false)).Set("arrow", Obj("Arrow", root, false)).Set("anim", anim);

            anim.AddEvent("Start", 1, () => title.gameObject.SetActive(true));
            anim.AddEvent("Card1", 1, title.GoGame);
            anim.AddEvent("Card2", 1, () => title.LoadScene(1));
            anim.AddEvent("Card3", 1, title.LoadCurrentStage);
            anim.AddEvent("ZoomIn", 1, () => { title.gameObject.SetActive(false); lang.SetActive(true); });
            anim.AddEvent("ZoomOut", 1, () => { lang.SetActive(false); title.gameObject.SetActive(true); });
            anim.AddEvent("GameIn", 1, () => title.LoadScene(8));
            title.Set("mat", mat).Set("anim", anim).Set("lang", lang).Set("anim2", refusal)
                .Set("virtualButton", exLock).Set("cards", cards);

            var splash = Obj("Splash", root, new Vector3(0, 0, -5)).AddComponent<CanvasGroup>();
            splash.alpha = 0;
            splash.gameObject.AddComponent<BoxCollider>().size = new Vector3(20, 12, 0.1f);
            Text("SplashLabel", splash.transform, "Title_Splash");
            Obj("PreTitleSetup", root).AddComponent<PreTitleSetup>()
                .Set("mat", mat).Set("animator", anim).Set("cursor", new Texture2D())
                .Set("dice0", Obj("Dice0", root, false)).Set("dice1", Obj("Dice1", root, false)).Set("dice2", Obj("Dice2", root, false))
                .Set("cards", cards).Set("cGroup", splash).Set("continueStage", continueLabel);
        }
    }
}
