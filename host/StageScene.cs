// The chapter scenes (2-7, 9-14 and 16; StageNum 0-12): the opening, and the main prefab under an
// MInGameRaycastObserver with the game logic, the player and the enemy (hand, field, pocket,
// dice profile), the dice buttons and physical dice, the HUD, the talker and its toasts, the
// option toast (MSubUI), the memo, the map objects and the notebook.
//
// The table is laid out flat in front of the main camera (z = 0); UI sits nearer the camera. The
// animator states that the flow waits on have lengths here, as their clips had: the main
// prefab's "Opening" (then "IdleZoom"), the slots' "CardToBack"/"CardToFront", the set HUD's
// "SpinArrow" (which calls ChangeImage) and the answer states.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class StageScene
    {
        /// <summary>
        /// One Clear sprite, shared by the toasts, the talker, the opening and the ending.
        /// </summary>
        static readonly Sprite clear = new Sprite { name = "Clear" };

        /// <summary>The staff items each EX opponent holds, which its reasoning notebook asks for.</summary>
        static readonly Dictionary<int, EStaff[]> staffs = new Dictionary<int, EStaff[]>
        {
            [6] = new[] { EStaff.Glass }, [7] = new[] { EStaff.Compass }, [8] = new[] { EStaff.Poster },
            [9] = new[] { EStaff.Clock }, [10] = new[] { EStaff.Glass, EStaff.Poster }, [11] = new[] { EStaff.Compass, EStaff.Clock },
        };

        /// <summary>A part-1 chapter (StageNum 0-5), an EX chapter (6-11) against MCommonEnemy, or the
        /// finale (12), which starts at its end.</summary>
        public static void Build(int stageNum)
        {
            // Stages 6 to 12 count as EX. So the finale also gets MCommonEnemy, the reasoning
            // notebook, the staff wiring and the opening's new system.
            bool ex = stageNum >= 6;
            var root = Obj("StageScene").transform;
            var camera = Camera("Main Camera", root, new Vector3(0, 0, -10));
            camera.gameObject.tag = "MainCamera";
            Obj("IngameCoroutine", root).AddComponent<MIngameCoroutineManager>();

            var main = Obj("Main", root);
            var observer = main.AddComponent<MInGameRaycastObserver>();
            var publisher = main.AddComponent<MPublisher>();
            var ui = main.transform;
            var game = Obj("Game", ui).AddComponent<MMainGameLogic>();
            game.Set("publisher", publisher);
            var gameAnim = game.gameObject.AddComponent<Animator>();
            // "Opening" runs two seconds, then goes on to "IdleZoom".
            gameAnim.SetLength("Opening", 2);
            gameAnim.SetNext("Opening", "IdleZoom");
            var cameraAnim = game.gameObject.AddComponent<MCameraAnimation>().Set("animator", gameAnim);
            // The sync is given no child cameras.
            game.gameObject.AddComponent<MCameraSync>().Set("parent", camera).Set("child", new Camera[0]);

            var talker = Obj("Talker", ui).AddComponent<MTalker>();
            var player = Obj("Player", ui).AddComponent<MPlayer>();
            var enemyObject = Obj("Enemy", ui);
            // The ternary's type is MEnemy, so enemy is typed MEnemy either way. The is-test
            // further down picks out the EX kind.
            var enemy = ex ? enemyObject.AddComponent<MCommonEnemy>() : enemyObject.AddComponent<MEnemy>();
            enemy.StageNum = stageNum;
            game.modeC2 = ex;
            // Only the finale starts at its end.
            game.isToEnd = stageNum == 12;
            var subUI = Obj("SubUI", ui).AddComponent<MSubUI>();

            // The player's side; its field is rectUI, whose buttons are on during card select.
            var rectUI = Side(player, game, talker, true);
            Side(enemy, game, talker, false);

            // Map objects: their memos and touches.
            var sculpture0 = MapButton("Sculpture0", ui, new Vector3(-7, 3, 0), "MapPlayerSculpture", subUI, () => talker.Interaction(300));
            var sculpture1 = MapButton("Sculpture1", ui, new Vector3(7, 3, 0), "MapEnemySculpture", subUI, () => talker.Interaction(300));
            var frame0 = MapButton("Frame0", ui, new Vector3(-7, 1, 0), "MapFrame", subUI, () => talker.Interaction(400));
            var frame1 = MapButton("Frame1", ui, new Vector3(7, 1, 0), "MapFrame", subUI, () => talker.Interaction(400));
            var mask = Button<MVirtualButton>("Mask", ui, new Vector3(0, 4.5f, 0), new Vector3(1, 0.6f, 0.1f));
            On(mask, "_clickEvent", () => talker.Interaction(100));
            var body = Button<MVirtualButton>("EnemyBody", ui, new Vector3(0, 3.5f, 0), new Vector3(2, 1, 0.1f));
            On(body, "_clickEvent", () => talker.Interaction(200));

            // Dice: the buttons to pick from, their labels, and the two thrown dice.
            var selection = Obj("DiceSelection", ui, new Vector3(0, 1.5f, -2)).transform;
            var hidden = Obj("DiceHidden", ui, new Vector3(0, -7, -2)).transform;
            var diceButtons = new MDiceButtonAddOn[12];
            for (int i = 0; i < diceButtons.Length; i++)
                diceButtons[i] = DiceButton($"DiceButton{i}", hidden, game);
            var diceCanvas = Obj("DiceCanvas", ui, new Vector3(0, 0, -2)).AddComponent<RectTransform>();
            // At a scale of 0.01, 100 canvas units make one world unit.
            diceCanvas.localScale = Vector3.one * 0.01f;
            var diceLabels = new List<object>();
            // Every dice type but Null gets a label hidden at alpha 0, filed in a new
            // DiceDictionary entry. The entries reach the game's list only at SetList further
            // down.
            foreach (MDice.EDiceType type in Enum.GetValues(typeof(MDice.EDiceType)))
            {
                if (type == MDice.EDiceType.Null)
                    continue;
                var label = Obj($"{type}Label", diceCanvas).AddComponent<CanvasGroup>();
                label.alpha = 0;
                Text($"{type}Text", label.transform, "Dice_" + type);
                diceLabels.Add(NewEntry(game, "DiceDictionary", ("key", type), ("Value", label)));
            }
            var physMine = PhysDice("PhysDiceMine", ui, new Vector3(-1, 0, -1));
            var physEnemy = PhysDice("PhysDiceEnemy", ui, new Vector3(1, 0, -1));
            player.Set("phyDice", physMine);
            enemy.Set("phyDice", physEnemy);

            // HUD banners and the set indicator.
            var hud = Obj("Hud", ui, new Vector3(0, 3.5f, -4)).AddComponent<MHudUI>().Set("fadeSpeed", 2f);
            hud.Set("waveRoot", Banner("Wave", hud.transform, "WaveHudUI"))
                .Set("roundRoot", Banner("Round", hud.transform, "RoundHudUI"))
                .Set("choiceRoot", Banner("Choice", hud.transform, "ChoiceHudUI"))
                .Set("diceRoot", Banner("Dice", hud.transform, "DiceHudUI"));
            var setHud = Obj("SetHud", ui, new Vector3(6, 4, -4)).AddComponent<MSetHudUI>().Set("fadeSpeed", 2f);
            // HudSetUI is a non-public nested type, so it is found by name. If it is renamed,
            // GetNestedType returns null and NewHud's CreateInstance throws.
            var setRoot = NewHud(typeof(MSetHudUI).GetNestedType("HudSetUI", System.Reflection.BindingFlags.NonPublic), "SetRoot", setHud.transform);
            // Twelve set sprites, Set1 to Set12.
            setRoot.Set("sprites", Sprites("Set", 12)).Set("setImage", Obj("SetImage", setHud.transform).AddComponent<Image>());
            setHud.Set("hudSetRoot", setRoot);
            var setAnim = setHud.gameObject.AddComponent<Animator>();
            // Half a second into "SpinArrow", the set HUD swaps its image.
            setAnim.AddEvent("SpinArrow", 0.5f, setHud.ChangeImage);

            // Buttons and panels of the table.
            var bell = Button<MVirtualButton>("Bell", ui, new Vector3(0, -1.2f, -1), new Vector3(1, 0.6f, 0.1f), "Button", false);
            Text("BellLabel", bell.transform, "Stage_Bell");
            On(bell, "_clickEvent", game.BellNext);
            var options = Obj("OptionAndFastUI", ui, new Vector3(8, 4.5f, -1), false);
            var option = Button<MVirtualButton>("Option", options.transform, Vector3.zero, new Vector3(1, 0.6f, 0.1f));
            On(option, "_clickEvent", option.gameObject.AddComponent<MOptionButton>().Click);
            var fast = Obj("FastMode", options.transform).AddComponent<CanvasGroup>();
            var thinking = Obj("Thinking", ui, new Vector3(0, 2.5f, -3), false);
            thinking.AddComponent<CanvasGroup>().alpha = 0;
            thinking.AddComponent<Image>();
            thinking.AddComponent<Animator>();
            Text("ThinkingText", thinking.transform, "Stage_Thinking");
            var tutorial2 = Tutorial("Tutorial2", ui, "Stage_Tutorial2");
            var answer = Obj("Answer", ui).AddComponent<AnswerAnimatorUI>();
            answer.gameObject.AddComponent<AudioSource>();
            var answerAnim = answer.gameObject.AddComponent<Animator>();
            // Each state's clip plays its sound as it starts: the right answer, the wrong one, and the hit.
            foreach (var (state, sound) in new[] { ("Answer_SuccessStart", 0), ("Answer_FailedStart", 1), ("Answer1", 2), ("Answer2", 2) })
            {
                // Each answer state lasts 1.5 seconds. The sound index points into the clip array
                // set below: 0 right, 1 wrong, 2 hit.
                answerAnim.SetLength(state, 1.5f);
                answerAnim.AddEvent(state, 0, () => answer.OneShot(sound));
            }
            // The clip order must stay in step with the indices above.
            answer.Set("animator", answerAnim).Set("audioSource", new[] { "AnswerRight", "AnswerWrong", "AnswerHit" }.Select(n => new AudioClip { name = n }).ToArray());
            var table = Obj("Table", ui, new Vector3(0, 0, 1)).AddComponent<MeshRenderer>();

            // The mana eye.
            var eye = Button<MVirtualButton>("Eye", ui, new Vector3(-8, 4.5f, -1), new Vector3(1, 0.6f, 0.1f));
            eye.gameObject.AddComponent<Image>();
            var manaSign = eye.gameObject.AddComponent<MManaSign>();
            On(eye, "_clickEvent", manaSign.OnManaEffect);
            var manaSight = Obj("ManaSight", ui).AddComponent<CanvasGroup>();
            manaSight.alpha = 0;
            // Once clicked, the eye stays open 5 seconds and then cools down for 10.
            manaSign.Set("openSprite", new Sprite { name = "EyeOpen" }).Set("closeSprite", new Sprite { name = "EyeClose" })
                .Set("viewTime", 5f).Set("coolTime", 10f).Set("manaSight", manaSight).Set("mainGameLogic", game)
                .Set("col", eye.GetComponent<Collider>()).Set("eyeImageUppder", Obj("EyeUpper", eye.transform).AddComponent<Image>())
                .Set("key", Obj("EyeKey", eye.transform)).Set("manaCamera", Obj("ManaCamera", ui, false));

            // Dialogue.
            var barrier = Obj("Barrier", ui, new Vector3(0, 0, -5), false);
            barrier.layer = LayerMask.NameToLayer("Button");
            barrier.AddComponent<BoxCollider>().size = new Vector3(30, 20, 0.1f);
            var tutorial1 = Tutorial("Tutorial1", ui, "Stage_Tutorial1");
            var selectionUI = Obj("SelectionUI", ui, new Vector3(0, 0, -6), false);
            // Select1 sits at x = -2 and Select2 at x = 2. choice is copied per pass so each click
            // sends its own number.
            for (int i = 1; i <= 2; i++)
            {
                int choice = i;
                var select = Button<MVirtualButton>($"Select{i}", selectionUI.transform, new Vector3(-2 + 4 * (i - 1), 0, 0), new Vector3(3, 1, 0.1f));
                Text($"Select{i}Label", select.transform, $"Stage_Select{i}");
                On(select, "_clickEvent", () => talker.Select(choice));
            }
            // Each stage reads its own script: stage 3 reads talk3.tsv. Range(6, 7) yields seven
            // staff pages, EnemyStaff6 to EnemyStaff12.
            talker.Set("mainGameLogic", game).Set("enemy", enemy).Set("player", player)
                .Set("textAsset", Data($"talk{stageNum}.tsv"))
                .Set("enemyToastText", Toast<MToastText>("EnemyToast", ui, new Vector3(0, 2, -7)))
                .Set("gameEndToastText", Toast<MToastText>("GameEndToast", ui, new Vector3(0, 0, -7)))
                .Set("spokeToastText", Toast<MToastText>("SpokeToast", ui, new Vector3(0, -2, -7)))
                .Set("narrativeToastText", Toast<MToastText>("NarrativeToast", ui, new Vector3(0, -3, -7)))
                .Set("endingToastText", Toast<MToastOPEND>("EndingToast", ui, new Vector3(0, -3, -7)))
                .Set("endingToastText2", Toast<MToastOPEND>("EndingToast2", ui, new Vector3(0, 0, -7)))
                .Set("freeTalkToastText", Toast<MToastText>("FreeTalkToast", ui, new Vector3(0, 3, -7), false))
                .Set("ruleObj", Obj("Rule", ui).AddComponent<CanvasGroup>())
                .Set("tempUI", Obj("TempUI", ui, false)).Set("ClearSprite", clear).Set("SelectionUI", selectionUI)
                .Set("barrier", barrier).Set("tutorial1cg", tutorial1).Set("tutorialP2", Obj("TutorialP2", ui, false))
                .Set("answer", answer).Set("ending", Ending(root, main, talker, stageNum, player.GetHand().gameObject))
                .Set("enemyStaff", Enumerable.Range(6, 7).Select(i => EnemyStaff($"EnemyStaff{i}", ui)).ToArray());

            // The enemy's figures and mana.
            var spot = Obj("SpotLight", enemy.transform).transform;
            var manaParticle = Obj("ManaParticle", enemy.transform).AddComponent<MManaParticle>();
            manaParticle.Set("particles", new[] { manaParticle.gameObject.AddComponent<ParticleSystem>() });
            var manaTypes = new List<MEnemy.ManaTypeAndValue>();
            // One inactive particle system per mana type, in enum order.
            foreach (MEnemy.EManaType type in Enum.GetValues(typeof(MEnemy.EManaType)))
                manaTypes.Add(new MEnemy.ManaTypeAndValue { type = type, ps = Obj($"Mana{type}", enemy.transform, false).AddComponent<ParticleSystem>() });
            enemy.Set("talker", talker).Set("manaParticle", manaParticle).Set("manaParticleDict", manaTypes)
                .Set("spotLight", spot).Set("player", player)
                .Set("spineAnim", Obj("Spine", enemy.transform).AddComponent<Animator>())
                .Set("spineAnimOther", Obj("SpineOther", enemy.transform).AddComponent<Animator>())
                .Set("ownerSpineAnim", Obj("OwnerSpine", enemy.transform).AddComponent<Animator>())
                .Set("ownerSpineAnimOther", Obj("OwnerSpineOther", enemy.transform).AddComponent<Animator>())
                .Set("sculpture0", sculpture0).Set("sculpture1", sculpture1).Set("frame0", frame0).Set("frame1", frame1);
            enemy.gloveObj = Obj("Glove", enemy.transform, false);
            if (enemy is MCommonEnemy common)
            {
                // Stages without an entry hold no staff; stages 10 and 11 hold two each.
                if (staffs.TryGetValue(stageNum, out var held))
                    common.havedStaff.AddRange(held);
                // The detection object starts inactive and carries three texts.
                common.ganpa = Obj("Detection", ui, false);
                common.ganpa.AddComponent<Animator>();
                for (int i = 0; i < 3; i++)
                    Text($"DetectionText{i}", common.ganpa.transform);
            }
            // The player's enemy is set here, after Side has run. That is why Side's slot options
            // read it through a lambda.
            player.Set("sculpture0", sculpture0).Set("sculpture1", sculpture1).Set("frame0", frame0).Set("frame1", frame1)
                .Set("enemy", enemy);

            // The option toast beside a clicked slot, and the memo.
            var subCanvas = subUI.gameObject.AddComponent<Canvas>();
            subCanvas.worldCamera = camera;
            // Under the 0.01 scale, the option buttons at y = 0, -60 and -120 lie 0.6 world units
            // apart.
            var optionsParent = Obj("OptionsRoot", subUI.transform, new Vector3(0, 0, -3)).AddComponent<RectTransform>();
            optionsParent.localScale = Vector3.one * 0.01f;
            var buttonRoot = Obj("Options", optionsParent, false);
            string[] optionNames = { "FirstOption", "SecondOption", "ThirdOption" };
            var optionButtons = optionNames.Select((n, i) => OptionButton(n, buttonRoot.transform, -60 * i)).ToArray();
            var memo = Button<MMemoButton>("Memo", subUI.transform, new Vector3(0, 0, -3.5f), new Vector3(3, 1.5f, 0.1f), "UI");
            var memoGroup = memo.gameObject.AddComponent<CanvasGroup>();
            memoGroup.alpha = 0;
            memo.Set("player", player).Set("text", Text("MemoText", memo.transform)).Set("canvasGroup", memoGroup)
                .Set("pivotTrs", Obj("MemoPivot", subUI.transform, new Vector3(0, 0, -3.5f)).transform);
            // Either branch sets bookBack, which becomes the observer's "back".
            MVirtualButton bookBack;
            if (ex)
            {
                // The cast holds: ex made enemy an MCommonEnemy.
                var book2 = Book2(ui, subUI, (MCommonEnemy)enemy, out bookBack);
                talker.Set("mbook2", book2);
                subUI.Set("infoUI2", book2);
            }
            else
            {
                var book = Book(ui, subUI, out bookBack);
                talker.Set("mbook", book);
                subUI.Set("infoUI", book);
            }
            subUI.Set("publisher", publisher).Set("buttonRoot", buttonRoot).Set("memoRoot", optionsParent)
                .Set("memoUI", memo).Set("talker", talker)
                .Set("firstButton", optionButtons[0]).Set("secondButton", optionButtons[1]).Set("thirdButton", optionButtons[2]);
            var bookButton = Button<MVirtualButton>("Book", ui, new Vector3(-8, 3.5f, -1), new Vector3(1, 0.6f, 0.1f));
            Text("BookLabel", bookButton.transform, "Stage_Book");
            On(bookButton, "_clickEvent", subUI.OpenInfoUI);

            // The pointer: the virtual cursor of the gamepad, and the huds.
            var cursorCanvas = Obj("CursorCanvas", ui, new Vector3(0, 0, -9)).AddComponent<RectTransform>();
            cursorCanvas.localScale = Vector3.one * 0.01f;
            var cursor = Obj("Cursor", cursorCanvas, false).AddComponent<RectTransform>();
            cursor.gameObject.AddComponent<Image>();
            observer.Set("mouseHud", Obj("MouseHud", ui)).Set("padHud", Obj("PadHud", ui, false))
                .Set("cursor", cursor).Set("cv", cursorCanvas).Set("publisher", publisher)
                .Set("book", bookButton).Set("eye", eye).Set("bell", bell)
                .Set("back", bookBack)
                .Set("firstFocusButton", bell);

            game.Set("bell", bell).Set("talker", talker).Set("cameraAnim", cameraAnim).Set("player", player).Set("enemy", enemy)
                .Set("diceSelectionField", selection).Set("diceHiddenField", hidden)
                .Set("physDiceMine", physMine).Set("physDiceEnemy", physEnemy).Set("diceButton", diceButtons)
                .Set("diceCanvasRectengular", diceCanvas).Set("diceFade", Obj("DiceFade", ui, false))
                .Set("rectUI", rectUI).Set("sethudUI", setHud).Set("OptionAndFastUI", options).Set("thinkingUI", thinking)
                .Set("hudUI", hud).Set("manaSign", manaSign).Set("slowFade", Fade("SlowFade", ui)).Set("fasterModeUI", fast)
                .Set("tableRenderer", table).Set("barrier", Obj("TableBarrier", ui)).Set("tutorial2cg", tutorial2)
                .Set("answerAnim", answer);
            // This appends to the list the game already holds, so a second call would add every
            // entry again.
            SetList(game, "diceContextDict", diceLabels);

            // The staff items of the EX chapters: the staff button, its page, the finale's page, the
            // glove, and the EX tutorial.
            var staffPage = StaffItems("StaffItemPage", ui, player, talker, thinking, false, out var staffClose);
            // The staff button is active only for stages 7 to 12, the EX chapters after the first.
            var staffButton = Button<MVirtualButton>("Staff", ui, new Vector3(-8, 2.5f, -1), new Vector3(1, 0.6f, 0.1f), "Button", ex && stageNum != 6);
            var manaStaff = staffButton.gameObject.AddComponent<MManaStaff>()
                .Set("sprites", Sprites("StaffCool", 4)).Set("image", staffButton.gameObject.AddComponent<Image>()).Set("staffPage", staffPage);
            staffPage.Set("manaStaffButton", manaStaff);
            var useStaff = Obj("UseStaff", ui, false);
            StaffItems("FinalStaffPage", useStaff.transform, player, talker, thinking, true, out _).Set("manaStaffButton", manaStaff);
            var glove = Obj("GloveStaff", ui, false);
            Obj("GloveAnimation", glove.transform).AddComponent<Animator>();
            talker.Set("staffPage", staffPage.gameObject).Set("glove", glove).Set("UseStaff", useStaff)
                .Set("tutorialP2", TutorialP2(ui));
            // Only EX chapters wire the staff into the player, the game and the observer.
            if (ex)
            {
                player.Set("manaStaff", manaStaff);
                game.Set("manaStaffButton", manaStaff);
                observer.Set("staffBack", staffClose);
            }

            // The opening, over the main prefab until it fades.
            var opening = Obj("Opening", root).AddComponent<MOpening>();
            var cover = opening.gameObject.AddComponent<CanvasGroup>();
            // The opening's toasts fade and close with it.
            talker.Set("openingToastText", Toast<MToastOPEND>("OpeningToast", opening.transform, new Vector3(0, -3, -7)))
                .Set("openingToastText2", Toast<MToastOPEND>("OpeningToast2", opening.transform, new Vector3(0, 0, -7)));
            // Skip sits at z = -8, nearer the camera than the opening's toasts at -7.
            var skip = Button<MVirtualButton>("Skip", opening.transform, new Vector3(1.6f, -0.9f, -8), new Vector3(0.6f, 0.25f, 0.1f), "UI");
            Text("SkipLabel", skip.transform, "Stage_Skip");
            var script = Data($"opening{stageNum}.tsv");
            // EX chapters take the script once. Part-1 chapters get five references to the same
            // script, such as opening3.tsv for stage 3.
            opening.Set("mainPrefab", main).Set("canvasGroup", cover).Set("ClearSprite", clear).Set("talker", talker).Set("isNewSystem", ex)
                .Set("preOpening", ex ? new[] { script } : new[] { script, script, script, script, script });
        }

        /// <summary>Hand, pocket, dice profile and field of one side; the player's hand cards and slots
        /// are buttons, and the player's field is the rectUI whose buttons are on during card select.</summary>
        static GameObject Side(MCharacter character, MMainGameLogic game, MTalker talker, bool isPlayer)
        {
            // The enemy's objects get an "Enemy" prefix. Its field sits at y = 1 and the player's
            // at y = -1.
            string prefix = isPlayer ? "" : "Enemy";
            float y = isPlayer ? -1 : 1;
            var side = character.transform;

            // The enemy's hand and its visible and hidden spots all sit at y = 20. The player's
            // hand rests at -3.5, shows at -2.5 and hides at -9.
            var hand = Obj(prefix + "Hand", side, new Vector3(0, isPlayer ? -3.5f : 20, 0)).AddComponent<MHand>();
            hand.Set("visibleTrs", Obj(prefix + "HandVisible", side, new Vector3(0, isPlayer ? -2.5f : 20, 0)).transform)
                .Set("hiddenTrs", Obj(prefix + "HandHidden", side, new Vector3(0, isPlayer ? -9 : 20, 0)).transform)
                .Set("intervalAngle", 10f).Set("cardStaticPos_Y", -5.4f).Set("cardStaticPos_Z", 1.1f).Set("cardLayerInterval", 0.01f);
            // Six cards, two each of plant, herbivore and carnivore. Slot, card, label and hover
            // index i all follow position i here.
            ECardType[] types = { ECardType.Plant, ECardType.Plant, ECardType.Herbivore, ECardType.Herbivore, ECardType.Carnivore, ECardType.Carnivore };
            for (int i = 0; i < types.Length; i++)
            {
                var slot = Obj($"{prefix}HandSlot{i}", hand.transform).AddComponent<MHandSlot>();
                // Each card hangs 5.4 units above its slot, the same size as the hand's
                // cardStaticPos_Y of -5.4.
                var protect = Obj("CardProtect", slot.transform, new Vector3(0, 5.4f, 0)).transform;
                slot.Set("cardProtect", protect);
                // Only the player's cards go on the "Button" layer; the enemy's stay on "Default".
                var card = Card<MHandCard>($"{prefix}Card{i}", protect, isPlayer ? "Button" : "Default");
                card.Set("type", types[i]).Set("backMats", new[] { new Material(), new Material(), new Material() });
                if (isPlayer)
                {
                    // Copied per pass for the closures.
                    int index = i;
                    var button = slot.gameObject.AddComponent<MVirtualButton>();
                    On(button, "_hoverEvent", () => hand.SetHoverCard(index));
                    On(button, "_unHoverEvent", hand.UnHoverCard);
                    On(button, "_clickEvent", () => hand.SetPressCard(index));
                    Text($"Card{i}Label", card.transform, types[i].ToString());
                }
            }

            var pocket = Obj(prefix + "Pocket", side).AddComponent<MPocket>();
            var dices = new List<MDice>();
            for (int i = 0; i < 6; i++)
                dices.Add(Obj($"{prefix}Dice{i}", pocket.transform).AddComponent<MDice>());
            pocket.Set("_basicDices", dices);

            var field = Obj(prefix + "Field", side, new Vector3(0, y, 0));
            var fieldComp = field.AddComponent<MField>();
            field.AddComponent<CanvasGroup>();
            var left = FieldSlot(prefix + "LeftSlot", field.transform, new Vector3(-1.5f, 0, 0), talker, hand, isPlayer);
            var right = FieldSlot(prefix + "RightSlot", field.transform, new Vector3(1.5f, 0, 0), talker, hand, isPlayer);
            fieldComp.Set("leftSlot", left).Set("rightSlot", right).Set("hand", hand).Set("talker", talker);
            if (isPlayer)
            {
                var player = (MPlayer)character;
                // Read through a lambda because the player's "enemy" is set only after Side
                // returns. Reading it now would get the field before it is set.
                var enemy = () => (MEnemy)Get(player, "enemy");
                foreach (var (slot, isLeft) in new[] { (left, true), (right, false) })
                {
                    var button = slot.GetComponent<MVirtualButton>();
                    // Left is slot 0 and right is slot 1 for the game's hover.
                    int index = isLeft ? 0 : 1;
                    On(button, "_clickEvent", () => fieldComp.Clicked(button));
                    On(button, "_hoverEvent", () => game.SlotHovered(index));
                    On(button, "_unHoverEvent", game.SlotUnHovered);
                    // The keys are those the slot sets for MSubUI. "Empty" carries no options.
                    Options(button,
                        ("CardSelect", new (string, UnityAction)[] { ("Option_Flip", () => fieldComp.Reverse(slot)), ("Option_Back", () => player.BackToHand(isLeft)) }),
                        ("CardChange", new (string, UnityAction)[] { ("Option_Flip", () => { fieldComp.Reverse(slot); enemy().CatchPlayerCardReverse(); }), ("Option_Swap", () => { player.ChangeSlot(); enemy().CatchPlayerCardExchange(); }) }),
                        ("Empty", new (string, UnityAction)[0]));
                }
            }

            character.Set("_hand", hand).Set("_pocket", pocket).Set("_diceProfle", DiceProfile(prefix + "DiceProfile", side, isPlayer))
                .Set("_field", fieldComp).Set("_fieldAnim", field.AddComponent<Animator>());
            return field;
        }

        /// <summary>A card with a front and a back renderer and a collider.</summary>
        static T Card<T>(string name, Transform parent, string layer) where T : MCard
        {
            var go = Obj(name, parent);
            go.layer = LayerMask.NameToLayer(layer);
            // A card's collider is 0.8 by 1.2 units.
            go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.2f, 0.05f);
            var front = Obj("Front", go.transform).AddComponent<MeshRenderer>();
            var back = Obj("Back", go.transform).AddComponent<MeshRenderer>();
            return go.AddComponent<T>().Set("frontRenderer", front).Set("backRenderer", back).Set("cardSpeed", 2f).Set("materialSpeed", 2f)
                .Set("carnivoreMaterial", new Material { name = "Carnivore" }).Set("herbivorouMaterial", new Material { name = "Herbivore" })
                .Set("plantMaterial", new Material { name = "Plant" });
        }

        static MFieldSlot FieldSlot(string name, Transform field, Vector3 position, MTalker talker, MHand hand, bool isPlayer)
        {
            var go = Obj(name, field, position);
            // Only player slots get the "Button" layer and an MVirtualButton. Side's
            // GetComponent<MVirtualButton> depends on this, which is why it runs only for the
            // player.
            go.layer = LayerMask.NameToLayer(isPlayer ? "Button" : "Default");
            go.AddComponent<BoxCollider>().size = new Vector3(1, 1.4f, 0.1f);
            if (isPlayer)
                go.AddComponent<MVirtualButton>();
            var anim = go.AddComponent<Animator>();
            // Each card flip lasts half a second.
            anim.SetLength("CardToBack", 0.5f);
            anim.SetLength("CardToFront", 0.5f);
            return go.AddComponent<MFieldSlot>().Set("hand", hand).Set("talker", talker)
                .Set("fieldCard", Card<MFieldCard>(name + "Card", go.transform, "Default"))
                .Set("cardParents", Obj(name + "Place", go.transform))
                .Set("settingIconObj", Obj(name + "SettingIcon", go.transform, false))
                .Set("changeIconObj", Obj(name + "ChangeIcon", go.transform, false));
        }

        /// <summary>The option lists that MSubUI shows for a slot, by the key the slot sets.</summary>
        static void Options(MVirtualButton button, params (string key, (string option, UnityAction action)[] items)[] lists)
        {
            // This appends to the button's existing list. Each option's action becomes a
            // persistent listener of its own UnityEvent.
            var dictionary = (IList<MVirtualButton.OptionDataDictionary>)Get(button, "optionDictionary");
            foreach (var (key, items) in lists)
            {
                var value = new List<MVirtualButton.OptionData>();
                foreach (var (name, action) in items)
                {
                    var e = new UnityEvent();
                    e.AddPersistentListener(action);
                    value.Add(new MVirtualButton.OptionData { option = name, action = e });
                }
                dictionary.Add(new MVirtualButton.OptionDataDictionary { key = key, value = value });
            }
            button.Set("optionPivot", 60f);
        }

        static MDiceProfle DiceProfile(string name, Transform side, bool isPlayer)
        {
            // The player's profile sits at (-6, -4) and the enemy's at (5, 4), both at z = -1.
            var profile = Obj(name, side, new Vector3(isPlayer ? -6 : 5, isPlayer ? -4 : 4, -1)).AddComponent<MDiceProfle>();
            var info = Obj(name + "Info", profile.transform, false);
            // Given no name, NewHud makes no root or group, so "group" is set here by hand.
            var upper = NewHud(typeof(MDiceProfle).GetNestedType("DiceUpperInfo", System.Reflection.BindingFlags.NonPublic), null, null);
            upper.Set("group", info).Set("diceType", Text(name + "DiceType", info.transform))
                .Set("diceCountImage", Enumerable.Range(0, 6).Select(i => Obj($"CountImage{i}", info.transform).AddComponent<Image>()).ToArray())
                .Set("diceCountString", Enumerable.Range(0, 6).Select(i => Text($"{name}Count{i}", info.transform)).ToArray());
            var under = NewHud(typeof(MDiceProfle).GetNestedType("DiceUnderInfo", System.Reflection.BindingFlags.NonPublic), null, null);
            var buttons = new MVirtualButton[6];
            var hovers = new GameObject[6];
            for (int i = 0; i < buttons.Length; i++)
            {
                int index = i;
                // Six dice buttons 0.7 apart, from x = 0 to 3.5. index is copied per pass for the
                // hovers.
                buttons[i] = Button<MVirtualButton>($"{name}Dice{i}", profile.transform, new Vector3(0.7f * i, 0.8f, 0), new Vector3(0.6f, 0.6f, 0.1f));
                buttons[i].gameObject.AddComponent<Image>();
                hovers[i] = Obj("Hover", buttons[i].transform, false);
                On(buttons[i], "_hoverEvent", () => profile.ShowDiceInfo(index));
                On(buttons[i], "_unHoverEvent", profile.HideDiceInfo);
            }
            under.Set("normalDiceCount", Text(name + "NormalCount", profile.transform)).Set("diceButtons", buttons)
                .Set("diceButtonsImage", buttons.Select(b => b.GetComponent<Image>()).ToArray())
                .Set("normalDiceImage", Obj(name + "NormalImage", profile.transform).AddComponent<Image>())
                .Set("diceHoverObject", hovers).Set("dicesprites", Sprites("DiceIcon", 12).ToList());
            // Basic and Null get no entry, since DiceInfo has faces only for the special types.
            var infos = new List<MDiceProfle.DiceInfoData>();
            foreach (MDice.EDiceType type in Enum.GetValues(typeof(MDice.EDiceType)))
                if (type != MDice.EDiceType.Basic && type != MDice.EDiceType.Null)
                    infos.Add(DiceInfo(type));
            return profile.Set("parentCanvasGroup", profile.gameObject.AddComponent<CanvasGroup>())
                .Set("imageDiceNumber", Obj(name + "Number", profile.transform).AddComponent<Image>())
                .Set("spriteDiceNumbers", Sprites("DiceNumber", 10)).Set("diceInfos", upper).Set("underdiceInfos", under)
                .Set("diceInfoDatas", infos);
        }

        /// <summary>The faces of a special die and how many of each, as MDice.Roll gives them.</summary>
        static MDiceProfle.DiceInfoData DiceInfo(MDice.EDiceType type)
        {
            // A type missing from this table throws KeyNotFoundException. Every list holds six
            // faces in ascending order.
            var faces = new Dictionary<MDice.EDiceType, int[]>
            {
                [MDice.EDiceType.SpecialCrow] = new[] { 1, 1, 1, 1, 1, 1 },
                [MDice.EDiceType.SpecialSwallow] = new[] { 3, 3, 3, 3, 6, 6 },
                [MDice.EDiceType.SpecialMonkey] = new[] { 1, 1, 3, 3, 5, 5 },
                [MDice.EDiceType.SpecialGorilla] = new[] { 2, 2, 4, 4, 6, 6 },
                [MDice.EDiceType.SpecialFox] = new[] { 1, 1, 4, 4, 5, 5 },
                [MDice.EDiceType.SpecialCat] = new[] { 3, 3, 4, 5, 6, 6 },
                [MDice.EDiceType.SpecialEagle] = new[] { 1, 2, 2, 6, 6, 6 },
                [MDice.EDiceType.SpecialPelican] = new[] { 2, 2, 2, 6, 6, 6 },
                [MDice.EDiceType.SpecialWolf] = new[] { 1, 2, 3, 5, 5, 5 },
                [MDice.EDiceType.SpecialDog] = new[] { 3, 3, 4, 4, 5, 5 },
                [MDice.EDiceType.SpecialSnake] = new[] { 1, 1, 5, 5, 6, 6 },
                [MDice.EDiceType.SpecialLizard] = new[] { 3, 3, 3, 6, 6, 6 },
            }[type];
            // GroupBy keeps the order of first appearance, so the groups come out ascending.
            // SpecialCat {3, 3, 4, 5, 6, 6} gives sprites Face3, Face4, Face5 and Face6 with
            // counts 2, 1, 1, 2. Every die's counts add up to six.
            var counts = faces.GroupBy(f => f).ToList();
            return new MDiceProfle.DiceInfoData
            {
                diceType = type,
                key = "Dice_" + type,
                countSprite = counts.Select(g => new Sprite { name = $"Face{g.Key}" }).ToArray(),
                countInt = counts.Select(g => g.Count()).ToArray(),
            };
        }

        static MDiceButtonAddOn DiceButton(string name, Transform parent, MMainGameLogic game)
        {
            var button = Button<MVirtualButton>(name, parent, Vector3.zero, new Vector3(0.8f, 0.8f, 0.1f));
            // The button component starts disabled, and the button is shrunk to 0.05 of its size.
            button.enabled = false;
            button.transform.localScale = Vector3.one * 0.05f;
            var renderer = Obj("Mesh", button.transform).AddComponent<MeshRenderer>();
            var addOn = button.gameObject.AddComponent<MDiceButtonAddOn>().Set("meshRenderers", new[] { renderer });
            // One material list per type: basic, then the twelve specials.
            foreach (var list in new[] { "basicMat", "crowMat", "swallowMat", "monkeyMat", "gorillaMat", "foxMat", "catMat", "eagleMat", "pelicanMat", "wolfMat", "dogMat", "snakeMat", "lizardMat" })
                addOn.Set(list, new List<Material> { new Material { name = list } });
            On(button, "_clickEvent", () => game.ClickOneDice(addOn));
            // In EPhase.RoundStanby, this extra phase entry sends a click to SelectSpecialDice
            // instead. Its other events are empty UnityEvents, not null.
            var special = new UnityEvent();
            special.AddPersistentListener(() => game.SelectSpecialDice(addOn));
            ((List<MVirtualButton.EPhaseData>)Get(button, "enablePhases")).Add(new MVirtualButton.EPhaseData
            {
                currentPhase = EPhase.RoundStanby,
                _clickEvent = special,
                _hoverEvent = new UnityEvent(),
                _unHoverEvent = new UnityEvent(),
                _pushEvent = new UnityEvent(),
                _unPushEvent = new UnityEvent(),
            });
            return addOn;
        }

        static MPhysDice PhysDice(string name, Transform parent, Vector3 position)
        {
            // The origin is a sibling, not a child, so it stays put when the rigidbody moves the
            // die.
            var origin = Obj(name + "Origin", parent, position).transform;
            var go = Obj(name, parent, position);
            go.AddComponent<Rigidbody>();
            var roll = Obj("Roll", go.transform);
            var renderers = Enumerable.Range(1, 6).Select(i => Obj($"Face{i}", roll.transform).AddComponent<MeshRenderer>()).ToArray();
            var materials = new List<MPhysDice.PhyDiceMaterials>();
            // Every type, Null included, gets six materials named after type and face, such as
            // "BasicFace1".
            foreach (MDice.EDiceType type in Enum.GetValues(typeof(MDice.EDiceType)))
                materials.Add(new MPhysDice.PhyDiceMaterials { diceType = type, materials = renderers.Select(r => new Material { name = $"{type}{r.name}" }).ToArray() });
            return go.AddComponent<MPhysDice>().Set("diceOriginTransform", origin).Set("phyDiceDictionary", materials)
                .Set("normalMaterials", renderers.Select(r => new Material { name = "Normal" + r.name }).ToArray()).Set("renderers", renderers);
        }

        /// <summary>One HUD banner: its root, its fading group and its texts, as the HudUI class of that name holds them.</summary>
        static object Banner(string name, Transform parent, string hudClass)
        {
            // For an unknown class name, GetType returns null and NewHud throws.
            var type = typeof(MHudUI).Assembly.GetType(hudClass);
            var banner = NewHud(type, name, parent);
            var root = (GameObject)Get(banner, "root");
            // Only fields the HUD type declares publicly get a text. The text names end in Main or
            // Sub, such as WaveMain.
            foreach (var field in new[] { "mainText", "subText" })
                if (type.GetField(field) != null)
                    banner.Set(field, Text(name + (field == "mainText" ? "Main" : "Sub"), root.transform));
            if (hudClass == "RoundHudUI")
                banner.Set("sprites", Sprites("Round", 3)).Set("roundImage", Obj("RoundImage", root.transform).AddComponent<Image>());
            if (hudClass == "DiceHudUI")
                banner.Set("playerGroup", Obj("DicePlayer", root.transform).AddComponent<CanvasGroup>())
                    .Set("enemyGroup", Obj("DiceEnemy", root.transform).AddComponent<CanvasGroup>())
                    .Set("enemyImage", Obj("DiceEnemyImage", root.transform).AddComponent<Image>())
                    .Set("enemySprites", Sprites("Enemy", 13));
            return banner;
        }

        /// <summary>A serializable HUD record; with a name it gets a hidden root and a group at alpha 0.</summary>
        static object NewHud(Type type, string name, Transform parent)
        {
            // The true flag lets CreateInstance use a non-public constructor.
            var hud = Activator.CreateInstance(type, true);
            if (name != null)
            {
                var root = Obj(name, parent, false);
                var group = root.AddComponent<CanvasGroup>();
                group.alpha = 0;
                hud.Set("root", root).Set("group", group);
            }
            return hud;
        }

        static object NewEntry(object owner, string structName, params (string field, object value)[] fields)
        {
            // Kept as object because the nested type may be a struct. Fields set on the boxed
            // value stay in the value returned, whereas an unboxed copy would lose them.
            object entry = Activator.CreateInstance(owner.GetType().GetNestedType(structName, System.Reflection.BindingFlags.NonPublic));
            foreach (var (field, value) in fields)
                entry.Set(field, value);
            return entry;
        }

        static void SetList(object owner, string field, List<object> items)
        {
            var list = (System.Collections.IList)Get(owner, field);
            foreach (var item in items)
                list.Add(item);
        }

        /// <summary>
        /// Names count from 1: Sprites("Round", 3) gives Round1, Round2 and Round3.
        /// </summary>
        static Sprite[] Sprites(string name, int count) =>
            Enumerable.Range(0, count).Select(i => new Sprite { name = $"{name}{i + 1}" }).ToArray();

        static CanvasGroup Fade(string name, Transform parent)
        {
            var fade = Obj(name, parent).AddComponent<CanvasGroup>();
            fade.alpha = 0;
            return fade;
        }

        /// <summary>A tutorial page that a click closes.</summary>
        static CanvasGroup Tutorial(string name, Transform parent, string key)
        {
            // The page starts inactive, and a click hides it again.
            var button = Button<MVirtualButton>(name, parent, new Vector3(0, 0, -6.5f), new Vector3(12, 7, 0.1f), "UI", false);
            Text(name + "Text", button.transform, key);
            On(button, "_clickEvent", () => button.gameObject.SetActive(false));
            return button.gameObject.AddComponent<CanvasGroup>();
        }

        static T Toast<T>(string name, Transform parent, Vector3 position, bool clickable = true) where T : MToastText
        {
            var go = Obj(name, parent, position);
            go.AddComponent<CanvasGroup>();
            // The text's name swaps "Toast" for "Text": "EnemyToast" gives "EnemyText", and
            // "OpeningToast2" gives "OpeningText2".
            Text(name.Replace("Toast", "Text"), go.transform).gameObject.AddComponent<Febucci.UI.TextAnimator_TMP>();
            var spriteGroup = Obj(name + "Image", go.transform).AddComponent<CanvasGroup>();
            // The sprite layer starts hidden, on the clear sprite.
            spriteGroup.alpha = 0;
            var image = spriteGroup.gameObject.AddComponent<Image>();
            image.sprite = clear;
            var toast = go.AddComponent<T>().Set("SpriteCV", spriteGroup).Set("SpriteImage", image).Set("isClickAble", clickable);
            // Only opening and ending toasts get the upper and lower bars.
            if (toast is MToastOPEND opend)
            {
                opend.Upper = Obj(name + "Upper", go.transform).AddComponent<RectTransform>();
                opend.Upper.gameObject.AddComponent<Image>();
                opend.Downer = Obj(name + "Downer", go.transform).AddComponent<RectTransform>();
                opend.Downer.gameObject.AddComponent<Image>();
            }
            return toast;
        }

        static MSubUIToastButton OptionButton(string name, Transform parent, float y)
        {
            // Sized in canvas units: under the 0.01 scale, 100 by 40 is 1 by 0.4 in the world.
            var button = Button<MSubUIToastButton>(name, parent, new Vector3(0, y, 0), new Vector3(100, 40, 1), "UI");
            button.gameObject.AddComponent<RectTransform>();
            var text = Text(name + "Text", button.transform);
            text.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 40);
            return button.Set("text", text).Set("box", button.GetComponent<BoxCollider>());
        }

        static MMapButton MapButton(string name, Transform parent, Vector3 position, string memo, MSubUI subUI, UnityAction touch)
        {
            var button = Button<MMapButton>(name, parent, position, new Vector3(1.5f, 1.5f, 0.1f));
            // The key and the memo entry both use the button's name.
            button.Set("key", name);
            ((List<MemoData>)Get(button, "memoDictionary")).Add(new MemoData { key = name, write = memo });
            On(button, "_hoverEvent", () => subUI.OpenMemo(button));
            On(button, "_unHoverEvent", subUI.CloseMemo);
            On(button, "_clickEvent", touch);
            return button;
        }

        /// <summary>The notebook: the table page and the enemy page, the page buttons and the back button.</summary>
        static MBook Book(Transform parent, MSubUI subUI, out MVirtualButton back)
        {
            var book = Obj("BookUI", parent, new Vector3(0, 0, -4), false).AddComponent<MBook>();
            var bt = book.transform;
            // Page indices are enemy 0, table 1 and staff 2. The book's page list holds only table
            // and staff; the enemy page is set apart.
            var tablePage = Obj("TablePage", bt).AddComponent<TablePage>().Set("pageIdx", 1).Set("hoverObj", Obj("TableMark", bt));
            Text("TablePageText", tablePage.transform, "Book_Table");
            var enemyPage = Obj("EnemyPage", bt, false).AddComponent<EnemyPage>();
            var slider = Slider("EnemySlider", enemyPage.transform);
            var infoBox = Obj("InfoBox", enemyPage.transform).AddComponent<RectTransform>();
            var infoTexts = Enumerable.Range(0, 8).Select(i =>
            {
                // Eight info rows 0.5 apart, from y = 2 down to -1.5. Each starts disabled.
                var detail = Button<MDetailButton>($"Info{i}", infoBox, new Vector3(-1, 2 - 0.5f * i, 0), Vector3.one, "UI");
                detail.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(4, 0.4f);
                detail.enabled = false;
                On(detail, "_hoverEvent", () => subUI.OpenMemo(detail));
                On(detail, "_unHoverEvent", subUI.CloseMemo);
                return detail.gameObject.AddComponent<MLocalText>();
            }).ToArray();
            enemyPage.Set("pageIdx", 0).Set("hoverObj", Obj("EnemyMark", bt, false)).Set("infoTexts", infoTexts)
                .Set("manaText", Text("ManaText", enemyPage.transform)).Set("slider", slider)
                .Set("contect", infoBox).Set("infoBox", infoBox);
            var staffPage = Obj("StaffPage", bt, false).AddComponent<StaffPage>();
            var staffBox = Obj("StaffBox", staffPage.transform).AddComponent<RectTransform>();
            Text("StaffText", staffBox, "Book_Staff");
            staffPage.Set("pageIdx", 2).Set("hoverObj", Obj("StaffMark", bt, false))
                .Set("slider", Slider("StaffSlider", staffPage.transform)).Set("rectMaskBox", Obj("StaffMask", staffPage.transform).AddComponent<RectTransform>())
                .Set("infoBox", staffBox).Set("content", staffBox);
            var previous = Button<MVirtualButton>("PreviousPage", bt, new Vector3(-5, -3, 0), new Vector3(1, 0.6f, 0.1f), "UI");
            var next = Button<MVirtualButton>("NextPage", bt, new Vector3(5, -3, 0), new Vector3(1, 0.6f, 0.1f), "UI");
            On(previous, "_clickEvent", book.PreviousPage);
            On(next, "_clickEvent", book.NextPage);
            // The marks sit at y = 3, 2 and 1 by index, and the enemy mark starts inactive.
            var marks = new[] { ("EnemyPageMark", 0, false), ("TablePageMark", 1, true), ("StaffPageMark", 2, true) }.Select(m =>
            {
                var (name, index, active) = m;
                var mark = Button<MVirtualButton>(name, bt, new Vector3(5.5f, 3 - index, 0), new Vector3(1, 0.6f, 0.1f), "UI", active);
                Text(name + "Label", mark.transform, $"Book_Mark{index}");
                On(mark, "_clickEvent", () => book.SetPage(index));
                return mark;
            }).ToArray();
            var enemyMark = marks[0];
            tablePage.Set("enemyPageButton", enemyMark);
            back = Button<MVirtualButton>("BookBack", bt, new Vector3(-5, 3, 0), new Vector3(1, 0.6f, 0.1f), "UI");
            Text("BookBackLabel", back.transform, "Stage_Back");
            On(back, "_clickEvent", subUI.CloseUI);
            var refresh = Obj("Refresh", bt);
            // The eight enemy info keys line up with the eight info rows.
            return book.Set("page", new List<Page> { tablePage, staffPage }).Set("enemyInfoKeys", EnemyInfos()).Set("enemyPage", enemyPage)
                .Set("previousPageButton", previous.gameObject).Set("nextPageButton", next.gameObject)
                .Set("enemyPageButton", enemyMark.gameObject)
                .Set("snakeProfilObj", Obj("SnakeProfile", bt, false)).Set("monkeyProfilObj", Obj("MonkeyProfile", bt, false))
                .Set("foxProfilObj", Obj("FoxProfile", bt, false)).Set("eagleProfilObj", Obj("EagleProfile", bt, false))
                .Set("wolfProfilObj", Obj("WolfProfile", bt, false)).Set("refreshObj", refresh).Set("refreshObj2", Obj("Refresh2", bt))
                .Set("dataUpdateAnim", refresh.AddComponent<Animator>()).Set("tutorialArrow", Obj("TutorialArrow", bt).transform);
        }

        /// <summary>A scroll bar with up and down arrows beside a page.</summary>
        static MEnemyPageSliderButton Slider(string name, Transform page)
        {
            var slider = Button<MEnemyPageSliderButton>(name, page, new Vector3(4, 0, 0), new Vector3(0.3f, 3, 0.1f), "UI");
            slider.gameObject.AddComponent<RectTransform>();
            return slider.Set("handle", Obj(name + "Handle", slider.transform).AddComponent<RectTransform>())
                .Set("upButton", Button<MVirtualButton>(name + "Up", page, new Vector3(4, 2, 0), new Vector3(0.3f, 0.3f, 0.1f), "UI"))
                .Set("downButton", Button<MVirtualButton>(name + "Down", page, new Vector3(4, -2, 0), new Vector3(0.3f, 0.3f, 0.1f), "UI"))
                .Set("maxValue", 1f).Set("clickValue", 0.1f).Set("minPosition", -100f).Set("maxPosition", 100f);
        }

        /// <summary>The reasoning notebook of the EX chapters: one page marks the items the opponent may
        /// hold (empty, O, X) and sends the guess, the other is the table.</summary>
        static MBook2 Book2(Transform parent, MSubUI subUI, MCommonEnemy enemy, out MVirtualButton back)
        {
            var book = Obj("BookUI", parent, new Vector3(0, 0, -4), false).AddComponent<MBook2>();
            var bt = book.transform;
            // The reason page (0) starts shown and the table page (1) hidden.
            var reasonPage = Obj("ReasonPage", bt).AddComponent<Page>().Set("pageIdx", 0).Set("hoverObj", Obj("ReasonMark", bt));
            var tablePage = Obj("TablePage", bt, false).AddComponent<Page>().Set("pageIdx", 1).Set("hoverObj", Obj("TableMark", bt, false));
            Text("TablePageText", tablePage.transform, "Book_Table");
            string[] items = { "Glass", "Compass", "Poster", "Watch", "Ring" };
            var marksO = new List<GameObject>();
            var marksX = new List<GameObject>();
            var images = new List<Image>();
            for (int i = 0; i < items.Length; i++)
            {
                int index = i;
                // Five items 2 apart, from x = -4 to 4. index is copied per pass.
                var item = Button<MVirtualButton>($"Item{i}", reasonPage.transform, new Vector3(-4 + 2 * i, 1, 0), new Vector3(1.5f, 1, 0.1f), "UI");
                Text($"Item{i}Label", item.transform, items[i]);
                images.Add(item.gameObject.AddComponent<Image>());
                marksO.Add(Obj($"Item{i}O", item.transform, false));
                marksX.Add(Obj($"Item{i}X", item.transform, false));
                On(item, "_clickEvent", () => book.CheckMarkItem(index));
            }
            var answer = Button<MVirtualButton>("Answer", reasonPage.transform, new Vector3(0, -2, 0), new Vector3(2, 0.8f, 0.1f), "UI");
            Text("AnswerLabel", answer.transform, "Book_Answer");
            On(answer, "_clickEvent", book.CheckAnswer);
            On(answer, "_pushEvent", book.Push);
            On(answer, "_unPushEvent", book.UnPush);
            var previous = Button<MVirtualButton>("PreviousPage", bt, new Vector3(-5, -3, 0), new Vector3(1, 0.6f, 0.1f), "UI");
            var next = Button<MVirtualButton>("NextPage", bt, new Vector3(5, -3, 0), new Vector3(1, 0.6f, 0.1f), "UI");
            On(previous, "_clickEvent", book.PreviousPage);
            On(next, "_clickEvent", book.NextPage);
            back = Button<MVirtualButton>("BookBack", bt, new Vector3(-5, 3, 0), new Vector3(1, 0.6f, 0.1f), "UI");
            Text("BookBackLabel", back.transform, "Stage_Back");
            On(back, "_clickEvent", subUI.CloseUI);
            var refresh = Obj("Refresh", bt);
            // EOX holds three mark sprites, for empty, O and X.
            return book.Set("page", new List<Page> { reasonPage, tablePage }).Set("previousPageButton", previous.gameObject)
                .Set("nextPageButton", next.gameObject).Set("combiButton", answer).Set("combiButtonImage", answer.gameObject.AddComponent<Image>())
                .Set("MarkO", marksO).Set("MarkX", marksX).Set("MarkPerItem", images).Set("EOX", Sprites("Mark", 3).ToList())
                .Set("buttonSprite", Sprites("AnswerButton", 15).ToList()).Set("enemy", enemy).Set("refreshObj", refresh)
                .Set("refreshObj2", Obj("Refresh2", bt)).Set("dataUpdateAnim", refresh.AddComponent<Animator>())
                .Set("staffCounter", Text("StaffCounter", reasonPage.transform));
        }

        /// <summary>The pager over the staff items: glove, glass, compass, poster and clock.</summary>
        static MStaffPage StaffItems(string name, Transform parent, MPlayer player, MTalker talker, GameObject thinking, bool isFinal, out MVirtualButton close)
        {
            // The page starts active only as the final page.
            var page = Obj(name, parent, new Vector3(0, 0, -5.5f), isFinal).AddComponent<MStaffPage>();
            var list = Obj(name + "List", page.transform).AddComponent<RectTransform>();
            string[] items = { "Glove", "Glass", "Compass", "Poster", "Clock" };
            var use = Button<MVirtualButton>(name + "Use", page.transform, new Vector3(0, -2, 0), new Vector3(2, 0.8f, 0.1f), "UI");
            // Three use images, matching the three "Use" sprites given as buttonSPR.
            for (int i = 0; i < 3; i++)
                Obj("UseImage", use.transform).AddComponent<Image>();
            Text(name + "UseLabel", use.transform, "Staff_Use");
            close = Button<MVirtualButton>(name + "Close", page.transform, new Vector3(3.5f, 2, 0), new Vector3(1, 0.6f, 0.1f), "UI");
            Text(name + "CloseLabel", close.transform, "Stage_Back");
            // The items lie 500 units apart in the list, in key order. Their five names, contexts
            // and cool times line up with them.
            return page.Set("staffs", items.Select((item, i) => Obj(name + item, list, new Vector3(500 * i, 0, 0))).ToArray())
                .Set("staffList", list).Set("player", player).Set("useButton", use).Set("closeButton", close)
                .Set("leftButton", Button<MVirtualButton>(name + "Left", page.transform, new Vector3(-4, 0, 0), new Vector3(1, 1, 0.1f), "UI"))
                .Set("rightButton", Button<MVirtualButton>(name + "Right", page.transform, new Vector3(4, 0, 0), new Vector3(1, 1, 0.1f), "UI"))
                .Set("itemName", Text(name + "ItemName", page.transform)).Set("itemContext", Text(name + "ItemContext", page.transform))
                .Set("itemCoolTime", Text(name + "ItemCoolTime", page.transform))
                .Set("itemNameKey", items.Select(i => $"Staff_{i}").ToArray()).Set("itemContextKey", items.Select(i => $"Staff_{i}_Context").ToArray())
                .Set("itemCoolTimeKey", items.Select(i => $"Staff_{i}_Cool").ToArray()).Set("buttonSPR", Sprites("Use", 3))
                .Set("thinkingUI", thinking).Set("isFinal", isFinal).Set("talker", talker)
                .Set("blink", Obj(name + "Blink", page.transform, false)).Set("finalCamera", Obj(name + "Camera", page.transform, false));
        }

        /// <summary>The staff an EX opponent hands over, shown until it is clicked.</summary>
        static CanvasGroup EnemyStaff(string name, Transform parent)
        {
            // The staff starts inactive and hides again when clicked.
            var staff = Button<MVirtualButton>(name, parent, new Vector3(0, 0, -6.5f), new Vector3(6, 4, 0.1f), "UI", false);
            Text(name + "Text", staff.transform, "Stage_GetStaff");
            On(staff, "_clickEvent", () => staff.gameObject.SetActive(false));
            return staff.gameObject.AddComponent<CanvasGroup>();
        }

        /// <summary>The EX tutorial pages, turned by two arrows and closed by a click.</summary>
        static GameObject TutorialP2(Transform parent)
        {
            var go = Obj("TutorialP2", parent, new Vector3(0, 0, -6.5f), false);
            var tutorial = go.AddComponent<Part2Tutorial>().Set("spr", Sprites("TutorialP2", 5)).Set("img", go.AddComponent<Image>());
            // Both arrows call OnNextPrev.
            foreach (var arrow in new[] { ("TutorialP2Previous", -3f), ("TutorialP2Next", 3f) })
                On(Button<MVirtualButton>(arrow.Item1, go.transform, new Vector3(arrow.Item2, 0, 0), new Vector3(1, 1, 0.1f), "UI"), "_clickEvent", tutorial.OnNextPrev);
            var close = Button<MVirtualButton>("TutorialP2Close", go.transform, new Vector3(3, 1.6f, 0), new Vector3(1, 0.6f, 0.1f), "UI");
            Text("TutorialP2Text", go.transform, "Stage_TutorialP2");
            On(close, "_clickEvent", () => go.SetActive(false));
            return go;
        }

        /// <summary>The ending that ToCutScene shows: its script through the talker's ending toasts, then
        /// the credits in three columns, then the title. Only the last chapter of each part and the
        /// finale have one; the finale's is the true end.</summary>
        static GameObject Ending(Transform root, GameObject main, MTalker talker, int stageNum, GameObject hand)
        {
            var ending = Obj("Ending", root, new Vector3(0, 0, -8), false);
            // Only stages 5 and 12 get content; any other stage gets this empty, inactive
            // "Ending".
            if (stageNum != 5 && stageNum != 12)
                return ending;
            var script = Data($"ending{stageNum}.tsv");
            var credit = Obj("Credit", ending.transform, false);
            var roll = credit.AddComponent<Animator>();
            roll.defaultState = "Credit";
            // The credits roll for 10 seconds.
            roll.SetLength("Credit", 10);
            var columns = new[] { "CreditColumn1", "CreditColumn2", "CreditColumn3" }.Select(n => Obj(n, credit.transform).AddComponent<TMPro.TextMeshProUGUI>()).ToArray();
            var credits = credit.AddComponent<Credit>();
            credits.textAsset = Data("credits.tsv");
            credits.text = columns[0];
            credits.text2 = columns[1];
            credits.text3 = columns[2];
            // The finale takes its script once, with the new system and the true end. Stage 5 gets
            // five references to the same script.
            ending.AddComponent<MEnding>().Set("mainPrefab", main).Set("canvasGroup", ending.AddComponent<CanvasGroup>())
                .Set("endingscript", stageNum == 12 ? new[] { script } : new[] { script, script, script, script, script })
                .Set("ClearSprite", clear).Set("talker", talker).Set("credit", credit).Set("isNewSystem", stageNum == 12)
                .Set("hand", hand).Set("isTrueEnd", stageNum == 12);
            // This relies on the CanvasGroup added in the chain above, and starts the ending at
            // alpha 0.
            ending.GetComponent<CanvasGroup>().alpha = 0;
            return ending;
        }

        /// <summary>The enemy info entries the notebook can collect, by index.</summary>
        static List<MBook.EnemyInfoData> EnemyInfos() =>
            Enumerable.Range(0, 8).Select(i => new MBook.EnemyInfoData { key = $"EnemyInfo{i}", enemyIdx = i }).ToList();
    }
}
