/*
 * Loads a tab-separated dialogue table into lists grouped by conversation type, then plays those
 * conversations on request. Talk picks the lines whose trigger passes TriggerCheck for the current
 * play count, and EnQueue wraps their text in talker-specific tags and pairs each line with the
 * toast widget that shows it. Update drains the queue one message at a time through ShowText,
 * which also runs each line's command in CommandHandler. Istalking is the shared gate: 0 idle, 1
 * queued or between messages, 2 showing. While it is above 1 or messages remain, game time is
 * forced to 0. Play counts and condition flags are stored per chapter through MSaver, using keys
 * built from enemy.StageNum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;



public class MTalker : MonoBehaviour
{
    [SerializeField]
    EConvType test;

    [Header("MainGame")]
    [SerializeField]
    MMainGameLogic mainGameLogic;

    [Header("Enemy")]
    [SerializeField]
    MEnemy enemy;

    [Header("Player")]
    [SerializeField]
    MPlayer player;


    [Header("MBook")]
    [SerializeField]
    MBook mbook;


    [Header("MBook")]
    [SerializeField]
    MBook2 mbook2;

    /// <summary>
    /// One row of the dialogue table. Text holds five localized variants and is indexed by
    /// MLocalText.currentLocation when shown.
    /// </summary>
    [Serializable]
    public struct Conversation
    {
        /// <summary>
        /// Chooses both the tag styling (substring match) and the target widget (exact match) in
        /// EnQueue.
        /// </summary>
        public string talker;
        /// <summary>
        /// Checked by TriggerCheck against the current play count and game state; an empty or
        /// unrecognized value passes.
        /// </summary>
        public string trigger;
        public string[] text;
        public string animation;
        /// <summary>
        /// Run by CommandHandler while the line is shown; ShowText waits for it to finish before
        /// the next line.
        /// </summary>
        public string command;
        public string sound;
        /// <summary>
        /// Display duration in seconds; the table stores milliseconds.
        /// </summary>
        public float time;
        /// <summary>
        /// Either "Strong_tag", "Weak_tag" or a single tag name; EnQueue turns it into a wrapping
        /// tag with a strength value.
        /// </summary>
        public string effect;
        /// <summary>
        /// ClearSprite means the line has no image; ShowText compares against it by reference.
        /// </summary>
        public Sprite image;



    }

    [Header("TextAsset")]
    [SerializeField]
    TextAsset textAsset;

    [Header("MToastText")]
    [SerializeField]
    MToastText enemyToastText;
    [SerializeField]
    MToastText gameEndToastText;


    [SerializeField]
    MToastText spokeToastText;



    [SerializeField]
    MToastText narrativeToastText;

    [SerializeField]
    MToastText openingToastText;

    [SerializeField]
    MToastText openingToastText2;

    [SerializeField]
    MToastText endingToastText;

    [SerializeField]
    MToastText endingToastText2;

    [SerializeField]
    MToastText freeTalkToastText;

    [SerializeField]
    float freeTalkTime = 10f;

    [SerializeField]
    CanvasGroup ruleObj;
    /// <summary>
    /// Drives the rule image fade in Update: true fades it in and false fades it out, at one alpha
    /// unit per second.
    /// </summary>
    bool ruleObjOn;

    /// <summary>
    /// Pending lines, each paired with the widget that will show it. Update only pulls from it when
    /// no message is showing.
    /// </summary>
    Queue<(Conversation, MToastText)> messageQ = new Queue<(Conversation, MToastText)>();

    /// <summary>
    /// Filled with an empty list per type before parsing, so Talk can index any type below End.
    /// </summary>
    Dictionary<EConvType, List<Conversation>> conversation = new Dictionary<EConvType, List<Conversation>>();
    /// <summary>
    /// Keyed by the enum name string rather than the enum value, because the same strings form the
    /// MSaver keys in Save and Load.
    /// </summary>
    Dictionary<string, int> conversationCount = new Dictionary<string, int>();

    [Header("ETC")]
    [SerializeField]
    GameObject tempUI;
    [SerializeField]
    Sprite ClearSprite;
    [SerializeField]
    GameObject SelectionUI;
    [SerializeField]
    GameObject barrier;
    /// <summary>
    /// Selects the outcome of the DoTheGlove command: 0 plays GoodEnd, 1 raises
    /// RestartCommandEvent4, and any other value plays BadEnd.
    /// </summary>
    public int badEndTrigger = 2;

    [SerializeField]
    public CanvasGroup tutorial1cg;
    [SerializeField]
    public GameObject tutorialP2;

    [SerializeField]
    public AnswerAnimatorUI answer;
    /// <summary>
    /// 0 means no choice yet; SelectionCommand waits until Select sets it to a non-zero value.
    /// </summary>
    int selection = 0;

    /// <summary>
    /// Camera state recorded before the first Cam_ or Give_Glove command, so that Cam_Back can
    /// return to it. Cam_Back clears it for the next sequence.
    /// </summary>
    ECameraAnimType? previousCameraType = null;

    /// <summary>
    /// Set by the AddCondition1_2 and AddCondition2_2 events. OnlyTrigger becomes 1 once both are
    /// set.
    /// </summary>
    bool condition1;
    bool condition2;
    /// <summary>
    /// 0 until both conditions are set, then 1. Update moves it to 2 after starting OnlyMonkey1,
    /// and the "&lt; 2" guards then freeze the two flags.
    /// </summary>
    int OnlyTrigger = 0;
    /// <summary>
    /// Written by EnQueue (0 to 1), ShowText (2 while showing, 1 after) and Update (back to 0 once
    /// the queue is empty). Talk and TalkWrite poll it to know when their lines are done.
    /// </summary>
    public int Istalking = 0;
    /// <summary>
    /// Each holds 0, -1 or +1 (the parity sign of the skill count when recorded) or 3. Both jump to
    /// 3 when a side is recorded again with the opposite sign; ReadData reports that.
    /// </summary>
    int condition3 = 0, condition4 = 0;


    public static bool changeCardFlag;


    public bool SearchSculptureThisTime = false;

    [SerializeField]
    GameObject ending;
    [SerializeField]
    CanvasGroup[] enemyStaff;
    [SerializeField]
    GameObject staffPage;
    [SerializeField]
    GameObject glove;
    [SerializeField]
    GameObject UseStaff;

    /// <summary>
    /// FreeTalk rows are kept apart from the typed lists and are shown only by the FreeTalk loop,
    /// never through the queue.
    /// </summary>
    List<Conversation> freeTalkConversation = new List<Conversation>();


    /// <summary>
    /// Set by Reason; the ReasoningFail trigger passes only when the last reasoning failed.
    /// </summary>
    bool succeeded = true;

    public bool skillKnowFlag { get; private set; }



    public event Action FadeInCharCommandEvent;
    public event Action FadeInOwnerCommandEvent;
    public event Action FadeOutCharCommandEvent;
    public event Action ToEndCommandEvent;
    public event Action GameWinCommandEvent;
    public event Action ExitCommandEvent;
    public event Action RestartCommandEvent;
    public event Action RestartCommandEvent2;
    public event Action RestartCommandEvent3;
    public event Action RestartCommandEvent4;
    public event Action SelectionCommandEvent;


    /// <summary>
    /// Types that have never been counted report 0 instead of throwing.
    /// </summary>
    public int GetConvCount(EConvType convType)
    {
        return conversationCount.ContainsKey(convType.ToString()) ? conversationCount[convType.ToString()] : 0;
    }

    public void CloseTempUI()
    {
        tempUI.SetActive(false);
    }

    /// <summary>
    /// Only acts in stage 2. It leaves condition3, condition4 and OnlyTrigger untouched, so
    /// progress recorded through MapEvent survives.
    /// </summary>
    public void ResetFoxCondition()
    {
        if (enemy.StageNum != 2) return;

        condition1 = false;
        condition2 = false;

        SearchSculptureThisTime = false;




    }


    public void InsertBookEye(MEnemy.EManaType type)
    {
        mbook?.InsertEye(type);
    }

    public void Interaction(int index)
    {
        // Two index values are special: they write the enemy's sculpture or frame description as a
        // system line and record a condition in one stage. Any other index is cast to a
        // conversation type.
        if (index == 300)
        {
            StartCoroutine(TalkWrite(enemy.WriteSculpture()));
            if (enemy.StageNum == 2)
                MapEvent("AddCondition1_2");
            return;
        }
        else if (index == 400)
        {

            StartCoroutine(TalkWrite(enemy.WriteFrame()));
            if (enemy.StageNum == 1)
                MapEvent("AddCondition2_2");
            return;
        }
        else
            StartCoroutine(Talk((EConvType)index));





    }


    public void OpenEnemyData()
    {
        mbook?.OpenEnemyData();
    }

    public void SetForceClick()
    {
        enemyToastText.SetForceClick();
    }

    public void KnowSkill()
    {
        skillKnowFlag = true;
    }

    void Start()
    {

        // Read before Load and ConversationInitialize; all three key their data on enemy.StageNum,
        // so enemy must already be assigned.
        skillKnowFlag = MSaver.GetBool($"Chapter{enemy.StageNum}_SkillKnowFlag");
        Load();
        // Stages 0 to 5 each pick a book profile; any other stage keeps whatever profile the book
        // already has.
        if (enemy.StageNum == 0)
            mbook?.SetProfile(MBook.EProfilType.Snake);
        else if (enemy.StageNum == 1)
            mbook?.SetProfile(MBook.EProfilType.Monkey);
        else if (enemy?.StageNum == 2)
            mbook?.SetProfile(MBook.EProfilType.Fox);
        else if (enemy.StageNum == 3)
            mbook?.SetProfile(MBook.EProfilType.Eagle);
        else if (enemy.StageNum == 4)
            mbook?.SetProfile(MBook.EProfilType.Wolf);
        else if (enemy.StageNum == 5)
            mbook?.SetProfile(MBook.EProfilType.Snake2);

        mbook?.LoadPage();

        // Runs after Load, so the counts are already restored before the first Talk or FreeTalk
        // can use them.
        ConversationInitialize();
        StartCoroutine(FreeTalk());
    }




    public int GetConversationCount(EConvType type)
    {
        return conversationCount.ContainsKey(type.ToString()) ? conversationCount[type.ToString()] : 0;
    }

    void ConversationInitialize()
    {

        // This builds an empty list for every conversation type, so lookups in Talk never miss a
        // key. End must stay above every EConvType value used.
        for (int i = 0; i < (int)EConvType.End; i++)
        {
            conversation[(EConvType)i] = new List<Conversation>();
        }

        // Column layout per row: 0 type, 1 talker, 2 animation, 3 trigger, 4 time in ms, 5 sound,
        // 6 command, 7 image name, 8 effect, 9 to 13 text per language.
        string[] lines = textAsset.text.Split('\n');

        for (int i = 0; i < lines.Length; i++)
        {
            // Tabs are kept, so an empty first column stays the type column.
            lines[i] = lines[i].Trim(' ', '\r');
            if (string.IsNullOrEmpty(lines[i])) continue;

            string[] values = lines[i].Split('\t');

            // Rows with no type or no talker are skipped, so blank or comment-like rows in the
            // table are harmless.
            if (string.IsNullOrEmpty(values[0])) continue;
            if (values.Length < 2 || string.IsNullOrEmpty(values[1])) continue;

            // Case-insensitive parse; a name that is not an EConvType throws and stops the rest of
            // the table from loading.
            EConvType type = (EConvType)Enum.Parse(typeof(EConvType), values[0], true);

            Conversation conv;

            conv.talker = values.Length > 1 ? values[1] : "";
            conv.animation = values.Length > 2 ? values[2] : "";
            conv.trigger = values.Length > 3 ? values[3] : "";

            if (values.Length > 4 && !string.IsNullOrEmpty(values[4]))
            {
                // Milliseconds converted to seconds, e.g. "1500" gives 1.5. A non-integer value
                // throws; an empty column falls back to 2 seconds.
                int time = int.Parse(values[4]);

                conv.time = time / 1000f;
            }
            else
            {
                conv.time = 2f;
            }

            conv.sound = values.Length > 5 ? values[5] : "";
            conv.command = values.Length > 6 ? values[6] : "";
            // A whitespace-only animation becomes empty so ShowText's empty check skips the enemy
            // animation.
            if (string.IsNullOrEmpty(conv.animation.Trim()))
            {
                conv.animation = "";
            }
            conv.effect = values.Length > 8 ? values[8] : "";

            // Missing trailing columns become empty strings, so every conversation has exactly
            // five text slots.
            conv.text = new string[]
            {
                values.Length > 9 ? values[9]: string.Empty,
                values.Length > 10 ? values[10]: string.Empty,
                values.Length > 11 ? values[11]: string.Empty,
                values.Length > 12 ? values[12]: string.Empty,
                values.Length > 13 ? values[13]: string.Empty,
            };
            // Image names load from Resources under CallableImage/; a blank column uses
            // ClearSprite, which ShowText treats as no image.
            conv.image = (values.Length > 7 && !string.IsNullOrEmpty(values[7].Trim())) ? Resources.Load<Sprite>("CallableImage/" + values[7]) : ClearSprite;

            if (type == EConvType.FreeTalk)
            {

                // Free talk lines ignore the table's time and always show for 10 seconds.
                conv.time = 10f;
                freeTalkConversation.Add(conv);
            }
            else
            {
                conversation[type].Add(conv);

            }


        }
    }

    public IEnumerator TalkWrite(string str)
    {
        // Builds a one-off system line. The talker "system" routes it to the narrative widget.
        Conversation conv = new Conversation();
        conv.talker = "system";
        conv.animation = "";
        conv.trigger = "";
        conv.command = "";
        conv.image = ClearSprite;
        conv.effect = "";
        conv.sound = "";


        // The same string goes into all five slots, so it shows whatever the current language
        // index is.
        conv.text = new string[5];
        conv.text[0] = str;
        conv.text[1] = str;
        conv.text[2] = str;
        conv.text[3] = str;
        conv.text[4] = str;
        conv.time = 2f;

        EnQueue(conv);

        // Returns only after Update has reset Istalking to 0, i.e. after this and every other
        // queued line has been shown.
        while (Istalking != 0)
        {
            yield return null;
        }

    }

    public IEnumerator Talk(EConvType type)
    {
        // In stage 2 the first card-difference check also marks the skill as known.
        if (type == EConvType.CardDiffCheck && enemy.StageNum == 2)
        {
            KnowSkill();
        }


        var count = 0;
        if (conversationCount.ContainsKey(type.ToString()))
            count = conversationCount[type.ToString()];

        // On the first play only, time slows to 0.15. The loop adds deltaTime/0.15 per frame until
        // it reaches 1, which takes 0.15 seconds of accumulated Time.deltaTime.
        if (type == EConvType.CardDiffCheck && enemy.StageNum == 2 && count == 0)
        {

            MSettingApplier.timeScale = 0.15f;
            for (float dtime = 0f; dtime < 1;
                dtime += Time.deltaTime / 0.15f)
            {
                yield return null;
            }
            MSettingApplier.timeScale = 1f;
        }

        // The mana camera target depends on the stage; only stage 1 turns to the enemy.
        var manaCameraAnim = enemy.StageNum switch
        {
            1 => ECameraAnimType.Enemy,
            2 => ECameraAnimType.Idle,
            _ => ECameraAnimType.Idle
        };


        var previousCameraAnim = ECameraAnimType.Idle;

        if (type == EConvType.SeeTheMana)
        {
            // The current camera is saved so it can be restored after the conversation.
            previousCameraAnim = mainGameLogic.cameraAnim.CurrentCameraAnimType;

            mainGameLogic.cameraAnim.OnAnimation(manaCameraAnim, 0.6f);
        }


        // The play count is incremented and capped, at 2 for most stages and at 6 for stage 5.
        // Example, stage 0: plays give counts 1, 2, 2, 2; stage 5 runs 1 up to 6.
        if (++count > 2 && enemy.StageNum != 5)
            count = 2;
        else if (count > 6)
            count = 6;
        conversationCount[type.ToString()] = count;
        // Lines are queued in table order, and every line whose trigger passes is queued. A type
        // with no rows queues nothing, and the wait below ends once Update sees an empty queue.
        foreach (Conversation conv in conversation[type])
        {
            if (TriggerCheck(conv.trigger, count))
                EnQueue(conv);
        }

        while (Istalking != 0)
        {
            yield return null;
        }
        if (type == EConvType.SeeTheMana)
        {
            mainGameLogic.cameraAnim.OnAnimation(previousCameraAnim, 0.6f);
        }

        // Returns the enemy to Idle after any talk animation.
        if (!enemy.isLastAnimationIdle()) enemy.SetAnimation("Idle", false);

    }

    bool TriggerCheck(string trigger, int count)
    {
        // Defaults to true, so lines with an empty or unknown trigger always play.
        var result = true;

        // Count triggers must match the play count after it is capped again. Example, stage 3 on
        // the third play: count 2 matches "Count2", so "Count3" never plays below stage 5.
        if (trigger == "Count1" || trigger == "Count2" || trigger == "Count3" || trigger == "Count4" || trigger == "Count5" || trigger == "Count6")
        {
            if (enemy.StageNum < 5)
                count = count > 1 ? 2 : count;
            else if (count > 6)
                count = 6;
            result = trigger == $"Count{count}";

            return result;
        }
        if (trigger == "ReasoningFail")
        {
            return !succeeded;
        }
        // pos0 blocks the line on an odd skill count and pos1 on an even one. When they do not
        // block, the line falls through with result still true.
        if (trigger == "pos0" && enemy.GetSkillCount() % 2 == 1)
        {
            return false;
        }

        if (trigger == "pos1" && enemy.GetSkillCount() % 2 == 0)
        {
            return false;
        }

        // The dice checks below each overwrite result. The first three compare the enemy pocket's
        // dice count with 5; Rend also needs the round score to differ from 2.
        if (trigger == "RoundWin")
            result = enemy.GetPocket().GetDiceCount() > 5;


        if (trigger == "Rend")
            result = enemy.GetPocket().GetDiceCount() <= 5 && mainGameLogic.RoundScore != 2;


        if (trigger == "RoundLose")
            result = enemy.GetPocket().GetDiceCount() < 5;


        if (trigger == "SkillDiscovered")
            result = enemy.skillDiscovered && enemy.GetPocket().GetDiceCount() < 5;
        if (trigger == "Surrender")
            result = enemy.skillDiscovered && mainGameLogic.RoundScore != 2 && mainGameLogic.RoundScore != -2;



        // "RoundOver" followed by a number passes from that round on. Example: "RoundOver3"
        // removes 9 characters to leave "3", so it passes when CurrentRound is 3 or more.
        if (trigger.Contains("RoundOver") && !trigger.Contains("Count"))
        {
            result = mainGameLogic.CurrentRound >= int.Parse(trigger.Remove(0, 9));
        }
        // These use Contains, so they match the trigger anywhere inside the string. They also
        // carry "Count", which keeps the numeric parse above from running on them.
        if (trigger.Contains("RoundOver2Count1"))
        {
            result = mainGameLogic.CurrentRound >= 2 && count == 1;
        }
        if (trigger.Contains("RoundOver2Count2"))
        {
            result = mainGameLogic.CurrentRound >= 2 && count > 1;
        }

        if (trigger.Contains("RoundOnly1"))
        {
            result = mainGameLogic.CurrentRound == 1;
        }

        if (trigger == "2RDraw")
            result = mainGameLogic.RoundScore == 0;


        if (trigger == "2RWin")
            result = mainGameLogic.RoundScore == 2;



        return result;
    }

    /// <summary>
    /// Each check is a separate if, so a command can match more than one block. Substring matches
    /// (Contains) also fire on longer names. An empty command matches nothing and the coroutine
    /// ends at once.
    /// </summary>
    IEnumerator CommandHandler(string command)
    {

        if (command == "GetStaff")
        {
            // enemyStaff is indexed by StageNum minus 6, so this command only fits stages from 6
            // upward. The staff fades in over about a second, then gets a button, and the command
            // waits until the staff object is deactivated.
            enemyStaff[enemy.StageNum - 6].alpha = 0;
            enemyStaff[enemy.StageNum - 6].gameObject.SetActive(true);
            while (enemyStaff[enemy.StageNum - 6].alpha < 1f)
            {
                yield return null;
                enemyStaff[enemy.StageNum - 6].alpha += Time.deltaTime;
            }
            enemyStaff[enemy.StageNum - 6].alpha = 1;
            enemyStaff[enemy.StageNum - 6].GetComponent<MVirtualButton>().enabled = true;

            yield return new WaitUntil(() => !enemyStaff[enemy.StageNum - 6].gameObject.activeSelf);
        }

        if (command == "ActiveTheGlove")
        {

            glove.SetActive(true);

        }

        if (command == "DoTheGlove")
        {
            // Waits until UseStaff is hidden or 5 seconds of Time.time have passed, whichever
            // comes first. Then badEndTrigger picks the ending.
            UseStaff.SetActive(true);
            float realTime = Time.time;

            yield return new WaitUntil(() => !UseStaff.activeSelf || Time.time > realTime + 5f);
            UseStaff.SetActive(false);

            staffPage.gameObject.SetActive(false);


            if (badEndTrigger == 0)
            {
                glove.GetComponentInChildren<Animator>().CrossFade("On_Out", 0.1f, 0, 0f);
                yield return new WaitForSeconds(2f);

                StartCoroutine(Talk(EConvType.GoodEnd));
            }
            else if (badEndTrigger == 1)
            {
                RestartCommandEvent4?.Invoke();
                // The 10-second wait keeps ShowText blocked on this command, so no further line
                // plays while the restart happens.
                yield return new WaitForSeconds(10f);
            }
            else
            {

                StartCoroutine(Talk(EConvType.BadEnd));

            }

        }

        if (command == "RuleImgOpen")
        {
            ruleObjOn = true;
        }


        if (command == "RuleImgClose")
        {
            ruleObjOn = false;
        }


        if (command == "ShowD")
        {
            mainGameLogic.ShowTwoDice();
        }
        if (command == "HideD")
        {
            mainGameLogic.HideTwoDice();
        }

        if (command.Contains("SFX_"))
        {
            MSoundManager.Instance.PlaySFX(command.Remove(0, 4));

        }

        if (command.Contains("BGM_"))
        {
            // The D2 track starts at a target volume ratio of 0; any other "BGM_" name plays
            // normally.
            if (command.Remove(0, 4) == "D2")
                MSoundManager.Instance.PlayBGM(command.Remove(0, 4), targetVolumeRatio: 0f);
            else
                MSoundManager.Instance.PlayBGM(command.Remove(0, 4));
        }

        if (command.Contains("BGM2_"))
        {
            // The "BGM2_" prefix is 5 characters long. After the second track, the same
            // no-argument PlayBGM call used by StopBGM follows.
            MSoundManager.Instance.PlayBGM2(command.Remove(0, 5));
            MSoundManager.Instance.PlayBGM();
        }

        if (command == "StopBGM")
        {
            MSoundManager.Instance.PlayBGM();
        }

        if (command == "ReturnBGM")
        {
            MSoundManager.Instance.playBeforeBGM();
        }

        if (command.Contains("StopBGM2"))
        {
            MSoundManager.Instance.PlayBGM2();
        }


        if (command.Contains("Cam_"))
        {

            // Only the first camera command of a sequence records the starting camera, so a chain
            // such as Cam_Enemy, Cam_Table, Cam_Back returns to the camera from before Cam_Enemy.
            if (!previousCameraType.HasValue)
            {
                previousCameraType = mainGameLogic.cameraAnim.CurrentCameraAnimType;
            }

            var target = command.Remove(0, 4);

            // Unrecognized targets fall back to Idle. "Back" always has a value here because it
            // was recorded just above.
            ECameraAnimType targetCameraAnim = target switch
            {
                "Back" when previousCameraType.HasValue => previousCameraType.Value,
                "Idle" => ECameraAnimType.Idle,
                "Enemy" => ECameraAnimType.Enemy,
                "Table" => ECameraAnimType.Table,
                _ => ECameraAnimType.Idle
            };

            if (target == "Back")
            {
                previousCameraType = null;
            }


            mainGameLogic.cameraAnim.OnAnimation(targetCameraAnim, 0.6f);

        }

        if (command.Contains("Give_Glove"))
        {

            MSaver.SaveBool("HaveGlove", true);

            

            // Records the camera like the Cam_ commands, so a later Cam_Back returns from the
            // player table view.
            if (!previousCameraType.HasValue)
            {
                previousCameraType = mainGameLogic.cameraAnim.CurrentCameraAnimType;
            }

            mainGameLogic.cameraAnim.OnAnimation(ECameraAnimType.PlayerTable, 0.6f);

            enemy.gloveObj.SetActive(true);
        }





        if (command.Contains("AddPage"))
        {
            // The page number follows the 7-character prefix, e.g. "AddPage3" gives 3. A
            // non-numeric suffix throws.
            var page = int.Parse(command.Remove(0, 7));

            mbook?.InsertEnemyInfo(page);
        }





        // Same recording logic as MapEvent, without its memo closing. skillSign is -1 for an even
        // skill count and +1 for an odd one. Example: recorded +1 at count 3, then a count of 4
        // gives -1, which equals -condition3, so both become 3.
        if (command == "AddCondition1_2")
        {
            SearchSculptureThisTime = true;
            var skillSign = enemy.GetSkillCount() % 2 * 2 - 1;



            if (condition3 == -skillSign)
            {
                condition3 = 3;
                condition4 = 3;
            }
            else if (condition3 != 3)
                condition3 = skillSign;


            MSaver.SaveInt($"Chapter{enemy.StageNum}_AddCondition1_3", condition3);
            MSaver.SaveInt($"Chapter{enemy.StageNum}_AddCondition2_3", condition4);




        }

        if (command == "AddCondition2_2")
        {
            SearchSculptureThisTime = true;
            var skillSign = enemy.GetSkillCount() % 2 * 2 - 1;


            if (condition4 == -skillSign)
            {
                condition3 = 3;
                condition4 = 3;
            }
            else if (condition4 != 3)
                condition4 = skillSign;


            MSaver.SaveInt($"Chapter{enemy.StageNum}_AddCondition1_3", condition3);
            MSaver.SaveInt($"Chapter{enemy.StageNum}_AddCondition2_3", condition4);

        }



        // Runs after the sign logic above for the same command. Once OnlyTrigger reaches 2 the
        // flags no longer change.
        if (command == "AddCondition1_2" && OnlyTrigger < 2)
        {
            condition1 = true;
            OnlyTrigger = condition1 && condition2 ? 1 : 0;

        }

        if (command == "AddCondition2_2" && OnlyTrigger < 2)
        {
            condition2 = true;
            OnlyTrigger = condition1 && condition2 ? 1 : 0;

        }


        if (command == "FadeInChar")
            FadeInCharCommandEvent?.Invoke();

        if (command == "FadeInOwner")
        {
            // In stage 8 the enemy's own fade is awaited; otherwise listeners handle it through
            // the event.
            if (enemy.StageNum == 8)
                yield return StartCoroutine(enemy.FadeInOwner());
            else
                FadeInOwnerCommandEvent?.Invoke();
        }



        if (command == "FadeOutChar")
            FadeOutCharCommandEvent?.Invoke();

        if (command == "ToEnd")
        {
            StartCoroutine(Talk(EConvType.EndConv));
        }

        if (command == "ToCutScene")
        {
            MSoundManager.Instance.PlaySFX("Noise_3");

            // The chapter is reset and the next stage is stored modulo 6, so stage 5 wraps to 0.
            // Part-two progress uses separate keys when modeC2 is set.
            MSaver.ResetChapterWithoutPage(enemy.StageNum);


            if (mainGameLogic.modeC2)
            {
                MSaver.SaveInt("RecentStagePart2", -1);
                MSaver.SaveInt("TempStagePart2", (enemy.StageNum + 1) % 6);
            }
            else
            {
                MSaver.SaveInt("RecentStage", -1);
                MSaver.SaveInt("TempStage", (enemy.StageNum + 1) % 6);
            }

            MSaver.SaveBool($"ClearedStageNum{enemy.StageNum}", true);

            ending.SetActive(true);

        }

        if (command == "CloseSlowFade")
        {
            yield return mainGameLogic.StartCoroutine(mainGameLogic.SlowFadeOut());
        }


        if (command == "GameWin")
        {
            if (mainGameLogic.modeC2)
            {
                // Staff length only grows: stage 7 gives 3, stored when the saved value (default
                // 1) is lower and the result stays below 6.
                if (MSaver.GetInt("StaffFullLength", 1) < enemy.StageNum - 4 && enemy.StageNum - 4 < 6)
                {
                    MSaver.SaveInt("StaffFullLength", enemy.StageNum - 4);
                }
                MSaver.SaveBool($"ClearedStageNum{enemy.StageNum}", true);
                MSaver.SaveInt("RecentStagePart2", -1);
                MSaver.SaveInt("TempStagePart2", (enemy.StageNum + 1) % 6);
            }


            if (!mainGameLogic.modeC2)
            {

                MSaver.SaveBool($"Chapter{enemy.StageNum}_spin", false);
                MSaver.ResetChapterWithoutPage(enemy.StageNum);
                MSaver.SaveInt("RecentStage", -1);
                MSaver.SaveBool($"ClearedStageNum{enemy.StageNum}", true);


                // Each stage unlocks two dice numbered 2n+1 and 2n+2, e.g. stage 0 unlocks 1 and 2
                // and stage 5 unlocks 11 and 12.
                MSaver.SaveBool($"SpecialDice{enemy.StageNum * 2 + 1}", true);
                MSaver.SaveBool($"SpecialDice{enemy.StageNum * 2 + 2}", true);



                MSaver.SaveInt("TempStage", (enemy.StageNum + 1) % 6);


                if (enemy.StageNum == 1)
                {
                    MSaver.instance.Achievement("DiceEater_MonkeyHunter");
                }
                else if (enemy.StageNum == 2)
                {
                    MSaver.instance.Achievement("DiceEater_FoxHunter");
                }
                else if (enemy.StageNum == 3)
                {
                    MSaver.instance.Achievement("DiceEater_EagleHunter");
                }
                else if (enemy.StageNum == 4)
                {
                    MSaver.instance.Achievement("DiceEater_WolfHunter");
                }
                else if (enemy.StageNum == 5)
                {
                    MSaver.instance.Achievement("DiceEater_SnakeHunter");
                }


                var unlockedDice = 0;
                // Counts unlocked dice from 1 upward and stops at the first gap, so the final
                // achievement needs all 12 unlocked.
                for (var i = 1; i < 13; i++)
                {
                    if (!MSaver.GetBool($"SpecialDice{i}"))
                        break;
                    unlockedDice++;
                }


                if (unlockedDice == 12)
                {
                    MSaver.instance.Achievement("DiceEater_TheDiceEater");
                }

            }



            GameWinCommandEvent?.Invoke();
        }

        if (command == "Exit")
        {
            ExitCommandEvent?.Invoke();

            yield return new WaitForSeconds(10f);
        }
        if (command == "Restart")
        {
            RestartCommandEvent?.Invoke();
            yield return new WaitForSeconds(10f);
        }
        if (command == "Restart2")
        {
            RestartCommandEvent2?.Invoke();
            yield return new WaitForSeconds(10f);
        }
        if (command == "Restart3")
        {
            RestartCommandEvent3?.Invoke();
            yield return new WaitForSeconds(10f);
        }


        if (command == "Selection")
        {
            yield return StartCoroutine(SelectionCommand());
        }
        if (command == "EnableSearcher")
        {
            // Blinks the searcher UI on, off and on again, 0.3 seconds apart.
            yield return new WaitForSeconds(0.3f);
            tempUI.SetActive(true);
            yield return new WaitForSeconds(0.3f);
            tempUI.SetActive(false);
            yield return new WaitForSeconds(0.3f);
            tempUI.SetActive(true);
        }

        if (command == "TutorialHand")
        {
            enemy.Tutorial();
            yield return new WaitForSeconds(1f);
        }

        if (command == "TutorialP2")
        {

            // Stops both time scales. WaitForSeconds uses scaled time, so this command does not
            // finish, and the message stays open, until something restores Time.timeScale.
            MSettingApplier.timeScale = 0f;
            Time.timeScale = 0;
            tutorialP2.SetActive(true);
            yield return new WaitForSeconds(0.1f);


        }

        if (command == "Tutorial_1")
        {


            // Started without waiting, so the dialogue continues while the tutorial panel fades
            // in.
            StartCoroutine(Tutorial1());


        }

        if (command == "HandEnable")
        {
            // Deals the opening state for both sides: cards drawn and shuffled, pockets renewed,
            // basic dice added, and the player's hand shown.
            player.GetCard();
            player.CardShuffle();
            enemy.GetCard();
            enemy.CardShuffle();
            player.ReNewPocket();
            enemy.ReNewPocket();
            player.AddBasicDices();
            enemy.AddBasicDices();
            player.GetHand().SetHidden(false);



        }

        if (command == "ForceHand0")
        {
            // Presses hand index 4 into slot 0, then index 2 into slot 1, writing the slot data
            // directly. ForceHand1 below does the same through PutCardToSlot.
            player.GetHand().SetPressCard(4);
            player.GetSlot(0).SetCardData(player.GetPressedCard(), player.GetHand());
            player.GetHand().SetPressCard(2);
            player.GetSlot(1).SetCardData(player.GetPressedCard(), player.GetHand());
            yield return new WaitForSeconds(1f);
        }



        if (command == "ForceHand1")
        {
            player.GetHand().SetPressCard(4);
            player.PutCardToSlot(player.GetPressedCard(), player.GetSlot(0));
            player.GetHand().SetPressCard(2);
            player.PutCardToSlot(player.GetPressedCard(), player.GetSlot(1));
            yield return new WaitForSeconds(1f);
        }


        if (command == "ForceDice")
        {
            yield return mainGameLogic.TempForceDice(3, 1);
        }

        if (command == "ForceDice2")
        {
            yield return mainGameLogic.TempForceDice(5, 4);
        }

        if (command == "OpenFirstCard")
        {
            yield return mainGameLogic.TempForceReverse(0);
        }

        if (command == "BurnFirstCard")
        {
            MSoundManager.Instance.PlaySFX("Fire", 0.5f);
            player.GetSlot(0).SetDump();
            yield return new WaitForSeconds(2f);
        }

        if (command == "OpenSecondCard")
        {
            yield return mainGameLogic.TempForceReverse(1);
        }

        if (command == "BurnSecondCard")
        {
            MSoundManager.Instance.PlaySFX("Fire", 0.5f);
            enemy.GetSlot(0).SetDump();
            yield return new WaitForSeconds(2f);
        }

        if (command == "BurnAllCard")
        {
            enemy.GetSlot(1).SetDump();
            player.GetSlot(1).SetDump();
            yield return new WaitForSeconds(2f);
        }

    }

    public void EnQueue(Conversation conv)
    {
        // A copy, so the stored lines keep no tags when the same talk comes again.
        var text = (string[])conv.text.Clone();
        conv.text = text;

        // Effect "Strong_x" wraps each line as <x a=0.25>, "Weak_x" uses a=0.5, and a single word
        // uses a=0.15. An empty effect splits to one empty entry and adds nothing.
        var split = conv.effect.Split("_");
        // Marks talking as soon as anything is queued, so Talk's wait cannot end before Update
        // handles the line.
        this.Istalking = this.Istalking == 0 ? 1 : this.Istalking;

        for (var i = 0; i < text.Length; i++)
        {
            // Empty slots stay empty so ShowText can skip languages without text.
            if (!string.IsNullOrEmpty(text[i]))
            {
                if (split.Length > 1 && split[0] == "Strong")
                    text[i] = "<" + split[1] + " a=0.25>" +  text[i] + "</" + split[1] + ">";
                else if (split.Length > 1 && split[0] == "Weak")
                    text[i] = "<" + split[1] + " a=0.5>" + text[i] + "</" + split[1] + ">";
                else if (split.Length == 1 && !string.IsNullOrEmpty(split[0]))
                    text[i] = "<" + split[0] + " a=0.15>" + text[i] + "</" + split[0] + ">";
                    

                // Talker styling uses Contains, so variants such as "snakeO" or "monkeyS" get the
                // same colour and motion tags. These tags wrap outside the effect tag added above.
                if (conv.talker.Contains("snake"))
                {
                    text[i] = "{vertexp d=0.5}<color=#8DB38F>" + text[i] + "</color>{/vertexp}";
                }
                if (conv.talker.Contains("extra"))
                {
                    text[i] = "{fade d=0.5}" + text[i] + "{/fade}";
                }
                if (conv.talker.Contains("monkey"))
                {
                    text[i] = "{horiexp d=0.5}<color=#EFE9A1>" + text[i] + "</color>{/horiexp}" ;
                }
                if (conv.talker.Contains("votan"))
                {
                    text[i] = "{rot d=0.5 a=0.5}<color=#981841>" + text[i] + "</color>{/rot}";
                }
                if (conv.talker.Contains("retro"))
                {
                    text[i] = "<color=#7FD0D7>" + text[i] + "</color>";
                }
                // Checked before "note" with else, because "halfnote" also contains "note" and
                // would otherwise get both colours.
                if (conv.talker.Contains("halfnote"))
                {
                    text[i] = "{rot a=0.1 d=0.5}<color=#4C5571>" + text[i] + "</color>{/rot}";
                }
                else if (conv.talker.Contains("note"))
                {

                    text[i] = "<color=#7F96D7>" + text[i] + "</color>";
                }

                if (conv.talker.Contains("fox"))
                {
                    
                    text[i] = "{offset a=0.25}<color=#FFA1A1>" + text[i] + "</color>{/offset}";
                }
                if (conv.talker.Contains("eagle"))
                {
                    
                    text[i] = "{rdir a=0.25}<color=#FFA1FF>" + text[i] + "</color>{/rdir}";
                }
                if (conv.talker.Contains("wolf"))
                {
                    
                    text[i] = "{size a=0.25 d=0.5}<color=#E2A853>" + text[i] + "</color>{/size}";
                }


                if (conv.talker.Contains("spoke"))
                {
                    text[i] = "{rot d=0.5}" + text[i] + "{/rot}";
                }
                

            }
        }







        // Routing uses exact talker names and the lists do not overlap, so a line is queued at
        // most once. A talker in no list is dropped; Update then sees an empty queue and resets
        // Istalking.
        if (conv.talker == "gameEnd")
        {
            messageQ.Enqueue((conv, gameEndToastText));
        }



        if (conv.talker == "snake" || conv.talker == "extra"
            || conv.talker == "monkey" || conv.talker == "fox" || conv.talker == "eagle" || conv.talker == "wolf" || conv.talker == "part3")
        {
            messageQ.Enqueue((conv, enemyToastText));
        }


        if (conv.talker == "spoke" || conv.talker == "votan" || conv.talker == "retro")
        {
            messageQ.Enqueue((conv, spokeToastText));
        }


        if (conv.talker == "narrative" || conv.talker == "system"
            || conv.talker == "monkeyS" || conv.talker == "foxS" || conv.talker == "eagleS" || conv.talker == "wolfS" || conv.talker == "extraS")
        {
            messageQ.Enqueue((conv, narrativeToastText));
        }


        if (conv.talker == "systemOpening" || conv.talker == "monkeyO" || conv.talker == "extraO" || conv.talker == "foxO" || conv.talker == "eagleO" || conv.talker == "wolfO" 
            || conv.talker == "votanO" || conv.talker == "retroO" || conv.talker == "snakeO")
        {
            messageQ.Enqueue((conv, openingToastText));
        }

        if (conv.talker == "systemOpeningMid")
        {
            messageQ.Enqueue((conv, openingToastText2));

        }

        if (conv.talker == "systemEnding" || conv.talker == "halfnoteE" || conv.talker == "noteE" || conv.talker == "spokeE")
        {
            messageQ.Enqueue((conv, endingToastText));

        }

        if (conv.talker == "systemEndingMid" || conv.talker == "spokeEMid" || conv.talker == "votanE" || conv.talker == "retroE")
        {
            messageQ.Enqueue((conv, endingToastText2));

        }
    }

    IEnumerator Tutorial1()
    {
        tutorial1cg.alpha = 0;
        tutorial1cg.gameObject.SetActive(true);
        yield return new WaitForSeconds(2f);
        while (tutorial1cg.alpha < 1f)
        {
            yield return null;
            tutorial1cg.alpha += Time.deltaTime;
        }
        tutorial1cg.alpha = 1;
        tutorial1cg.GetComponent<MVirtualButton>().enabled = true;

    }

    IEnumerator ShowText()
    {
        // Set before the dequeue; Update starts this coroutine and relies on the synchronous part
        // setting 2 to avoid starting a second one in the same frame.
        Istalking = 2;
        MTimeSystem.SetForceTimeScale(0f);
        (Conversation, MToastText) outmsg = messageQ.Dequeue();

        // A ToEnd line drops every remaining queued line and starts the ending talk through its
        // command without waiting for it.
        if (outmsg.Item1.command == "ToEnd")
        {
            yield return enemyToastText.StartCoroutine(enemyToastText.CloseBackPlate());
            messageQ.Clear();
            Istalking = 1;
            StartCoroutine(CommandHandler(outmsg.Item1.command));
            yield break;
        }





        // The command runs alongside the text, and is awaited only after the text and plate have
        // finished.
        Coroutine coroutine = StartCoroutine(CommandHandler(outmsg.Item1.command));

        // Enemy animations play only for the exact base enemy talker names.
        if (outmsg.Item1.talker == "snake" || outmsg.Item1.talker == "monkey" || outmsg.Item1.talker == "fox" || outmsg.Item1.talker == "eagle" || outmsg.Item1.talker == "wolf")
        {
            if (!string.IsNullOrEmpty(outmsg.Item1.animation))
                enemy.SetAnimation(outmsg.Item1.animation, false);
        }

        if (!string.IsNullOrEmpty(outmsg.Item1.text[0]))
        {
            
            if (outmsg.Item2 == enemyToastText)
                MSoundManager.Instance.PlaySFX("Talk_1");

        }



        // The image flag is set when the line has a real sprite; the last argument is true only
        // for the spokeEMid talker. When the current language has no text, nothing shows but the
        // command still runs.
        if (outmsg.Item1.image != ClearSprite && !string.IsNullOrEmpty(outmsg.Item1.text[(int)MLocalText.currentLocation]))
            yield return outmsg.Item2.StartCoroutine(outmsg.Item2.ShowText(outmsg.Item1.text[(int)MLocalText.currentLocation], outmsg.Item1.time, outmsg.Item1.image, true, outmsg.Item1.talker == "spokeEMid"));


        else if (!string.IsNullOrEmpty(outmsg.Item1.text[(int)MLocalText.currentLocation]))
            yield return outmsg.Item2.StartCoroutine(outmsg.Item2.ShowText(outmsg.Item1.text[(int)MLocalText.currentLocation], outmsg.Item1.time, outmsg.Item1.image, false, outmsg.Item1.talker == "spokeEMid"));



        // The back plate stays open between consecutive lines on the same widget, and closes when
        // the queue empties or the next line uses another widget.
        if (messageQ.Count == 0)
        {
            yield return outmsg.Item2.StartCoroutine(outmsg.Item2.CloseBackPlate());
        }
        else if (messageQ.ElementAt(0).Item2 != outmsg.Item2)
        {
            yield return outmsg.Item2.StartCoroutine(outmsg.Item2.CloseBackPlate());
        }

        yield return coroutine;



        // Back to 1 rather than 0; Update either starts the next line or, seeing an empty queue,
        // resets to 0.
        Istalking = 1;
        
    }

    public IEnumerator Opening()
    {

        if (mainGameLogic.isToEnd)
        {
            // Both branches run Talk as a nested coroutine, so Opening ends only when the chosen
            // conversation has fully played.
            yield return Talk(EConvType.AfterSet8);



        }
        else
        {
            yield return Talk(EConvType.StartConv);
        }
    }

    IEnumerator SelectionCommand()
    {
        this.selection = 0;
        SelectionUI.gameObject.SetActive(true);
        yield return new WaitUntil(() => selection != 0);
        SelectionUI.gameObject.SetActive(false);
        // A choice of 1 leads to the ending conversation; any other non-zero choice just closes
        // the selection.
        if (selection == 1)
        {
            StartCoroutine(Talk(EConvType.EndConv));
        }
        else
        {
            yield break;
        }
    }

    public bool ReadData()
    {
        // True once either condition value has reached 3 through MapEvent or the AddCondition
        // commands.
        if (condition3 == 3 || condition4 == 3)
        {

            return true;
        }
        else
            return false;
    }

    public IEnumerator Reason(bool success)
    {
        // Stored for the ReasoningFail trigger used by the conversations played below.
        succeeded = success;
        MSubUI.Instance.CloseMemo();
        MSubUI.Instance.CloseUI();

        if (succeeded)
        {
            // All is used only to visit each button; the lambda returns true so the loop never
            // stops early.
            mainGameLogic.rectUI.GetComponentsInChildren<MVirtualButton>(true).All((x) => { x.enabled = false; return true; });

            mainGameLogic.rectUI.GetComponent<CanvasGroup>().alpha = 0;
            mainGameLogic.OptionAndFastUI.SetActive(false);

            mainGameLogic.thinkingUI.GetComponent<Image>().enabled = false;
            mainGameLogic.thinkingUI.GetComponentInChildren<MLocalText>(true).enabled = false;

            yield return StartCoroutine(mainGameLogic.sethudUI.CloseHudSetUI());

            // In stage 7 before set 2 a different conversation plays, and no achievement is
            // recorded.
            if (enemy.StageNum == 7 && mainGameLogic._currentSet < 2)
            {
                MSoundManager.Instance.PlayBGM(targetVolumeRatio: 0f);
                yield return answer.Play(true);
                yield return StartCoroutine(Talk(EConvType.Set1ReasoningLose));
            }
            else
            {
                MSoundManager.Instance.PlayBGM(targetVolumeRatio: 0f);
                yield return answer.Play(true);
                // Stages 7 to 11 each record their own achievement; other stages record none.
                if (enemy.StageNum == 7)
                {
                    MSaver.instance.Achievement("DiceEater_Fox_2_I");
                }
                else if (enemy.StageNum == 8)
                {
                    MSaver.instance.Achievement("DiceEater_Eagle_2_I");
                }
                else if (enemy.StageNum == 9)
                {
                    MSaver.instance.Achievement("DiceEater_Wolf_2_I");
                }
                else if (enemy.StageNum == 10)
                {
                    MSaver.instance.Achievement("DiceEater_Monkey_2_I");
                }
                else if (enemy.StageNum == 11)
                {
                    MSaver.instance.Achievement("DiceEater_Snake_2_I");
                }
                yield return StartCoroutine(Talk(EConvType.ReasoningLose));
            }
        }
        else
        {
            mainGameLogic.rectUI.GetComponentsInChildren<MVirtualButton>(true).All((x) => { x.enabled = false; return true; });

            mainGameLogic.rectUI.GetComponent<CanvasGroup>().alpha = 0;
            mainGameLogic.OptionAndFastUI.SetActive(false);

            mainGameLogic.thinkingUI.GetComponent<Image>().enabled = false;
            mainGameLogic.thinkingUI.GetComponentInChildren<MLocalText>(true).enabled = false;

            yield return StartCoroutine(mainGameLogic.sethudUI.CloseHudSetUI());

            MSoundManager.Instance.PlayBGM(targetVolumeRatio: 0f);
            yield return answer.Play(false);

            yield return StartCoroutine(Talk(EConvType.Round1Win));
        }

    }

    /// <summary>
    /// Shares the sign and flag logic with the AddCondition commands. It also closes the memo and
    /// sub UI once both flags are set, except in stage 2 after RealizeSkill has played.
    /// </summary>
    public void MapEvent(string command)
    {
        if (command == "AddCondition1_2")
        {
            SearchSculptureThisTime = true;
            var skillSign = enemy.GetSkillCount() % 2 * 2 - 1;

            if (condition3 == -skillSign)
            {
                condition3 = 3;
                condition4 = 3;
            }
            else if (condition3 != 3)
                condition3 = skillSign;

            MSaver.SaveInt($"Chapter{enemy.StageNum}_AddCondition1_3", condition3);
            MSaver.SaveInt($"Chapter{enemy.StageNum}_AddCondition2_3", condition4);
        }

        if (command == "AddCondition2_2")
        {
            SearchSculptureThisTime = true;
            var skillSign = enemy.GetSkillCount() % 2 * 2 - 1;
            if (condition4 == -skillSign)
            {
                condition3 = 3;
                condition4 = 3;
            }
            else if (condition4 != 3)
                condition4 = skillSign;

            MSaver.SaveInt($"Chapter{enemy.StageNum}_AddCondition1_3", condition3);
            MSaver.SaveInt($"Chapter{enemy.StageNum}_AddCondition2_3", condition4);

        }


        // Flags change only before OnlyTrigger reaches 2, so later events keep condition1 and
        // condition2 as they are.
        if (OnlyTrigger < 2)
        {
            if (command == "AddCondition1_2")
            {
                condition1 = true;
            }
            if (command == "AddCondition2_2")
            {
                condition2 = true;
            }
            OnlyTrigger = condition1 && condition2 ? 1 : 0;

        }

        if (OnlyTrigger == 1 && enemy.StageNum == 2 && GetConversationCount(EConvType.RealizeSkill) > 0)
        {
            return;
        }

        if (OnlyTrigger == 1)
        {
            MSubUI.Instance.CloseMemo();
            MSubUI.Instance.CloseUI();
        }

    }

    void Update()
    {
        if (ruleObjOn)
        {
            // Fades at one alpha unit per second of scaled time and clamps to the range 0 to 1.
            ruleObj.alpha += Time.deltaTime;
            if (ruleObj.alpha > 1)
            {
                ruleObj.alpha = 1;
            }
        }
        else
        {
            ruleObj.alpha -= Time.deltaTime;
            if (ruleObj.alpha < 0)
            {
                ruleObj.alpha = 0;
            }
        }

        // Fires OnlyMonkey1 once in stages 1 and 2. Setting 2 stops repeats, while a RealizeSkill
        // already played leaves it at 1 so this check repeats each frame.
        if (OnlyTrigger == 1)
        {
            if (enemy.StageNum == 1 || enemy.StageNum == 2)
            {
                if (GetConversationCount(EConvType.RealizeSkill) < 1)
                {

                    StartCoroutine(Talk(EConvType.OnlyMonkey1));
                    OnlyTrigger = 2;
                }

            }


        }


        // Starts the next line only when none is showing; ShowText sets Istalking to 2 straight
        // away.
        if (messageQ.Count > 0 && Istalking != 2)
        {
            StartCoroutine(ShowText());
        }

        // While lines remain or one is showing, game time is forced to 0 and the barrier blocks
        // input. Otherwise talking is cleared, which ends any Talk waiting on Istalking.
        if (messageQ.Count > 0 || Istalking > 1)
        {
            MTimeSystem.SetForceTimeScale( 0f);
            barrier.gameObject.SetActive(true);
        }

        else
        {
            Istalking = 0;
            MTimeSystem.SetForceTimeScale( 1f);
            barrier.gameObject.SetActive(false);
        }
    }

    public void Select(int i)
    {
        selection = i;
    }

    public void Save()
    {
        MSaver.SaveInt($"Chapter{enemy.StageNum}_OnlyTrigger", OnlyTrigger);

        // Saves every counted type under Chapter{stage}_{TypeName}. condition3 and condition4 are
        // not saved here because the commands save them as they change.
        foreach (KeyValuePair<string, int> pair in conversationCount)
        {
            MSaver.SaveInt($"Chapter{enemy.StageNum}_{pair.Key}", pair.Value);
        }

        MSaver.SaveBool($"Chapter{enemy.StageNum}_AddCondition1_2", condition1);
        MSaver.SaveBool($"Chapter{enemy.StageNum}_AddCondition2_2", condition2);

        MSaver.SaveInt($"Chapter{enemy.StageNum}_SkillActiveCount", enemy.GetSkillCount());
        MSaver.SaveBool($"Chapter{enemy.StageNum}_SkillKnowFlag", skillKnowFlag);
    }

    public void Load()
    {
        condition3 = MSaver.GetInt($"Chapter{enemy.StageNum}_AddCondition1_3");
        condition4 = MSaver.GetInt($"Chapter{enemy.StageNum}_AddCondition2_3");
        OnlyTrigger = MSaver.GetInt($"Chapter{enemy.StageNum}_OnlyTrigger");
        condition1 = MSaver.GetBool($"Chapter{enemy.StageNum}_AddCondition1_2");
        condition2 = MSaver.GetBool($"Chapter{enemy.StageNum}_AddCondition2_2");


        // Fills a count for every enum name, so conversationCount has an entry for each type after
        // Load.
        foreach (System.Object enumValue in System.Enum.GetValues(typeof(EConvType)))
        {
            conversationCount[enumValue.ToString()] = MSaver.GetInt($"Chapter{enemy.StageNum}_{enumValue}");
        }

        enemy.SetSkillActiveCount(MSaver.GetInt($"Chapter{enemy.StageNum}_SkillActiveCount"));

    }





    IEnumerator FreeTalk()
    {
        // An empty free talk list ends the loop for good, because nothing restarts it.
        if (freeTalkConversation.Count == 0) yield break;

        Coroutine freeTalkShow = null;

        // Free talk happens only during card selection or card change. In any other phase this
        // coroutine does nothing and restarts next frame, polling the phase.
        if (MMainGameLogic.currentPhase == EPhase.StartCardSelect || MMainGameLogic.currentPhase == EPhase.CardChange)
        {
            var dtime = 0f;
            var fullTime = UnityEngine.Random.Range(5f, 6f);
            // The waits end early when the phase changes or a conversation starts, so a real talk
            // interrupts free talk.
            while ((MMainGameLogic.currentPhase == EPhase.StartCardSelect || MMainGameLogic.currentPhase == EPhase.CardChange) && Istalking == 0 && dtime < fullTime)
            {
                yield return null;
                dtime += MTimeSystem.DoublescaledDeltaTime;
            }

            if (MMainGameLogic.currentPhase == EPhase.StartCardSelect || MMainGameLogic.currentPhase == EPhase.CardChange)
            {
                if (Istalking == 0)
                {
                    // One random line, shown straight on the free talk widget for up to 10
                    // seconds, bypassing the queue and Istalking.
                    var conv = freeTalkConversation[UnityEngine.Random.Range(0, freeTalkConversation.Count)];

                    if (enemy is MCommonEnemy)
                        (enemy as MCommonEnemy).StartFreeTalking();

                    enemy.freeTalking = true;

                    freeTalkShow = StartCoroutine(freeTalkToastText.ShowText(conv.text[(int)MLocalText.currentLocation], 10f, ClearSprite));
                }
            }

            fullTime = UnityEngine.Random.Range(5f, 7f);
            dtime = 0f;

            while ((MMainGameLogic.currentPhase == EPhase.StartCardSelect || MMainGameLogic.currentPhase == EPhase.CardChange) && Istalking == 0 && dtime < fullTime)
            {
                yield return null;
                dtime += MTimeSystem.DoublescaledDeltaTime;
            }
            // Closes only a line this pass actually opened, and clears the enemy's free-talk state
            // with it.
            if (freeTalkShow != null)
            {
                enemy.freeTalking = false;
                enemy.EndFreeTalking();
                StopCoroutine(freeTalkShow);
                StartCoroutine(freeTalkToastText.CloseBackPlate());
            }

        }


        yield return null;
        // Each cycle starts a fresh coroutine after one frame, which gives a new random wait every
        // time.
        StartCoroutine(FreeTalk());



    }

    public bool isFreetalking()
    {
        return enemy.freeTalking;
    }

    public bool HasPageNumber(int page)
    {
        // Without a book every page counts as present.
        return mbook != null
            ? mbook.HasInfoDataPage(page)
            : true;
    }


    /// <summary>
    /// Empties the queue and marks talking as idle, which also lets any Talk waiting on Istalking
    /// finish.
    /// </summary>
    public void MakeEmptyAndStop()
    {
        messageQ.Clear();
        Istalking = 0;
    }

}
