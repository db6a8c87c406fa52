/*
 * Runs a card-and-dice duel as a chain of coroutine phases. StartPhase stores the phase in the
 * static currentPhase, publishes an event and starts the coroutine whose method name matches the
 * phase, and most phase methods end by calling StartPhase for the next one. A round goes
 * RoundStanby, then for each set SetStanby, CardSelect, EndCardSelect, CardChange, Open1stCard,
 * Open2ndCard and SetOver, repeating until RoundOver and finally GameOver. Fields such as
 * _phaseScore, _currentSet, _continousReverseCard, foxflag and hpDownThisTurn carry results from
 * one phase to the next, and branches on enemy.StageNum change rerolls, dialogue and enemy hp.
 * Update lays out the dice buttons every frame, and Save/Load keep per-chapter progress in MSaver
 * keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MMainGameLogic : EventGetter
{
    /// <summary>
    /// Static, so it is shared by every instance. StartPhase writes it, and Start and CardSelect
    /// also write it directly.
    /// </summary>
    public static EPhase currentPhase;
    [Header("Mode")]
    [SerializeField] public bool modeC2;
    [SerializeField] private MVirtualButton bell;
    [SerializeField] private MTalker talker;
    [SerializeField] public MCameraAnimation cameraAnim;
    [Header("Character")]
    [SerializeField] public MPlayer player;
    [SerializeField] public MEnemy enemy;
    [Header("Dice")]
    [SerializeField] private Transform diceSelectionField;
    [SerializeField] private Transform diceHiddenField;
    [SerializeField] private MPhysDice physDiceMine;
    [SerializeField] private MPhysDice physDiceEnemy;
    /// <summary>
    /// A reusable pool of buttons. Each selection screen fills index i from 0 upward, and Update
    /// places whichever buttons are parented under diceSelectionField.
    /// </summary>
    [SerializeField] private MDiceButtonAddOn[] diceButton;
    [SerializeField] private RectTransform diceCanvasRectengular;
    /// <summary>
    /// Pairs a dice type with a label canvas group. Update shows the label under every visible
    /// button of that type, and several labels may share one type.
    /// </summary>
    [SerializeField] private List<DiceDictionary> diceContextDict;
    [SerializeField] private GameObject diceFade;
    [Header("UI")]
    [SerializeField] public GameObject rectUI;
    [SerializeField] public MSetHudUI sethudUI;
    [SerializeField] public GameObject OptionAndFastUI;
    [SerializeField] public GameObject thinkingUI;
    [SerializeField] private MHudUI hudUI;
    [SerializeField] private MManaSign manaSign;
    [SerializeField] private CanvasGroup slowFade;
    [SerializeField] private CanvasGroup fasterModeUI;
    [Header("Other")]
    [SerializeField] protected Renderer tableRenderer;
    [SerializeField] private GameObject barrier;
    [SerializeField] private CanvasGroup tutorial2cg;
    [SerializeField] private AnswerAnimatorUI answerAnim;
    [SerializeField] private MManaStaff manaStaffButton;
    [SerializeField] public bool isToEnd;

    /// <summary>
    /// Set only by DiceRoll. ResultCard and SetOver clear it before a roll, so a null value means
    /// no tie-break roll has been decided yet.
    /// </summary>
    private MCharacter _currentDiceWinner;
    private Sprite[] _diceButtonSpr;
    /// <summary>
    /// The mana type currently shown in stage 5. SeeMana disables it and moves to a different type.
    /// </summary>
    private MEnemy.EManaType currentManatype = MEnemy.EManaType.Mask;
    /// <summary>
    /// Lets other code read whether the enemy's skill fired in the current set. SetStanby clears it
    /// at the start of each set.
    /// </summary>
    static public bool SkillUsedThisSet { get { return _skillUsedThisSet; } }
    public int CurrentRound { get => _currentRound; }
    public int RoundScore { get => _roundScore; }

    /// <summary>
    /// Makes the second tutorial panel appear at most once for the lifetime of this component.
    /// </summary>
    private bool tutorialChecked = false;
    /// <summary>
    /// A "PushEmpty" message releases the player's pressed card. A null message gives a null
    /// RawMessage, which fails the comparison, so nothing happens.
    /// </summary>
    public override void Call(CustomMessage message)
    {
        if (message?.RawMessage == "PushEmpty")
        {
            player.GetHand().UnPressCard();
        }
    }

    /// <summary>
    /// The net result of the two card duels in a set: ResultCard adds 1 per player win and
    /// subtracts 1 per loss. The only possible sums are -2, 0 and +2, and SetOver rolls dice only
    /// on 0.
    /// </summary>
    private int _phaseScore = 0;
    private int _currentRound = 0;
    private static bool _skillUsedThisSet = false;

    /// <summary>
    /// Event names sent through publisher.CallEvent at the start of the matching phases.
    /// </summary>
    protected const string Call_StartPhase = "StartPhase";
    protected const string Call_RoundStanby = "RoundStanby";
    protected const string Call_SetStanby = "SetStanby";
    protected const string Call_CardSelect = "CardSelect";
    protected const string Call_CardChange = "CardChange";
    protected const string Call_Open1stCard = "Open1stCard";
    protected const string Call_Open2ndCard = "Open2ndCard";
    protected const string Call_DiceRoll = "DiceRoll";
    /// <summary>
    /// Counts stage 4 sets in which the player beat both enemy cards while the skill was active.
    /// Above 2, DiceRoll rerolls in the player's favour. It is saved per chapter.
    /// </summary>
    int RealizedWolf = 0;
    
    /// <summary>
    /// Shader property names on the table material. _VisibleMark switches the hover mark on or off,
    /// and _Mark_X/_Mark_Y place it.
    /// </summary>
    protected const string Material_Table = "_VisibleMark";
    protected const string Material_TableX = "_Mark_X";
    protected const string Material_TableY = "_Mark_Y";

    private const float Time_Short = 0.5f;
    private const float Time_Medium = 1f;
    private const float Time_Long = 3f;
    /// <summary>
    /// Set in Open1stCard for stage 1 when both player cards differ from what the enemy recorded.
    /// While it is set, DiceRoll rerolls. SetStanby clears it.
    /// </summary>
    bool onlyMonkeyTrick = false;
    /// <summary>
    /// Loaded from the save. RoundStanby uses it to turn the stage 2 mana particle back on in later
    /// rounds.
    /// </summary>
    bool manaIsOnTheRound = false;

    /// <summary>
    /// Limits enemy hp loss to one per set. SetStanby clears it, and the RealizeSkill step sets it
    /// so that the reveal set costs no hp.
    /// </summary>
    bool hpDownThisTurn = false;

    [Serializable]
    struct VirtualDictionary
    {
        public string key;
        public MVirtualButton Value;
    }

    /// <summary>
    /// Serializable so that diceContextDict can be edited in the inspector as a list of type/label
    /// pairs.
    /// </summary>
    [Serializable]
    struct DiceDictionary
    {
        public MDice.EDiceType key;
        public CanvasGroup Value;
    }


    /// <summary>
    /// Writing SpecialDice1 and SpecialDice2 as true on every start means those two types are
    /// always offered in RoundStanby. Load must run before anything reads round, hp or skill state.
    /// </summary>
    private void Start()
    {
       
        MSaver.SaveBool("SpecialDice1", true);
        MSaver.SaveBool("SpecialDice2", true);
        Load();
        currentPhase = EPhase.RoundStanby;
        tableRenderer.material.SetFloat(Material_Table, 0);
    }
    /// <summary>
    /// Stage 2 state. Open1stCard sets it to 2 or 0, ResultCard raises 2 to 3 after the
    /// RealizeSkill2 talk, and DiceRoll rerolls while it is 2 or 3.
    /// </summary>
    int foxflag = 0;
    /// <summary>
    /// Set in Open1stCard when both player cards match the enemy's recorded types.
    /// </summary>
    bool isAllcorrect = false;
    /// <summary>
    /// Runs every frame. It places each dice button on a one- or two-row grid inside the selection
    /// field and pins the matching type labels below the visible buttons.
    /// </summary>
    public void Update()
    {
        // The fast-mode indicator becomes fully opaque once Time.timeScale is more than 10% above
        // the configured scale.
        if (Time.timeScale > MSettingApplier.timeScale * 1.1f)
        {
            fasterModeUI.alpha = 1;
        }
        else
        {
            fasterModeUI.alpha = 0.3f;
        }

        // Hides every label first. The loop below shows again only the labels matched to a visible
        // button this frame.
        foreach (var item in diceContextDict)
        {
            item.Value.alpha = 0;
        }

        // Records which label indices of each type are already used this frame, so that two
        // buttons of the same type take two different labels.
        Dictionary<MDice.EDiceType, List<int>> typeOnScreenIdx = new Dictionary<MDice.EDiceType, List<int>>();

        // Keys cover enum values 0 to 12. The indexing at the label step expects every button's
        // type to be among them.
        for (int i = 0; i < 13; i++)
        {
            typeOnScreenIdx[(MDice.EDiceType)i] = new List<int>();
        }

        for (int i = 0; i < diceButton.Length; i++)
        {
            Vector3 targetPos = diceButton[i].transform.localPosition;

            // Buttons in the selection field go to grid cells. Hidden buttons slide toward the
            // origin of their own parent.
            if (diceButton[i].transform.parent == diceSelectionField)
            {
                float X = 0;
                float Y = 0;
                // width is the number of columns. Up to 6 children fit in one row. Above 6 they
                // split into two rows of (n + 1) / 2 columns, so 7 children give 4 columns.
                var width = diceSelectionField.transform.childCount;

                if (diceSelectionField.transform.childCount > 6)
                {
                    width = (diceSelectionField.transform.childCount + 1) / 2;
                }

                // The integer division gives 0 for a single row and 1 for two rows. Each row index
                // then subtracts 2.4. With 7 children: row 0 gives 7/5 = 1, and row 1 gives 1 -
                // 2.4 = -1.4.
                float sectionby2 = diceSelectionField.transform.childCount / (width + 1) - 2.4f * (diceButton[i].transform.GetSiblingIndex() / width);

                // Half the span of the current row, used to centre it. Five buttons in one row
                // give 2, so X runs from -2 to 2. With 7 buttons the top row gives 1.5 and the
                // bottom row of 3 gives (7 - 4 - 1) / 2 = 1.
                float scaleDice = 0;
                if (diceSelectionField.transform.childCount <= 6)
                {
                    scaleDice = (diceSelectionField.transform.childCount - 1f) / 2f;
                }
                else
                {
                    if (sectionby2 > 0)
                    {
                        scaleDice = (width - 1) / 2f;
                    }
                    else
                    {
                        scaleDice = ((float)diceSelectionField.transform.childCount - (float)width - 1) / 2f;
                    }
                }

                X = diceButton[i].transform.GetSiblingIndex() % (float)width - scaleDice;

                // A single row (section value of about 0) sits at Y 0.4. Two rows sit at 1 + 0.8 =
                // 1.8 and -1.4 + 0.8 = -0.6.
                if (sectionby2 < 0.01f && sectionby2 > -0.01f)
                {
                    Y = sectionby2 + 0.4f;
                }
                else
                {
                    Y = sectionby2 + 0.8f;
                }

                // Moves at 10 units per second of MTimeSystem's scaled delta, so buttons slide
                // into new cells instead of jumping.
                targetPos = Vector3.MoveTowards(targetPos, new Vector3(X, Y, 0), 10 * MTimeSystem.scaledDeltaTime);
            }
            else
            {
                targetPos = Vector3.MoveTowards(targetPos, new Vector3(0, 0, 0), 10 * MTimeSystem.scaledDeltaTime);
            }

            diceButton[i].transform.localPosition = targetPos;

            // add is the first label of this type and count is the total number of labels for it.
            // The inner loop takes the first index for this type that is not yet in
            // typeOnScreenIdx.
            int add = diceContextDict.FindIndex(x => x.key == diceButton[i].Type);

            int count = diceContextDict.FindAll(x => x.key == diceButton[i].Type).Count;

            if (add != -1 && count != typeOnScreenIdx.Count)
            {
                for (int j = 0; j < count; j++)
                {
                    if (!typeOnScreenIdx[diceButton[i].Type].Contains(j))
                    {
                        var data = diceContextDict.FindAll(x => x.key == diceButton[i].Type)[j];
                        // Looks the label up again by GameObject name across the whole list before
                        // placing it.
                        var checkadd = diceContextDict.FindIndex(x => x.Value.name == data.Value.name);

                        if (checkadd != -1)
                        {

                            // Projects the button's world position to the screen, then back onto
                            // the dice canvas plane, so the label lands at the button.
                            var screenpos = RectTransformUtility.WorldToScreenPoint(Camera.main, diceButton[i].transform.position);
                            RectTransformUtility.ScreenPointToWorldPointInRectangle(diceCanvasRectengular, screenpos, Camera.main, out Vector3 pos);

                            data.Value.transform.position = pos;
                            // 16:9 divided by the camera aspect, clamped to at least 1. At 4:3
                            // this is about 1.33, so the label drops 230 × 1.33 ≈ 307 units. Wider
                            // screens keep the 230 offset.
                            var aspectMath = 1.7777778f / Camera.main.aspect;
                            aspectMath = aspectMath < 1 ? 1 : aspectMath;

                            data.Value.transform.localPosition -= Vector3.up * 230 * aspectMath;

                            data.Value.alpha = 1;

                            typeOnScreenIdx[diceButton[i].Type].Add(j);

                            break;
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// The mana staff collider stays off until set 1 of CardSelect. Round 0 plays the opening. A
    /// resumed round above 0 fades the enemy in and goes straight to RoundStanby.
    /// </summary>
    public void StartLogic()
    {
        if (manaStaffButton != null)
        {
            manaStaffButton.GetComponent<MVirtualButton>().SetColliderAble(false);
        }

        GetComponentInParent<MRaycastObserver>().cursor.GetComponent<Image>().color = Color.white;
        enemy.currentRound = _currentRound;

        if (_currentRound == 0)
        {
            StartCoroutine(Opening());
            return;
        }
        StartCoroutine(enemy.FadeInChar());
        StartPhase(EPhase.RoundStanby);
    }

    /// <summary>
    /// Plays the opening whatever the current round is.
    /// </summary>
    public void StartLogicEnd()
    {
        StartCoroutine(Opening());
    }

    /// <summary>
    /// StartCoroutine with a string looks up a method by name. Each EPhase value that is started
    /// here therefore needs a coroutine with exactly that name, for example EPhase.SetOver runs
    /// SetOver().
    /// </summary>
    private void StartPhase(EPhase phase)
    {
        currentPhase = phase;
        publisher.CallEvent(Call_StartPhase);
        StartCoroutine(phase.ToString());
    }

    /// <summary>
    /// Waits for the talker's opening, which runs on the enemy's coroutine runner. It then starts
    /// RoundStanby without waiting for it, and 3 scaled seconds later hides the physical dice.
    /// </summary>
    protected virtual IEnumerator Opening()
    {
        yield return enemy.StartCoroutine(talker.Opening());
        StartPhase(EPhase.RoundStanby);

        yield return MTimeSystem.WaitForScaleTime(3f);

        physDiceMine.gameObject.SetActive(false);
        physDiceEnemy.gameObject.SetActive(false);
    }
    /// <summary>
    /// Resets hands, decks and pockets, lets the player pick special dice, adds basic dice, then
    /// moves on to the first set.
    /// </summary>
    protected virtual IEnumerator RoundStanby()
    {
        enemy.SetCheckCount();
        publisher.CallEvent(Call_RoundStanby);

        // Shows the hand cards again that RoundOver deactivated.
        foreach (var handSlot in player.GetHand().AllHandSlots())
        {
            handSlot.GetCard().gameObject.SetActive(true);
        }

        foreach (var handSlot in enemy.GetHand().AllHandSlots())
        {
            handSlot.GetCard().gameObject.SetActive(true);
        }
        // Empties both field slots on each side before drawing new cards.
        player.GetSlot(0).SetDump();
        player.GetSlot(1).SetDump();
        enemy.GetSlot(0).SetDump();
        enemy.GetSlot(1).SetDump();
        player.GetCard();
        player.CardShuffle();
        enemy.GetCard();
        enemy.CardShuffle();
        player.ReNewPocket();
        enemy.ReNewPocket();
        player.SetWasFront(false);
        // Save runs before _currentRound is incremented, so the saved round is the number of
        // rounds already started. If round 1 ends, the save stores 1. On reload, StartLogic sees
        // 1, skips the opening and this method raises it to 2.
        _currentSet = 0;
        Save();
        talker.Save();

        _currentRound++;
        // After the increment the first test holds for any non-negative saved round, so enemy data
        // opens in every round above stage 1, and in stage 1 from round 2 on.
        if (_currentRound >= 0 && enemy.StageNum > 1)
        {
            talker.OpenEnemyData();
        }
        else if (_currentRound > 1 && enemy.StageNum == 1)
        {
            talker.OpenEnemyData();
        }

        // Restores the stage 2 mana particle from the saved flag in every round after the first.
        if (enemy.StageNum == 2 && _currentRound > 1 && manaIsOnTheRound)
        {
            enemy.ManaParticle.ActiveMana(true);
        }

        enemy.currentRound = _currentRound;

        yield return hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Round, new HudUIMessageData(_currentRound, "Round_Sub_Start", 2f)));

        diceFade.SetActive(true);
        // Keeps the banner coroutine so that it can be awaited after the dice list is built,
        // letting the two steps overlap.
        var talk = hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Choice, new HudUIMessageData("", "Choice_Main_Special", 1.5f)));
        MTimeSystem.SetForceTimeScale(1f);

        barrier.SetActive(false);

        // Builds the offer from the SpecialDice1 to SpecialDice12 flags. Because Start writes
        // flags 1 and 2, at least those two types are included. The count must not exceed
        // diceButton.Length.
        List<MDice.EDiceType> dices = new List<MDice.EDiceType>();

        for (int i = 1; i < 13; i++)
        {
            if (MSaver.GetBool("SpecialDice" + i, false))
            {
                dices.Add((MDice.EDiceType)i);
            }

        }
        yield return talk;

        for (int i = 0; i < dices.Count; i++)
        {
            SetClickableDice(i, dices[i], player);
            ShowClickableDice(i);
            diceButton[i].GetComponentInChildren<MVirtualButton>().enabled = true;
        }

        player.StartSpecialDiceSelection(player);
        enemy.StartSpecialDiceSelection(enemy);

        // Holds the forced time scale at 0 while WaitUntil polls each frame for the choice.
        MTimeSystem.SetForceTimeScale(0);

        // Two or more offered dice need two picks, exactly one offered die needs one pick, and
        // none skips the wait.
        if (dices.Count > 1)
        {
            yield return new WaitUntil(() => player.IsTwoDiceSelected());
        }
        else if(dices.Count == 1)
        {
            yield return new WaitUntil(() => player.IsOneDiceSelected());
        }

        // Disables every button so that no further clicks register after the pick.
        for (int i = 0; i < diceButton.Length; i++)
        {
            diceButton[i].GetComponentInChildren<MVirtualButton>().enabled = false;
        }

        diceFade.SetActive(false);
        MTimeSystem.SetForceTimeScale(1f);

        yield return MTimeSystem.WaitForScaleTime(0.5f);
        player.AddBasicDices();
        enemy.AddBasicDices();

        diceSelectionField.gameObject.SetActive(true);
        // Hides all buttons by reparenting them, which also takes them out of Update's grid
        // layout.
        for (int i = 0; i < diceButton.Length; i++)
        {
            HideClickableDice(i);
        }

        player.StartDiceInitialize();
        enemy.StartDiceInitialize();

        sethudUI.ChangeSet(1);
        
        OptionAndFastUI.SetActive(true);
        yield return sethudUI.OpenHudSetUI();

        talker.CloseTempUI();

        StartPhase(EPhase.SetStanby);
    }

    /// <summary>
    /// Fills buttons 0 and 1 with dice types 1 and 2 for the player and shows them.
    /// </summary>
    public void ShowTwoDice()
    {
        for (int i = 0; i < 2; i++)
        {
            SetClickableDice(i, (MDice.EDiceType)(i + 1), player);
            ShowClickableDice(i);
        }
    }

    public void HideTwoDice()
    {
        for (int i = 0; i < 2; i++)
        {
            HideClickableDice(i);
        }
    }

    /// <summary>
    /// Passes the enum value as an int and hides only the clicked button, so the other offers stay
    /// visible for the second pick.
    /// </summary>
    public void SelectSpecialDice(MDiceButtonAddOn diceButton)
    {
        player.SelectSpecialDiceType((int)diceButton.Type);
        HideClickableDice(diceButton);
    }

    /// <summary>
    /// Stage 4 counter, reset to 2 in each set. Each player card win after RealizeSkill subtracts
    /// 1, and the enemy loses hp once it falls below 1, which is on the second such win.
    /// </summary>
    private int internalHP = 2;

    /// <summary>
    /// Starts a set. It clears per-set state, refills decks if a hand ran out, records the cards in
    /// hand and lets stage 4 try its skill before card selection.
    /// </summary>
    protected virtual IEnumerator SetStanby()
    {
        hpDownThisTurn = false;
        internalHP = 2;
        // Either frame may be unassigned, and the memo is set only when both exist.
        if (player.frame0 != null && player.frame1 != null)
        {
        player.frame0.SetMemoData("MapFrame");
        player.frame1.SetMemoData("MapFrame");
        }
        onlyMonkeyTrick = false;

        // Incremented before anything reads it, so the first set of a round is 1.
        _currentSet++;

        talker.ResetFoxCondition();
        publisher.CallEvent(Call_SetStanby);
        _skillUsedThisSet = false;
        _phaseScore = 0;
        player.GetSlot(0).SetDump();
        player.GetSlot(1).SetDump();
        enemy.GetSlot(0).SetDump();
        enemy.GetSlot(1).SetDump();
        // Decks are redrawn only when one side has no cards left.
        if (player.IsEmptyHand() || enemy.IsEmptyHand())
        {
            player.GetCard();
            player.CardShuffle();
            enemy.GetCard();
            enemy.CardShuffle();
        }

        // A fresh snapshot of the cards each side holds at the start of this set.
        player.playerHadThisTurn = new List<MHandCard>();

        foreach (MHandSlot item in player.GetHand().ActiveHandSlots())
        {
            player.playerHadThisTurn.Add(item.GetCard());
        }


        enemy.playerHadThisTurn =new List<MHandCard>();

        foreach (MHandSlot item in enemy.GetHand().ActiveHandSlots())
        {
            enemy.playerHadThisTurn.Add(item.GetCard());
        }

        enemy.SetStanby();
        yield return hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Wave, new HudUIMessageData("Wave_Main_CardSelect", MLanguageKey.HudUIs.SetMessage(_currentSet), 1f)));

        // In modeC2 the enemy must be an MCommonEnemy, because the as cast gives null otherwise.
        if (modeC2)
        {
            enemy.NoteClear();
            yield return StartCoroutine((enemy as MCommonEnemy).SetReadyStage());
        }

        // Stage 4 decides its skill at the start of the set. The first use plays UseSkill once
        // while the enemy is alive, and later uses only light the mana particle.
        if (enemy.StageNum == 4)
        {
            enemy.NoteClear();
            _skillUsedThisSet = enemy.SkillCheckAndUse(_currentSet, player);
            if (_skillUsedThisSet)
            {
                if (talker.GetConversationCount(EConvType.UseSkill) < 1 && enemy.hp > 0)
                {
                    yield return StartCoroutine(talker.Talk(EConvType.UseSkill));
                }
                else
                {
                    enemy.ManaParticle.ActiveMana(true);
                }
            }
        }
        StartPhase(EPhase.CardSelect);
    }

    /// <summary>
    /// Lets the player place cards, waits for tutorial panels, then runs the thinking indicator
    /// until the bell is rung.
    /// </summary>
    protected virtual IEnumerator CardSelect()
    {
        talker.ResetFoxCondition();
        // All stops at the first false, so the lambda must return true for every button. The value
        // of the assignment x.enabled = true is true, so every button is enabled.
        rectUI.GetComponentsInChildren<MVirtualButton>(true).All(x => x.enabled = true);
        rectUI.GetComponent<CanvasGroup>().alpha = 1;

        sethudUI.ChangeSet(_currentSet);

        publisher.CallEvent(Call_CardSelect);
        player.GetHand().SetHidden(false);
        // Overwrites the phase without starting a coroutine or publishing an event.
        currentPhase = EPhase.StartCardSelect;

        // The mana staff can be clicked only in the first set of a round.
        if (_currentSet == 1 && manaStaffButton != null)
        {
            manaStaffButton.GetComponent<MVirtualButton>().SetColliderAble(true);
        }

        // The second tutorial appears once, in round 2 of stage 1 or in any round of stages 7 and
        // 8. Alpha rises by deltaTime per frame, so the fade takes about one second.
        if (_currentRound == 2 && enemy.StageNum == 1 && tutorialChecked == false)
        {
            tutorial2cg.alpha = 0;
            tutorial2cg.gameObject.SetActive(true);
            while (tutorial2cg.alpha < 1)
            {
                yield return null;
                tutorial2cg.alpha += Time.deltaTime;
            }
            tutorialChecked = true;
            tutorial2cg.alpha = 1;
            tutorial2cg.GetComponent<MVirtualButton>().enabled = true;
        }
        else if ((enemy.StageNum == 7 || enemy.StageNum == 8) && tutorialChecked == false)
        {
            tutorial2cg.alpha = 0;
            tutorial2cg.gameObject.SetActive(true);

            while (tutorial2cg.alpha < 1)
            {
                yield return null;
                tutorial2cg.alpha += Time.deltaTime;
            }

            tutorialChecked = true;
            tutorial2cg.alpha = 1;
            tutorial2cg.GetComponent<MVirtualButton>().enabled = true;
        }

        // Waits until the panel is deactivated elsewhere, then does the same for the first
        // tutorial panel.
        while (tutorial2cg.gameObject.activeSelf)
        {
            yield return null;
        }

        while (talker.tutorial1cg.gameObject.activeSelf)
        {
            yield return null;
        }

        // Cleared here so that a bell press from an earlier phase cannot end this wait at once.
        _bellClicked = false;
        thinkingUI.SetActive(true);
        var uiImage = thinkingUI.GetComponent<CanvasGroup>();


        // Fades in at 4 per second up to 0.3, which takes about 0.075 seconds. Any overshoot is
        // clamped back to 0.3.
        while (uiImage.alpha < 0.3f)
        {
            yield return null;
            uiImage.alpha += 4 * Time.deltaTime;
        }

        if (uiImage.alpha > 0.3f) uiImage.alpha = 0.3f;

        var anim = thinkingUI.GetComponent<Animator>();
        anim.enabled = true;
        // Play(0, 0, 0) restarts the first state of layer 0, and Update(0) applies its first frame
        // at once.
        anim.Play(0, 0, 0);
        anim.Update(0);

        // While the talker is speaking, the indicator stops and fades out. After the talk it fades
        // back to 0.3, then restarts the animation. The bell shows only while both field slots are
        // full.
        while (!_bellClicked)
        {
            if (talker.Istalking != 0)
            {
                anim.enabled = false;
                uiImage.alpha -= 4 * Time.deltaTime;
                if (uiImage.alpha < 0) uiImage.alpha = 0;
            }
            else if (uiImage.alpha + Time.deltaTime < 0.3f && anim.enabled == false)
            {
                uiImage.alpha += 4 * Time.deltaTime;
            }
            else if (anim.enabled == false)
            {
                anim.enabled = true;
                anim.Play(0, 0, 0);
                anim.Update(0);
            }

            bell.gameObject.SetActive(player.IsFullSlot());
            yield return null;
        }
        anim.enabled = false;

        // Hides the hand and releases any pressed card before the reveal phase.
        player.GetHand().SetHidden(true);
        player.GetHand().UnPressCard();
        StartPhase(EPhase.EndCardSelect);
    }

    /// <summary>
    /// Remembers whether the staff button was enabled and disables it during the reveal. It is
    /// restored just before CardChange starts.
    /// </summary>
    protected virtual IEnumerator EndCardSelect()
    {
        var staffButtonEnabled = false;
        if (manaStaffButton != null)
        {
            staffButtonEnabled = manaStaffButton.GetComponent<MVirtualButton>().enabled;
            manaStaffButton.GetComponent<MVirtualButton>().enabled = false;
        }

        if (enemy.StageNum == 4)
        {
            enemy.ManaParticle.ActiveMana(false);
        }

        cameraAnim.OnAnimation(ECameraAnimType.Table, 0.6f);
        var uiImage = thinkingUI.GetComponent<CanvasGroup>();

        // Fades the indicator out at 4 per second and clamps it to 0 before deactivating it.
        while (uiImage.alpha > 0)
        {
            yield return null;
            uiImage.alpha -= 4 * Time.deltaTime;
        }

        if (uiImage.alpha < 0) uiImage.alpha = 0;

        thinkingUI.SetActive(false);
        yield return MTimeSystem.WaitForScaleTime(0.5f);


        // Puts the player's two cards on the table as objects with opaque materials.
        player.GetSlot(0).SetCardObject();
        player.GetSlot(1).SetCardObject();
        player.GetSlot(0).GetCardData().SetAlphaMaterial(false);
        player.GetSlot(1).GetCardData().SetAlphaMaterial(false);

        yield return MTimeSystem.WaitForScaleTime(1f);

        // In modeC2 the enemy's own stage places its cards. Otherwise PutCardToSlot gets the skill
        // flag only in stage 4.
        if (modeC2)
        {
            yield return StartCoroutine((enemy as MCommonEnemy).CardReadyStage());
        }
        else
        {
            if (enemy.StageNum == 4)
            {
                enemy.PutCardToSlot(player, _skillUsedThisSet);
            }
            else
            {
                enemy.PutCardToSlot(player, false);
            }

            yield return MTimeSystem.WaitForScaleTime(0.5f);

            // Stage 2 checks its skill after the enemy has placed cards, unlike stage 4, which
            // checks in SetStanby.
            if (enemy.StageNum == 2)
            {
                _skillUsedThisSet = enemy.SkillCheckAndUse(_currentSet, player);
            }

            // Plays the first SeeTheMana talk automatically when the stage 2 mana is active and
            // the mana sign reports sight.
            if (enemy.StageNum == 2 && talker.GetConversationCount(EConvType.SeeTheMana) == 0 && enemy.ManaParticle.isActive && manaSign.GetSight())
            {
                SeeMana();
            }

            enemy.ChangeOrNot(player);
        }
        yield return MTimeSystem.WaitForScaleTime(0.5f);
        yield return hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Wave, new HudUIMessageData("Wave_Main_CardChange", MLanguageKey.HudUIs.SetMessage(_currentSet), 1f)));
        publisher.CallEvent(Call_CardChange);

        yield return MTimeSystem.WaitForScaleTime(0.5f);
        _bellClicked = false;
        if (manaStaffButton != null)
        {
            manaStaffButton.GetComponent<MVirtualButton>().enabled = staffButtonEnabled;
        }

        StartPhase(EPhase.CardChange);
    }
    /// <summary>
    /// Set by BellNext. Each wait loop clears it before polling.
    /// </summary>
    bool _bellClicked = false;

    /// <summary>
    /// The bell's action. It also hides the bell and turns off the table hover mark.
    /// </summary>
    public void BellNext()
    {
        _bellClicked = true;
        bell.gameObject.SetActive(false);
        tableRenderer.material.SetFloat(Material_Table, 0);
    }

    /// <summary>
    /// Shows the bell at once. EndCardSelect cleared the flag, so only a new press ends this wait.
    /// </summary>
    protected virtual IEnumerator CardChange()
    {
        talker.ResetFoxCondition();
        bell.gameObject.SetActive(true);
        cameraAnim.OnAnimation(ECameraAnimType.Table, 0.6f);
        while (!_bellClicked)
        {
            yield return null;
        }
        // This lambda returns true explicitly, so All disables every button.
        rectUI.GetComponentsInChildren<MVirtualButton>(true).All(x => { x.enabled = false; return true; });
        rectUI.GetComponent<CanvasGroup>().alpha = 0;
        
        // Opening either slot marks the player as having shown a card. Open1stCard then makes the
        // enemy open too.
        if (player.GetLeftSlotOpened() || player.GetRightSlotOpened())
        {
            player.SetWasFront(true);
        }
        manaSign?.SetEyeOff();
        StartPhase(EPhase.Open1stCard);
    }

    /// <summary>
    /// The player's left card type, recorded by ResultCard for the first duel.
    /// </summary>
    ECardType firstPlayerCard;

    /// <summary>
    /// The enemy's dice count taken at the start of the reveal.
    /// </summary>
    int diceCount = 0;
    protected virtual IEnumerator Open1stCard()
    {
        diceCount = enemy.GetPocket().GetDiceCount();
        publisher.CallEvent(Call_Open1stCard);
        yield return MTimeSystem.WaitForScaleTime(0.5f);


        // Read before the enemy's change step runs.
        bool isOpened = player.GetSlot(0).GetWasFront();

        if (modeC2)
        {
            yield return StartCoroutine((enemy as MCommonEnemy).CardChangeStage());
        }
        else
        {
            if (player.GetWasFront())
            {
                enemy.Open();
                yield return MTimeSystem.WaitForScaleTime(0.5f);
            }

            enemy.ChangeOrNot(player);
        }
        yield return MTimeSystem.WaitForScaleTime(0.5f);

        // Card type a beats b when a == (b + 1) % 3, as ResultCard tests. Stage 1 counts rounds
        // where both cards differ from the enemy's record and a chapter mana value is saved, up to
        // 2. Stage 2 and stage 4 jump to 2 on their own conditions. Below 300 anything else resets
        // the counter, but the 400, 500 and 600 markers are kept.
        if (enemy.StageNum == 1 && _currentRound > 1 && enemy.playerSlot0Type != player.GetSlot(0).GetCardData().GetCardType() && enemy.playerSlot1Type != player.GetSlot(1).GetCardData().GetCardType() && MSaver.GetString($"Chapter{enemy.StageNum}_Mana", "???") != "???")
        {
            onlyMonkeyTrick = true;
            _continousReverseCard++;
            if (_continousReverseCard > 2)
            {
                _continousReverseCard = 2;
            }
        }
        else if (enemy.StageNum == 2 && _skillUsedThisSet && (enemy.playerSlot0Type != player.GetLeftCard().GetCardType() || enemy.playerSlot1Type != player.GetRightCard().GetCardType()) && talker.HasPageNumber(3) && talker.SearchSculptureThisTime)
        {
            _continousReverseCard = 2;
        }
        else if (enemy.StageNum == 4 && enemy.IsNoteChecked() && _skillUsedThisSet && player.GetSlot(0).GetCardData().GetCardType() == (ECardType)(((int)enemy.GetSlot(1).GetCardData().GetCardType() + 1) % 3) && player.GetSlot(1).GetCardData().GetCardType() == (ECardType)(((int)enemy.GetSlot(0).GetCardData().GetCardType() + 1) % 3))
        {
            RealizedWolf++;
            _continousReverseCard = 2;
        }
        else if (_continousReverseCard < 300)
        {
            _continousReverseCard = 0;
        }

        // foxflag becomes 2 only when the stage 2 skill was used, a card differs from the enemy's
        // record, RealizeSkill has been heard and page 3 is held. Otherwise it is 0.
        if(enemy.StageNum == 2 && _skillUsedThisSet && (enemy.playerSlot0Type != player.GetLeftCard().GetCardType() || enemy.playerSlot1Type != player.GetRightCard().GetCardType()) && talker.GetConvCount(EConvType.RealizeSkill) > 0 && talker.HasPageNumber(3))
        {
            foxflag = 2;
        }
        else
        {
            foxflag = 0;
        }
        yield return hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Wave, new HudUIMessageData("Wave_Main_CardOpen", MLanguageKey.HudUIs.SetMessage(_currentSet), 1f)));
        isAllcorrect = enemy.playerSlot0Type == player.GetLeftCard().GetCardType() && enemy.playerSlot1Type == player.GetRightCard().GetCardType();

        // Slots face each other crosswise, so player slot i meets enemy slot 1 - i.
        ECardType playerCardType = player.GetLeftCard().GetCardType();
        ECardType enemyCardType = enemy.GetRightCard().GetCardType();
        cameraAnim.OnAnimation(ECameraAnimType.LeftField, 0.3f);
        yield return ResultCard(playerCardType, enemyCardType, 0, isOpened);
        // ResultCard may already have started RoundOver because a pocket is full. Stopping here
        // avoids starting a second phase.
        if (player.IsDiceMax() || enemy.IsDiceMax()) //둘 중 하나라도 주사위가 가득 차면 끝낸다.
        {
            yield break;
        }

        StartPhase(EPhase.Open2ndCard);
    }
    /// <summary>
    /// The right-hand duel, with the same early stop as the first duel.
    /// </summary>
    protected virtual IEnumerator Open2ndCard()
    {
        publisher.CallEvent(Call_Open2ndCard);
        bool isOpened = player.GetSlot(1).GetWasFront();
        ECardType playerCardType = player.GetRightCard().GetCardType();
        ECardType enemyCardType = enemy.GetLeftCard().GetCardType();
        cameraAnim.OnAnimation(ECameraAnimType.RightField, 0.3f);

        yield return ResultCard(playerCardType, enemyCardType, 1, isOpened);
        if (player.IsDiceMax() || enemy.IsDiceMax()) //둘 중 하나라도 주사위가 가득 차면 끝낸다.
        {
            yield break;
        }

        StartPhase(EPhase.SetOver);
    }

    /// <summary>
    /// A split set (_phaseScore 0) is settled by a dice roll. Otherwise the player wins only at +2.
    /// The winner takes a die from the loser, and then the next phase is chosen.
    /// </summary>
    protected virtual IEnumerator SetOver()
    {
        bool scoreIsDecided = _phaseScore != 0;
        //대결
        bool isPlayerWin = _phaseScore > 1;
        _currentDiceWinner = null;
        if (!scoreIsDecided)
        {
            yield return StartCoroutine(DiceRoll("DiceRoll_Sub_BothPoint"));
            isPlayerWin = _currentDiceWinner == player;
        }

        cameraAnim.OnAnimation(ECameraAnimType.Idle, 0.5f);
        yield return hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Wave, new HudUIMessageData(MLanguageKey.HudUIs.WinnerMessage(isPlayerWin), MLanguageKey.HudUIs.SetMessage(_currentSet), 1.5f)));

        // Stage 2 plays KnowBut when the mana has been seen, no skill fired, no sculpture was
        // searched this time and a card changed.
        if (talker.GetConversationCount(EConvType.SeeTheMana) > 0 && !_skillUsedThisSet && !talker.SearchSculptureThisTime && MTalker.changeCardFlag && enemy.StageNum == 2 && enemy.hp > 0)
        {
            yield return talker.Talk(EConvType.KnowBut);
        }

        if (isPlayerWin)
        {
            yield return EarnDice("Choice_Sub_SetWin");
        }

        else
        {
            //아무지 핸드 덱에서 제거하고, 그 핸드의 주사위를 통해 DiceType 구하기. (가시성을 위해 구현.)
            MDice playerDice = player.PutOutDice(enemy);
            enemy.AddDice(playerDice);
            // Losing the crow die in stage 3 plays one of two lines, depending on whether the
            // skill has been discovered.
            if (enemy.StageNum == 3 && playerDice.Type == MDice.EDiceType.SpecialCrow && !enemy.skillDiscovered)
            {
                yield return talker.Talk(EConvType.DiceCrowTaken);
            }
            if (enemy.StageNum == 3 && playerDice.Type == MDice.EDiceType.SpecialCrow && enemy.skillDiscovered)
            {
                yield return talker.Talk(EConvType.DiceCrowTakenRealized);
            }

            diceFade.SetActive(true);
            yield return hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Choice, new HudUIMessageData("Choice_Sub_SetWin", MLanguageKey.HudUIs.DiceTypeMessage(playerDice), 1.5f)));
            diceFade.SetActive(false);

            yield return enemy.StartCoroutine(enemy.EarnEnemyDice());



        }


        enemy.GetSlot(0).SetDump();
        enemy.GetSlot(1).SetDump();
        player.GetSlot(0).SetDump();
        player.GetSlot(1).SetDump();

        // Every modeC2 stage except 6 runs its set-end step and shows the staff button again.
        if (modeC2 && enemy.StageNum != 6)
        {
            (enemy as MCommonEnemy).SetOver();
            manaStaffButton.gameObject.SetActive(true);
        }

        // Dialogue follows sets 2, 4 and 6. Set 8 of stage 11 plays AfterSet8 and stops the chain
        // without starting another phase.
        if (_currentSet == 2)
        {
            yield return StartCoroutine(talker.Talk(EConvType.AfterSet2));
        }
        if (_currentSet == 4)
        {
            yield return StartCoroutine(talker.Talk(EConvType.AfterSet4));
        }
        if (_currentSet == 6)
        {
            yield return StartCoroutine(talker.Talk(EConvType.AfterSet6));
        }
        if (_currentSet == 8 && enemy.StageNum == 11)
        {
            OptionAndFastUI.SetActive(false);
            rectUI.GetComponentsInChildren<MVirtualButton>(true).All(x => { x.enabled = false; return true; });
            rectUI.GetComponent<CanvasGroup>().alpha = 0;
            yield return StartCoroutine(sethudUI.CloseHudSetUI());
            yield return StartCoroutine(talker.Talk(EConvType.AfterSet8));
            yield break;
        }

        yield return enemy.StartCoroutine(enemy.WinningSet());
        // The round ends early once either pocket is full.
        var canRoundEndedBySets = player.IsDiceMax() || enemy.IsDiceMax();
        EPhase phase = EPhase.SetStanby;

        // At the final set (8, or 12 in modeC2) equal dice counts trigger one more roll, and its
        // loser gives up a die, so the round cannot end level on dice.
        if (!modeC2 && _currentSet == 8 && player.GetPocket().GetDiceCount() == enemy.GetPocket().GetDiceCount())
        {
            yield return StartCoroutine(DiceRoll("DiceRoll_Sub_BothDice"));
            isPlayerWin = _currentDiceWinner == player;
            if (isPlayerWin)
            {
                player.AddDice(enemy.PutOutDice(player));
            }
            else
            {
                enemy.AddDice(player.PutOutDice(enemy));
            }
            phase = EPhase.RoundOver;
            

        }
        else if (!modeC2 && (canRoundEndedBySets || _currentSet == 8))
        {
            phase = EPhase.RoundOver;
            
        }

        else if (modeC2 && _currentSet == 12 && player.GetPocket().GetDiceCount() == enemy.GetPocket().GetDiceCount())
        {
            yield return StartCoroutine(DiceRoll("DiceRoll_Sub_BothDice"));
            isPlayerWin = _currentDiceWinner == player;
            if (isPlayerWin)
            {
                player.AddDice(enemy.PutOutDice(player));
            }
            else
            {
                enemy.AddDice(player.PutOutDice(enemy));
            }
            phase = EPhase.RoundOver;

            
        }
        else if (modeC2 && (canRoundEndedBySets || _currentSet == 12))
        {
            phase = EPhase.RoundOver;
        }

        // An enemy at 0 hp surrenders here unless the round is already ending, in which case
        // RoundOver handles it.
        if (enemy.hp <= 0 && phase != EPhase.RoundOver)
        {
            rectUI.GetComponent<CanvasGroup>().alpha = 0;

            OptionAndFastUI.SetActive(false);
            thinkingUI.GetComponent<Image>().enabled = false;
            thinkingUI.GetComponentInChildren<MLocalText>(true).enabled = false;
            yield return StartCoroutine(sethudUI.CloseHudSetUI());
            yield return talker.Talk(EConvType.Surrender);
            yield break;
        }
        else if (_currentSet == 3 && _currentRound == 1 && enemy.hp > 0 && enemy.GetPocket().GetDiceCount() != 10 && player.GetPocket().GetDiceCount() != 10)
        {
            yield return talker.Talk(EConvType.Set3Over);
        }

        player.TurnOver();
        StartPhase(phase);

    }


    /// <summary>
    /// A side holding more than 5 dice wins the round and moves _roundScore by 1. For example 6
    /// against 4 gives +1. If neither holds more than 5, the score stays and the banner reports a
    /// loss.
    /// </summary>
    protected virtual IEnumerator RoundOver()
    {
        cameraAnim.OnAnimation(ECameraAnimType.Idle, 0.6f);
        bool isPlayerWin = false;
        if (player.GetPocket().GetDiceCount() > 5)
        {
            isPlayerWin = true;
            _roundScore++;
        }
        else if (enemy.GetPocket().GetDiceCount() > 5)
        {
            isPlayerWin = false;
            _roundScore--;
        }

        // An enemy at 0 hp ends the match with Surrender when it is not round 3 and neither side
        // has reached a score of ±2.
        if (enemy.hp <= 0 && _currentRound != 3 && _roundScore < 2 && _roundScore > -2)
        {
            rectUI.GetComponent<CanvasGroup>().alpha = 0;

            
            OptionAndFastUI.SetActive(false);
            thinkingUI.GetComponent<Image>().enabled = false;
            thinkingUI.GetComponentInChildren<MLocalText>(true).enabled = false;
            yield return StartCoroutine(sethudUI.CloseHudSetUI());
            yield return talker.Talk(EConvType.Surrender);
            yield break;
        }

        // Hides every hand card and forces it back to its slot. RoundStanby activates them again.
        foreach (MHandSlot nSlot in player.GetHand().AllHandSlots())
        {
            nSlot.GetCard().gameObject.SetActive(false);
            nSlot.BackToSlotForce();
        }

        foreach (MHandSlot nSlot in enemy.GetHand().AllHandSlots())
        {
            nSlot.GetCard().gameObject.SetActive(false);
            nSlot.BackToSlotForce();
        }

        if (modeC2)
        {
            yield return hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Wave, new HudUIMessageData(MLanguageKey.HudUIs.WinnerMessage(isPlayerWin), MSaver.GetKey("GameWinner"), 2f)));
        }
        else
        {
            yield return hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Wave, new HudUIMessageData(MLanguageKey.HudUIs.WinnerMessage(isPlayerWin), MLanguageKey.HudUIs.RoundMessage(_currentRound), 2f)));
        }

        yield return StartCoroutine(sethudUI.CloseHudSetUI());
        OptionAndFastUI.SetActive(false);
        enemy.currentRound = _currentRound;
        yield return enemy.StartCoroutine(enemy.RoundOver());


        // && binds tighter than ||, so this reads ((|score| == 2 or round 3) and stage not 0) or
        // (modeC2 and round 1). A 2-0 lead in stage 3 ends the game. Stage 0 ends here only
        // through the modeC2 clause.
        if ((Mathf.Abs(_roundScore) == 2 || _currentRound == 3) && enemy.StageNum != 0 || (modeC2 && _currentRound == 1))
        {
            StartPhase(EPhase.GameOver);
            yield break;
        }
        StartPhase(EPhase.RoundStanby);
    }

    /// <summary>
    /// Saves skill discovery and the wolf count before the enemy's own ending runs.
    /// </summary>
    protected virtual IEnumerator GameOver()
    {
        LateSave();
        yield return enemy.StartCoroutine(enemy.GameOver(_roundScore));
    }

    /// <param name="slotIndex">0 => Left, 1 => Right</param>
    private IEnumerator ResultCard(ECardType playerCardType, ECardType enemyCardType, int slotIndex, bool wasOpened)
    {

        // Only the left duel records firstPlayerCard.
        if (slotIndex == 0)
        {
            firstPlayerCard = playerCardType;
        }



        // Cleared so that the win test below counts only a tie roll from this duel.
        _currentDiceWinner = null;

        int enemySlotIdx = (1 - slotIndex);
        // Equal types make a tie, which is settled by DiceRoll below.
        bool winnerExist = playerCardType != enemyCardType;
        player.GetSlot(slotIndex).SetOpen();

        // Skill discovery. Stage 1 needs the counter at 2 or more, stages 2 and 4 need 1 or more,
        // and the player card must beat the enemy card. Setting 400 starts the slow-motion reveal
        // below. Each block checks skillDiscovered again, so at most one of them fires.
        if (!enemy.skillDiscovered)
        {
            if (enemy.StageNum == 1 && _continousReverseCard >= 2 && playerCardType == (ECardType)(((int)enemyCardType + 1) % 3) && _continousReverseCard < 400)
            {
                _continousReverseCard = 400;
                enemy.skillDiscovered = true;
            }

        }

        if(!enemy.skillDiscovered)
        {
            if (enemy.StageNum == 2 && _continousReverseCard >= 1 && _continousReverseCard < 400 && playerCardType == (ECardType)(((int)enemyCardType + 1) % 3))
            {
                _continousReverseCard = 400;
                enemy.skillDiscovered = true;
            }

        }

        if (!enemy.skillDiscovered)
        {
            if (enemy.StageNum == 4 && _continousReverseCard >= 1 && playerCardType == (ECardType)(((int)enemyCardType + 1) % 3) && _continousReverseCard < 400)
            {
                _continousReverseCard = 400;
                enemy.skillDiscovered = true;
            }
        }

        enemy.GetSlot(enemySlotIdx).SetOpen();

        yield return MTimeSystem.WaitForScaleTime(0.5f);

        // Starts the CardDiffCheck talk without waiting when the enemy wins against a player card
        // whose type differs from its origin, once only and only while the enemy is alive.
        if ((ECardType)(((int)playerCardType + 1) % 3) == enemyCardType && player.GetSlot(slotIndex)._card.GetCardType() != player.GetSlot(slotIndex)._card.GetCardOriginType() && talker.GetConversationCount(EConvType.CardDiffCheck) < 1 && talker.GetConversationCount(EConvType.RealizeSkill) < 1 && enemy.hp > 0)
        {
            talker.StartCoroutine(talker.Talk(EConvType.CardDiffCheck));
        }

        // Once RealizeSkill has been heard, each player win costs internalHP. Stage 1 with the
        // counter at 2 or more takes 1 enemy hp straight away. Stage 4 with the skill used takes
        // it only when internalHP drops below 1: 2 becomes 1 on the first win with no hp loss,
        // then 1 becomes 0 and the enemy loses 1.
        if ((ECardType)(((int)enemyCardType + 1) % 3) == playerCardType && hpDownThisTurn == false && talker.GetConvCount(EConvType.RealizeSkill) > 0  && answerAnim != null)
        {
              internalHP --;
            if (enemy.StageNum == 1 && _continousReverseCard >= 2 && playerCardType == (ECardType)(((int)enemyCardType + 1) % 3) )
            {
                enemy.hp -= 1;
                yield return StartCoroutine(answerAnim.PlayHP(enemy.hp < 1));
                hpDownThisTurn = true;
            }
            if(enemy.StageNum == 4 && _skillUsedThisSet && internalHP < 1)
            {
                enemy.hp -= 1;
                yield return StartCoroutine(answerAnim.PlayHP(enemy.hp < 1));
                hpDownThisTurn = true;
            }
        }

       

        // In modeC2 the enemy checks this slot and reacts to any poster the player used.
        if (modeC2)
        {
            (enemy as MCommonEnemy).CardCheck(slotIndex);
            yield return StartCoroutine((enemy as MCommonEnemy).UsedPosterByPC());
        }

        // Marker 400 plays the reveal once. The setting drops to 0.15, music stops and slowFade
        // rises by deltaTime / 0.15 each frame until it reaches 1. The marker then moves to 500,
        // and to 600 after the talk, so each step runs once.
        if (_continousReverseCard == 400)
        {
            MSettingApplier.timeScale = 0.15f;
            _continousReverseCard = 500;
            MSoundManager.Instance.PlayBGM(null, true, 0);
            MSoundManager.Instance.PlaySFX("Impact", 1f);

            while (slowFade.alpha < 1)
            {
                yield return null;
                slowFade.alpha += Time.deltaTime / 0.15f;
            }
            slowFade.alpha = 1;
        }
        else
        {
            // A normal half-second pause when no reveal is due.
            yield return MTimeSystem.WaitForScaleTime(0.5f);

        }

        // True when the card in this slot differs from the type the enemy recorded for it.
        bool foxpreFail = ((slotIndex == 0 && player.GetSlot(0).GetCardData().GetCardType() != enemy.playerSlot0Type)
            || (slotIndex == 1 && player.GetSlot(1).GetCardData().GetCardType() != enemy.playerSlot1Type));

        bool isPlayerWin = playerCardType == (ECardType)(((int)enemyCardType + 1) % 3);
        // A stage 2 fox win first plays RealizeSkill2 and raises foxflag to 3. The next check then
        // takes 1 enemy hp in the same duel, unless hp was already lost this set.
        if ((foxflag == 2 ) && foxpreFail && isPlayerWin)
        {

            yield return talker.Talk(EConvType.RealizeSkill2);
            foxflag = 3;

        }

        if ((foxflag == 3) && foxpreFail && isPlayerWin && hpDownThisTurn == false)
        {
            enemy.hp -= 1;
            yield return StartCoroutine(answerAnim.PlayHP(enemy.hp < 1));
            hpDownThisTurn = true;
        }

        //카드가 같았을 시
        if (!winnerExist)
        {
            yield return StartCoroutine(DiceRoll("DiceRoll_Sub_BothCard"));
        }
        //역카드였을 시, 대사 넣어보기용
        else if (enemyCardType == (ECardType)(((int)playerCardType + 1) % 3) && wasOpened && talker.GetConversationCount(EConvType.WhyReverse) == 0 && enemy.StageNum != 1 && enemy.hp > 0)
        {
            yield return talker.Talk(EConvType.WhyReverse);
        }

        // Completes the reveal. It restores time scale 1, blocks further hp loss this set and
        // plays RealizeSkill.
        if (_continousReverseCard == 500)
        {
            _continousReverseCard = 600;
            MSettingApplier.timeScale = 1f;
            hpDownThisTurn = true;
            yield return talker.Talk(EConvType.RealizeSkill);
        }
       

        // Counted again so that a tie won on dice also counts as a player win.
        isPlayerWin = playerCardType == (ECardType)(((int)enemyCardType + 1) % 3) || _currentDiceWinner == player;

        // The same fox step with dice wins counted, so a tie won on the roll can also move foxflag
        // from 2 to 3.
        if ((foxflag == 2) && foxpreFail && isPlayerWin)
        {

            yield return talker.Talk(EConvType.RealizeSkill2);
            foxflag = 3;

        }

        // Adds or subtracts 1 from the set score and sends the losing side's card to the fake
        // dump.
        if (isPlayerWin)
        {
            _phaseScore++;
            MSoundManager.Instance.PlaySFX("Fire", 0.5f);
            enemy.GetSlot(enemySlotIdx).SetFakeDump();
        }
        else
        {
            _phaseScore--;
            MSoundManager.Instance.PlaySFX("Fire", 0.5f);
            player.GetSlot(slotIndex).SetFakeDump();
        }

        yield return MTimeSystem.WaitForScaleTime(1f);



        // Winning with a face-up card earns a bonus die from the enemy. Losing to a face-up enemy
        // card gives one of the player's dice to the enemy.
        if (isPlayerWin && player.GetSlot(slotIndex).GetIsFront())
        {
            yield return StartCoroutine(EarnDice("Choice_Sub_Bonus"));
        }

        else if (!isPlayerWin && enemy.GetSlot(enemySlotIdx).GetIsFront())
        {
            //플레이어가 지는지 판단, 지면 player.PutOutDice(enemy)로 손에 덱에 없는 주사위 하나를 구해 Enemy에 더한다.
            MDice playerDice = player.PutOutDice(enemy);
            enemy.AddDice(playerDice);
            diceFade.SetActive(true);
            yield return hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Choice, new HudUIMessageData("Choice_Sub_Bonus", MLanguageKey.HudUIs.DiceTypeMessage(playerDice), 1.5f)));
            diceFade.SetActive(false);

            yield return enemy.StartCoroutine(enemy.EarnEnemyDice());

            if (enemy.StageNum == 3 && playerDice.Type == MDice.EDiceType.SpecialCrow && !enemy.skillDiscovered)
            {
                yield return talker.Talk(EConvType.DiceCrowTaken);
            }
            if (enemy.StageNum == 3 && playerDice.Type == MDice.EDiceType.SpecialCrow && enemy.skillDiscovered)
            {
                yield return talker.Talk(EConvType.DiceCrowTakenRealized);
            }
        }
        enemy.GetSlot(enemySlotIdx).SetOpenJustData();
        player.GetSlot(slotIndex).SetOpenJustData();

        // A full pocket ends the round from here. The callers check the same condition and stop,
        // so no second phase starts.
        if (player.IsDiceMax() || enemy.IsDiceMax()) //둘 중 하나라도 주사위가 가득 차면 끝낸다.
        {
            StartPhase(EPhase.RoundOver);
        }
    }

    /// <summary>
    /// Both sides pick a die and it is rolled. Stage rules may reroll, the result is shown, and the
    /// higher value wins with a 1 beating a 6. A draw calls this method again, and that inner call
    /// decides the winner.
    /// </summary>
    private IEnumerator DiceRoll(string subMessage)
    {
        cameraAnim.OnAnimation(ECameraAnimType.Idle, 0.6f);
        diceFade.SetActive(true);
        yield return hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Wave, new HudUIMessageData("DiceRoll_Main_DiceRoll", subMessage, 1.5f)));
        player.StartDiceSelection();
        enemy.StartDiceSelection();
        yield return StartCoroutine(SelectAnDice());
        diceFade.SetActive(false);
        physDiceMine.SetPhyDiceMaterial(player.GetCurrentSelectedDice());
        physDiceEnemy.SetPhyDiceMaterial(enemy.GetCurrentSelectedDice());
        MSoundManager.Instance.PlaySFX("Dice_1", 1f);

        // Counts every roll, including draw repeats, because each recursive call passes through
        // here. The count is saved.
        howManyDiceRoll++;


        var diceMine = player.RolltheDice();
        var diceEnemy = enemy.RolltheDice();

        // Both of the player's counters go down by one per roll and never below 0.
        player.posterLeft[0]--;
        player.posterLeft[1]--; //항상 플레이어의 성냥과 향수를 체크함, 적은 체크하지 않음.

        if(player.posterLeft[0] < 0)
        {
            player.posterLeft[0] = 0;
        }

        if (player.posterLeft[1] < 0)
        {
            player.posterLeft[1] = 0;
        }

        // Rerolls apply only outside modeC2: stage 4 with more than 2 wolf realisations, stage 2
        // while foxflag is 2 or 3, or the monkey trick. Each one that applies runs its own set of
        // up to three attempts.
        if (!modeC2)
        {
            if (enemy.StageNum == 4 && RealizedWolf > 2)
            {
                Reroll(ref diceMine, ref diceEnemy);
            }

            if (enemy.StageNum == 2)
            {
                if (foxflag == 2 || foxflag == 3)
                {
                    Reroll(ref diceMine, ref diceEnemy);
                }
            }

            if (onlyMonkeyTrick)
            {
               
                    Reroll(ref diceMine, ref diceEnemy);
                
            }
        }


        physDiceMine.SetCount(diceMine);
        physDiceEnemy.SetCount(diceEnemy);
        physDiceMine.gameObject.SetActive(true);
        physDiceEnemy.gameObject.SetActive(true);
        cameraAnim.OnAnimation(ECameraAnimType.PhyDice, 0.6f);
        // Presentation choices. In stage 3 the crow discovery happens on the second or a later
        // roll with the crow selected. The fourth stage 3 roll gets a slow pause. Other stage 3
        // rolls may ask WhySix, and every other case waits 3 seconds.
        if(modeC2)
        {
            (enemy as MCommonEnemy).FeedBackRollTheDice(player.GetCurrentSelectedDice(), enemy.GetCurrentSelectedDice(), diceMine, diceEnemy);
            yield return MTimeSystem.WaitForScaleTime(3f);
            yield return StartCoroutine((enemy as MCommonEnemy).UsedPosterByPC());
        }
        else if(!enemy.skillDiscovered && enemy.StageNum == 3 && howManyDiceRoll > 1 && player.GetCurrentSelectedDice().Type == MDice.EDiceType.SpecialCrow)
        {
            yield return MTimeSystem.WaitForScaleTime(1f);
            enemy.skillDiscovered = true;
            MSettingApplier.timeScale = 0.15f;
            MSoundManager.Instance.PlayBGM(null, true, 0);
            MSoundManager.Instance.PlaySFX("Impact", 1f);

            while (slowFade.alpha < 1)
            {
                yield return null;
                slowFade.alpha += Time.deltaTime / 0.15f;
            }
            slowFade.alpha = 1;
            MSettingApplier.timeScale = 1f;
            yield return talker.Talk(EConvType.RealizeSkill);
            yield return MTimeSystem.WaitForScaleTime(2f);
        }
        else if (!enemy.skillDiscovered && howManyDiceRoll == 4 && enemy.StageNum == 3)
        {
            yield return MTimeSystem.WaitForScaleTime(1.5f);
            MSettingApplier.timeScale = 0.15f;

            // Waits until the summed deltaTime reaches 0.15.
            for (float dtime = 0; dtime < 1; dtime += Time.deltaTime / 0.15f)
            {
                yield return null;
            }
            MSettingApplier.timeScale = 1f;
            yield return MTimeSystem.WaitForScaleTime(1.5f);

        }
        else if(!enemy.skillDiscovered && enemy.StageNum == 3)
        {
          // True when the enemy rolled one of the five listed special types.
          bool notIncludeSixType = (enemy.GetCurrentSelectedDice().Type == MDice.EDiceType.SpecialCrow || enemy.GetCurrentSelectedDice().Type == MDice.EDiceType.SpecialMonkey
            || enemy.GetCurrentSelectedDice().Type == MDice.EDiceType.SpecialFox || enemy.GetCurrentSelectedDice().Type == MDice.EDiceType.SpecialWolf
          || enemy.GetCurrentSelectedDice().Type == MDice.EDiceType.SpecialDog
        );
            yield return MTimeSystem.WaitForScaleTime(1f);
            yield return MTimeSystem.WaitForScaleTime(1f);
            if (notIncludeSixType && enemy.StageNum == 3)
            {
                yield return StartCoroutine(talker.Talk(EConvType.WhySix));
            }
            yield return MTimeSystem.WaitForScaleTime(1f);
        }
        else
        {
            yield return MTimeSystem.WaitForScaleTime(3f);
        }
        physDiceMine.gameObject.SetActive(false);
        physDiceEnemy.gameObject.SetActive(false);
        cameraAnim.OnAnimation(ECameraAnimType.Idle, 0.6f);
        // Publishes both values before the outcome is decided.
        publisher.CallEvent(new IntVersusMessage(diceMine, diceEnemy));
        // A draw shows the score and rolls again with the draw message. The inner call sets the
        // winner, so this call stops here.
        if (diceMine == diceEnemy)
        {
            yield return hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Dice, new HudUIMessageData((MCharacter)null, MLanguageKey.HudUIs.DicerollScore(diceMine, diceEnemy), enemy.StageNum, 2f)));

            yield return StartCoroutine(DiceRoll("DiceRoll_Sub_Draw"));
            yield break;
        }

        // 1 beats 6 either way round, and otherwise the higher value wins. For example 1 vs 6 goes
        // to the player, 6 vs 1 to the enemy, 4 vs 3 to the player and 3 vs 5 to the enemy.
        if (diceMine == 1 && diceEnemy == 6)
        {
            _currentDiceWinner = player;
        }
        else if (diceEnemy == 1 && diceMine == 6)
        {
            _currentDiceWinner = enemy;
        }
        else if (diceMine > diceEnemy)
        {
            _currentDiceWinner = player;
        }
        else
        {
            _currentDiceWinner = enemy;
        }

        yield return hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Dice, new HudUIMessageData(_currentDiceWinner, MLanguageKey.HudUIs.DicerollScore(diceMine, diceEnemy), enemy.StageNum, 2f)));

        // Stage 0 explains the 1-beats-6 rule once, the first time it decides a roll.
        if (((diceMine == 1 && diceEnemy == 6) || (diceMine == 6 && diceEnemy == 1)) && enemy.StageNum == 0 && talker.GetConversationCount(EConvType.OneWinSix) == 0)
        {
            yield return talker.Talk(EConvType.OneWinSix);
        }
        // Stage 3 plays KnowBut from the fourth roll on while the skill is still undiscovered.
        if (!enemy.skillDiscovered && howManyDiceRoll >= 4 && enemy.StageNum == 3)
        {
            yield return talker.Talk(EConvType.KnowBut);
        }
    }

    /// <summary>
    /// Up to three attempts to favour the player. A player 1 against an enemy 6 is kept. Both dice
    /// are rerolled on an enemy 1-over-6 win, a draw or a higher enemy value. For example 2 vs 5
    /// rerolls. A player 6 against an enemy 3 matches no branch and stays. The third attempt's
    /// result stands even if the enemy wins.
    /// </summary>
    private void Reroll(ref int diceMine, ref int diceEnemy)
    {
        for (int i = 0; i < 3; i++)
        {
            if (diceEnemy == 6 && diceMine == 1)
            {
                continue;
            }
            else if (diceEnemy == 1 && diceMine == 6)
            {
                diceMine = player.RolltheDice();
                diceEnemy = enemy.RolltheDice();
            }
            else if (diceEnemy == diceMine)
            {
                diceMine = player.RolltheDice();
                diceEnemy = enemy.RolltheDice();
            }
            else if (diceEnemy > diceMine)
            {
                diceMine = player.RolltheDice();
                diceEnemy = enemy.RolltheDice();
            }
        }
    }

    /// <summary>
    /// The total number of dice rolls in this chapter. Saved and loaded.
    /// </summary>
    int howManyDiceRoll = 0;

    /// <summary>
    /// Stage skill counter. 0 to 2 counts qualifying duels, and 400, 500 and 600 mark the steps of
    /// the discovery reveal.
    /// </summary>
    int _continousReverseCard = 0;

    public int _currentSet = 0;
    /// <summary>
    /// +1 for each round won and -1 for each round lost. Reaching ±2 ends the game in RoundOver.
    /// </summary>
    private int _roundScore = 0;
    /// <summary>
    /// The player takes one die from the enemy. The enemy's dice are shown as buttons, and the
    /// chosen die moves from the enemy's pocket to the player's.
    /// </summary>
    private IEnumerator EarnDice(string mainMessage)
    {
        cameraAnim.OnAnimation(ECameraAnimType.Idle, 0.6f);
        player.StartDiceSelection();
        diceFade.SetActive(true);
        yield return enemy.StartCoroutine(enemy.LoseEnemyDice());
        var upper = hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Choice, new HudUIMessageData(mainMessage, "Choice_Main_TakeDice", 1.5f)));
        DiceOpen(enemy);
        yield return upper;

        // After the pick the buttons are enabled again for the next selection screen.
        yield return new WaitUntil(() => player.IsDiceSelected());
        for (int i = 0; i < diceButton.Length; i++)
        {
            diceButton[i].GetComponentInChildren<MVirtualButton>().enabled = true;
        }

        diceFade.SetActive(false);
        player.AddDice(player.GetCurrentSelectedDice());
        enemy.RemoveDice(player.GetCurrentSelectedDice());
        MTimeSystem.SetForceTimeScale(1f);
    }

    /// <summary>
    /// The player picks which of their own dice to roll while the forced time scale is 0. Scale 1
    /// is restored afterwards.
    /// </summary>
    private IEnumerator SelectAnDice()
    {
        cameraAnim.OnAnimation(ECameraAnimType.Idle, 0.6f);
        MTimeSystem.SetForceTimeScale(0f);
        var upper = hudUI.StartCoroutine(hudUI.EnQueueMessage(EHUDType.Choice, new HudUIMessageData("", "Choice_Main_UseDice", 1.5f)));
        DiceOpen(player);
        yield return upper;



        yield return new WaitUntil(() => player.IsDiceSelected());
        for (int i = 0; i < diceButton.Length; i++)
        {
            diceButton[i].GetComponentInChildren<MVirtualButton>().enabled = true;
        }



        MTimeSystem.SetForceTimeScale(1f);
    }

    /// <summary>
    /// A scripted roll with fixed values shown with each side's first normal die, so each pocket
    /// needs at least one normal die. It waits 3 seconds on WaitForSeconds, then signals the
    /// talker.
    /// </summary>
    public IEnumerator TempForceDice(int diceMine, int diceEnemy)
    {
        physDiceMine.SetCount(diceMine);
        physDiceEnemy.SetCount(diceEnemy);
        physDiceMine.SetPhyDiceMaterial(player.GetPocket().GetNormalDices()[0]);
        physDiceEnemy.SetPhyDiceMaterial(enemy.GetPocket().GetNormalDices()[0]);
        physDiceMine.gameObject.SetActive(true);
        physDiceEnemy.gameObject.SetActive(true);
        MSoundManager.Instance.PlaySFX("Dice_1", 1f);
        yield return new WaitForSeconds(3f);
        physDiceMine.gameObject.SetActive(false);
        physDiceEnemy.gameObject.SetActive(false);

        talker.SetForceClick();
    }

    /// <summary>
    /// Opens the player slot and the enemy slot across from it, for example player 0 with enemy 1.
    /// </summary>
    public IEnumerator TempForceReverse(int num)
    {
        player.GetSlot(num).SetOpen();
        enemy.GetSlot((num + 1) % 2).SetOpen();
        yield return new WaitForSeconds(1f);
    }
    /// <summary>
    /// With no pressed card and an empty slot the mark is cleared. Otherwise the mark moves to X =
    /// (index - 0.5) × 2, so -1 for the left slot and +1 for the right, at Y -1, and that slot's
    /// stage card is highlighted.
    /// </summary>
    public virtual void SlotHovered(int index)
    {
        MHandCard selectedCard = player.GetPressedCard();
        MFieldSlot slot = player.GetSlot(index);

        if (selectedCard == null && slot?.GetCardData() == null)
        {
            tableRenderer.material.SetFloat(Material_Table, 0);
            return;
        }

        tableRenderer.material.SetFloat(Material_TableX, (index - 0.5f) * 2);
        tableRenderer.material.SetFloat(Material_TableY, -1);
        tableRenderer.material.SetFloat(Material_Table, 1);

        if (index == 0)
        {
            player.GetLeftStageCard().SetCustomMaterialOn();
        }
        else
        {
            player.GetRightStageCard().SetCustomMaterialOn();
        }
    }
    /// <summary>
    /// Clears the mark and both card highlights whichever slot was hovered.
    /// </summary>
    public void SlotUnHovered()
    {
        tableRenderer.material.SetFloat(Material_Table, 0);
        player.GetLeftStageCard().SetCustomMaterialOff();
        player.GetRightStageCard().SetCustomMaterialOff();
    }
    #region ButtonAction

    private void DiceOpen(MCharacter character)
    {
        var special = character.GetPocket().GetSpecialDices();
        var normal = character.GetPocket().GetNormalDices();
        List<MDice> dices = new List<MDice>();
        dices.AddRange(special);
        if (normal.Count > 0)
            dices.Add(normal[0]);
        for (int i = 0; i < dices.Count; i++)
        {
            SetClickableDice(i, dices[i].Type, character);
            ShowClickableDice(i);
        }
        for (int i = 0; i < dices.Count; i++)
        {
            diceButton[i].GetComponentInChildren<MVirtualButton>().enabled = true;
        }
    }

    /// <summary>
    /// Passes the choice to the player, then hides buttons 0 to 4. This needs at least five
    /// buttons.
    /// </summary>
    public void ClickOneDice(MDiceButtonAddOn dice)
    {
       player.SelectDice(dice, dice.owner);
        for (int i = 0; i < 5; i++)
        {
            HideClickableDice(i);
        }
    }

    public void SetClickableDice(int index, MDice.EDiceType type, MCharacter owner)
    {
        diceButton[index].SetType(type, owner);
    }

    /// <summary>
    /// Visibility and layout depend only on the parent: Update arranges children of the selection
    /// field, and the hidden field keeps buttons out of the grid.
    /// </summary>
    public void ShowClickableDice(int index)
    {
        diceButton[index].transform.SetParent(diceSelectionField);
    }

    public void HideClickableDice(int index)
    {

        diceButton[index].transform.SetParent(diceHiddenField);
    }

    public void HideClickableDice(MDiceButtonAddOn dice)
    {

        dice.transform.SetParent(diceHiddenField);
    }



    #endregion
    /// <summary>
    /// Stage 5 moves the mana to a different type: Random.Range(1, 3) gives 1 or 2, and adding that
    /// mod 3 never lands on the current type. Other stages react only while the particle is active,
    /// and stage 4 also switches it off.
    /// </summary>
    public void SeeMana()
    {
        if (enemy.StageNum == 5)
        {
            
            enemy.SetManaEnable(currentManatype, false);

            currentManatype = (MEnemy.EManaType)(((int)currentManatype + UnityEngine.Random.Range(1, 3)) % 3);
            enemy.SetManaEnable(currentManatype, true);
            talker.InsertBookEye(currentManatype);

            StartCoroutine(talker.Talk(EConvType.SeeTheMana));
        }
        else if (enemy.ManaParticle?.isActive ?? false)
        {
            if (enemy.StageNum == 4)
            {
                StartCoroutine(enemy.ManaParticle.DeactiveMana());
            }
            StartCoroutine(talker.Talk(EConvType.SeeTheMana));
        }
    }

    /// <summary>
    /// Fades at the same rate as the reveal fade-in and stops once alpha is 0 or below.
    /// </summary>
    public IEnumerator SlowFadeOut()
    {
        while (slowFade.alpha > 0)
        {
            yield return null;
            slowFade.alpha -= Time.deltaTime / 0.15f;
        }
    }


    /// <summary>
    /// Stage 12 does not update the recent-stage keys. modeC2 stores the stage minus 6 under its
    /// own key. The chapter keys match the ones Load reads.
    /// </summary>
    public void Save()
    {
        if (modeC2 && enemy.StageNum != 12)
        {
            MSaver.SaveInt("RecentPart", 2);
            MSaver.SaveInt("RecentStagePart2", enemy.StageNum - 6);
        }
        else if (enemy.StageNum != 12)
        {
            MSaver.SaveInt("RecentPart", 1);
            MSaver.SaveInt("RecentStage", enemy.StageNum);
        }


        if (enemy.ManaParticle != null)
        {
            MSaver.SaveBool($"Chapter{enemy.StageNum}_ManaIsOnTheRound", enemy.ManaParticle.isActive);
        }
        MSaver.SaveBool($"Chapter{enemy.StageNum}_SkillDiscovered", enemy.skillDiscovered);

        MSaver.SaveInt($"Chapter{enemy.StageNum}_RoundScore", _roundScore);
        MSaver.SaveInt($"Chapter{enemy.StageNum}_Round", _currentRound);
        MSaver.SaveInt($"Chapter{enemy.StageNum}_HowManyDiceRoll", howManyDiceRoll);
        MSaver.SaveInt($"Chapter{enemy.StageNum}_wolfRealizedCount", RealizedWolf);
        MSaver.SaveInt($"Chapter{enemy.StageNum}_hp", enemy.hp);

    }

    /// <summary>
    /// Saves only skill discovery and the wolf count, for the end of a game.
    /// </summary>
    public void LateSave()
    {
        MSaver.SaveBool($"Chapter{enemy.StageNum}_SkillDiscovered", enemy.skillDiscovered);
        MSaver.SaveInt($"Chapter{enemy.StageNum}_wolfRealizedCount", RealizedWolf);
    }

    /// <summary>
    /// Missing keys give round 0, which sends StartLogic to the opening, and enemy hp 2. Only the
    /// particle check tolerates a null enemy, because the lines after it dereference enemy
    /// directly.
    /// </summary>
    public void Load()
    {
        if (enemy?.ManaParticle != null)
        {
            manaIsOnTheRound = MSaver.GetBool($"Chapter{enemy.StageNum}_ManaIsOnTheRound", enemy.ManaParticle?.isActive ?? false);
        }

        RealizedWolf = MSaver.GetInt($"Chapter{enemy.StageNum}_wolfRealizedCount", 0);
        enemy.skillDiscovered = MSaver.GetBool($"Chapter{enemy.StageNum}_SkillDiscovered", false);
        _roundScore = MSaver.GetInt($"Chapter{enemy.StageNum}_RoundScore", 0);
        _currentRound = MSaver.GetInt($"Chapter{enemy.StageNum}_Round", 0);
        howManyDiceRoll = MSaver.GetInt($"Chapter{enemy.StageNum}_HowManyDiceRoll", 0);
        enemy.hp = MSaver.GetInt($"Chapter{enemy.StageNum}_hp", 2);
    }


    public void ChangePosition()
    {
    }

}
