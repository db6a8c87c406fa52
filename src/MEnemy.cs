/*
 * Drives the card-game opponent: it keeps guesses of the player's two slot cards in
 * playerSlot0Type and playerSlot1Type and uses them to place its own cards and to decide whether
 * to swap them. It also picks and rolls dice, fires stage-specific skills gated by StageNum, and
 * plays dialogue through talker. The guesses are written by PutCardToSlot, ChangeOrNot,
 * EndFreeTalking, the CatchPlayerCard handlers and the skills, and are read back whenever cards
 * are placed or swapped. Visibility is a shared colour state: the fade coroutines and ClearChar
 * write enemyColor and ownerColor, and LateUpdate pushes both into every spine renderer each
 * frame. Start subscribes the scene-change and fade handlers to talker events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds on MCharacter members such as _hand, _field, _pocket, _diceProfle, GetSlot and
/// ChangeSlot, and adds the opponent's decision logic on top of them.
/// </summary>
public class MEnemy : MCharacter
{
    /// <summary>
    /// Read by PutCardToSlot. When it holds exactly two cards, those two are placed on the field
    /// instead of cards searched from the hand.
    /// </summary>
    public List<MHandCard> playerHadThisTurn;
    /// <summary>
    /// Selects nearly every stage-specific branch: which skill runs, which special dice are added,
    /// reversed face reading at stage 1, the fixed roll at stage 3, crossfade timings at stages 6,
    /// 8, 11 and 12, and the exit scene.
    /// </summary>
    public int StageNum;

    /// <summary>
    /// Source of dialogue coroutines and of the command events that Start subscribes to.
    /// </summary>
    [SerializeField] protected MTalker talker;
    /// <summary>
    /// Turned on when the character fades in at stages 1 and 3 and whenever a fox or wolf skill
    /// fires.
    /// </summary>
    [SerializeField] private MManaParticle manaParticle;
    public MManaParticle ManaParticle => manaParticle;

    /// <summary>
    /// Key used to look up a particle system in manaParticleDict.
    /// </summary>
    [System.Serializable]
    public enum EManaType
    {
        Card,
        Table,
        Mask,
    }

    /// <summary>
    /// Pairs a mana type with its particle system. It is serializable so the list can be filled in
    /// the Inspector.
    /// </summary>
    [System.Serializable]
    public struct ManaTypeAndValue
    {
        public EManaType type;
        public ParticleSystem ps;
    }

    /// <summary>
    /// Searched with List.Find, so the first entry with a matching type wins. Every type passed to
    /// SetManaEnable needs an entry, because a missing type gives a default struct whose ps is
    /// null.
    /// </summary>
    [SerializeField] private List<ManaTypeAndValue> manaParticleDict = new List<ManaTypeAndValue>();
    /// <summary>
    /// Rotated by the fades from (65,0,0) at alpha 0 to (5,8,0) at alpha 1.
    /// </summary>
    [SerializeField] private Transform spotLight;
    /// <summary>
    /// Used in RolltheDice to swap the physical dice material at stage 3.
    /// </summary>
    [SerializeField] protected MPhysDice phyDice;

    /// <summary>
    /// The enemy's four animators are crossfaded together. Their renderers receive enemyColor in
    /// LateUpdate.
    /// </summary>
    [Header("SpineAnimator")]
    [SerializeField] private Animator spineAnim;
    /// <summary>
    /// Extra enemy animators. Each is crossfaded with the same key and duration as spineAnim and
    /// tinted with enemyColor.
    /// </summary>
    [SerializeField] private Animator spineAnimArm1;
    [SerializeField] private Animator spineAnimArm2;
    [SerializeField] private Animator spineAnimOther;

    /// <summary>
    /// A second set of four animators, tinted with ownerColor. SetAnimation drives it when isEnemy
    /// is false.
    /// </summary>
    [Header("SpineAnimator")]
    [SerializeField] private Animator ownerSpineAnim;
    [SerializeField] private Animator ownerSpineAnimArm1;
    [SerializeField] private Animator ownerSpineAnimArm2;
    [SerializeField] private Animator ownerSpineAnimOther;

    /// <summary>
    /// Paused while enemyColor has any alpha and played otherwise. It is deactivated in Start and
    /// at the end of FadeOutChar, and activated at the end of FadeInChar.
    /// </summary>
    [SerializeField] private GameObject manaObj;

    /// <summary>
    /// Used by the skill and Catch methods. Several methods take an MPlayer parameter with the same
    /// name, which hides this field inside them.
    /// </summary>
    [SerializeField] protected MPlayer player;
    /// <summary>
    /// The four map buttons are the targets of the wolf skill, and the two sculptures swap memos in
    /// the fox skill and in SetSkillActiveCount.
    /// </summary>
    [SerializeField] protected MMapButton sculpture0;
    [SerializeField] protected MMapButton sculpture1;
    [SerializeField] protected MMapButton frame0;
    [SerializeField] protected MMapButton frame1;
    /// <summary>
    /// Holds the last key SetAnimation accepted. It starts as "Idle", so isLastAnimationIdle is
    /// true before any animation call.
    /// </summary>
    string lastAnimationkey = "Idle";


    /// <summary>
    /// Starts the conversation without waiting for it to finish.
    /// </summary>
    public void UseGlove()
    {
        StartCoroutine(talker.Talk(EConvType.UseGlove));
    }

    /// <summary>
    /// Overwrites both guesses directly, with no checks.
    /// </summary>
    public virtual void ThinkPlayerSlotType(ECardType A, ECardType B)
    {
        playerSlot0Type = A;
        playerSlot1Type = B;
    }

    /// <summary>
    /// Resets per-turn observation state. The player's WasFront flag is cleared and RandOver
    /// returns to 0, so PutCardToSlot goes back to coin flips when nothing matches. The slot
    /// guesses are not touched here.
    /// </summary>
    public virtual void SetStanby()
    {
        ClockedSeen0 = ECardType.Unknown;
        ClockedSeen1 = ECardType.Unknown;
        player.SetWasFront(false);
        RandOver = 0;
    }

    /// <summary>
    /// Current belief about the card in each of the player's slots, where Unknown means no belief.
    /// Code below treats type (t + 1) % 3 as the counter to type t when it places and swaps cards.
    /// </summary>
    public ECardType playerSlot0Type { get; protected set; }
    public ECardType playerSlot1Type { get; protected set; }
    /// <summary>
    /// Reset to Unknown in SetStanby.
    /// </summary>
    public ECardType ClockedSeen0 { get; protected set; }
    public ECardType ClockedSeen1 { get; protected set; }

    /// <summary>
    /// Record of the enemy's own slot types. Set by SetMyCard and by the fox skill, and compared in
    /// ChangeOrNot's stage 4 branch.
    /// </summary>
    public ECardType mySlot0Type { get; protected set; }
    public ECardType mySlot1Type { get; protected set; }

    public GameObject gloveObj;
    /// <summary>
    /// Set by StartDiceSelection and read by RolltheDice, so a selection must happen before a roll.
    /// </summary>
    protected MDice currentSelectedDice;

    /// <summary>
    /// When zero or below, LoseEnemyDice and EarnEnemyDice end at once without dialogue.
    /// </summary>
    public int hp = 3;

    /// <summary>
    /// Stores the enemy's own slot types for later comparison in ChangeOrNot.
    /// </summary>
    public void SetMyCard(ECardType Slot0, ECardType Slot1)
    {
        mySlot0Type = Slot0;
        mySlot1Type = Slot1;
    }

    /// <summary>
    /// The inverse of noteNotChecked. The wolf skill sets that flag, and NoteClear or NoteChecked
    /// clears it.
    /// </summary>
    public bool IsNoteChecked()
    {
        return !noteNotChecked;
    }

    /// <summary>
    /// Reads the memo of sculpture0 through the MSubUI singleton.
    /// </summary>
    public string WriteSculpture()
    {
        return MSubUI.Instance.GetMemo(sculpture0);
    }


    /// <summary>
    /// Reads the memo of frame1 through the MSubUI singleton.
    /// </summary>
    public string WriteFrame()
    {
        return MSubUI.Instance.GetMemo(frame1);
    }


    /// <summary>
    /// Runs every frame so cards still in the enemy's hand stay invisible while cards on the field
    /// stay visible, even if other code re-enables or disables them.
    /// </summary>
    private void Update()
    {

        foreach (var card in this._hand.ActiveHandSlots())
        {
            // All is used here as a loop. The lambda disables the renderer and returns true, so
            // All visits every renderer instead of stopping early.
            card.GetCard().GetComponentsInChildren<Renderer>().All(x => { x.enabled = false; return true; });
        }

        // Here x.enabled = true is an assignment expression that evaluates to true, so All again
        // visits every renderer. Passing true includes inactive children, and ?. skips an empty
        // field.
        _field.GetLeftField().GetCardData()?.GetComponentsInChildren<Renderer>(true).All(x => x.enabled = true);
        _field.GetRightField().GetCardData()?.GetComponentsInChildren<Renderer>(true).All(x => x.enabled = true);
    }

    /// <summary>
    /// Puts the spotlight at its alpha-0 angle, hides both characters, rolls the first skill set
    /// and clears the guesses before any fade or placement runs.
    /// </summary>
    protected virtual void Awake()
    {
        spotLight.localEulerAngles = new Vector3(65f, 0f, 0f);
        ClearChar();
        SetCheckCount();

        playerSlot0Type = ECardType.Unknown;
        playerSlot1Type = ECardType.Unknown;
    }

    /// <summary>
    /// Sets the first set number at which SkillCheckAndUse may fire. Random.Range with ints
    /// excludes its maximum, so stage 2 gives 1 or 2, stage 5 gives 1 to 3, and stage 4 always
    /// gives 2. Other stages keep 0, so the first check passes for any set number of 0 or more.
    /// </summary>
    public void SetCheckCount()
    {
        if (StageNum == 2)
        {
            setCheckCount = Random.Range(1, 3);
        }

        if (StageNum == 5)
        {
            setCheckCount = Random.Range(1, 4);
        }
        if (StageNum == 4)
        {
            setCheckCount = 2;
        }
    }

    /// <summary>
    /// Runs after animation each frame and pushes the faded colours into the "_EColor" property of
    /// every material on the eight spine renderers. Renderer.materials hands back per-renderer
    /// material instances, so the tint affects only these renderers.
    /// </summary>
    private void LateUpdate()
    {
        // Unity's overloaded == treats destroyed objects as null, which ?. on its own would not,
        // so both checks are used before GetComponent.
        var renderer1 = spineAnim == null ? null : spineAnim?.GetComponent<Renderer>();
        var renderer2 = spineAnimArm1 == null ? null : spineAnimArm1?.GetComponent<Renderer>();
        var renderer3 = spineAnimArm2 == null ? null : spineAnimArm2?.GetComponent<Renderer>();
        var renderer4 = spineAnimOther == null ? null : spineAnimOther?.GetComponent<Renderer>();
        if (renderer1 != null)
        {
            foreach (var item in renderer1.materials)
            {
                item.SetColor("_EColor", enemyColor);
            }
        }

        if (renderer2 != null)
        {
            foreach (var item in renderer2.materials)
            {
                item.SetColor("_EColor", enemyColor);
            }
        }

        if (renderer3 != null)
        {
            foreach (var item in renderer3.materials)
            {
                item.SetColor("_EColor", enemyColor);
            }
        }

        if (renderer4 != null)
        {
            foreach (var item in renderer4.materials)
            {
                item.SetColor("_EColor", enemyColor);
            }
        }

        // While the enemy has any alpha, the mana particle is paused. Once alpha is 0 it plays
        // again, although FadeOutChar then deactivates the object.
        if (manaObj != null && enemyColor.a > 0f && manaObj?.GetComponent<ParticleSystem>() != null)
        {
            manaObj.GetComponent<ParticleSystem>().Pause();
        }
        else if (manaObj != null)
        {
            if (manaObj?.GetComponent<ParticleSystem>() != null)
            {
                manaObj.GetComponent<ParticleSystem>().Play();
            }
        }

        // A fully transparent character casts no shadow. Any alpha above 0, even during a fade,
        // turns shadows on.
        if (renderer1 != null)
            renderer1.shadowCastingMode = enemyColor.a > 0f ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
        if (renderer2 != null)
            renderer2.shadowCastingMode = enemyColor.a > 0f ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
        if (renderer3 != null)
            renderer3.shadowCastingMode = enemyColor.a > 0f ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
        if (renderer4 != null)
            renderer4.shadowCastingMode = enemyColor.a > 0f ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;




        // The same tint and shadow steps repeat for the owner renderers with ownerColor.
        renderer1 = ownerSpineAnim == null ? null : ownerSpineAnim?.GetComponent<Renderer>();
        renderer2 = ownerSpineAnimArm1 == null ? null : ownerSpineAnimArm1?.GetComponent<Renderer>();
        renderer3 = ownerSpineAnimArm2 == null ? null : ownerSpineAnimArm2?.GetComponent<Renderer>();
        renderer4 = ownerSpineAnimOther == null ? null : ownerSpineAnimOther?.GetComponent<Renderer>();
        if (renderer1 != null)
        {
            foreach (var item in renderer1.materials)
            {
                item.SetColor("_EColor", ownerColor);
            }
        }

        if (renderer2 != null)
        {
            foreach (var item in renderer2.materials)
            {
                item.SetColor("_EColor", ownerColor);
            }
        }

        if (renderer3 != null)
        {
            foreach (var item in renderer3.materials)
            {
                item.SetColor("_EColor", ownerColor);
            }
        }

        if (renderer4 != null)
        {
            foreach (var item in renderer4.materials)
            {
                item.SetColor("_EColor", ownerColor);
            }
        }

        if (renderer1 != null)
            renderer1.shadowCastingMode = ownerColor.a > 0f ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
        if (renderer2 != null)
            renderer2.shadowCastingMode = ownerColor.a > 0f ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
        if (renderer3 != null)
            renderer3.shadowCastingMode = ownerColor.a > 0f ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
        if (renderer4 != null)
            renderer4.shadowCastingMode = ownerColor.a > 0f ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
    }

    /// <summary>
    /// With ReEndChar set, the owner is hidden and the enemy is shown fully white at once, and no
    /// material values change. Otherwise "_Value" is set to 0 on every material of all eight
    /// renderers and both colours become clear, so the next LateUpdate paints both characters
    /// transparent.
    /// </summary>
    private void ClearChar()
    {
        if (ReEndChar)
        {
            ownerColor = Color.clear;
            enemyColor = Color.white;
            return;
        }

        // Each renderer is fetched with the same null-safe pattern LateUpdate uses, and a missing
        // animator skips its block.
        var renderer1 = spineAnim == null ? null : spineAnim?.GetComponent<Renderer>();
        var renderer2 = spineAnimArm1 == null ? null : spineAnimArm1?.GetComponent<Renderer>();
        var renderer3 = spineAnimArm2 == null ? null : spineAnimArm2?.GetComponent<Renderer>();
        var renderer4 = spineAnimOther == null ? null : spineAnimOther?.GetComponent<Renderer>();
        if (renderer1 != null)
        {
            foreach (var item in renderer1.materials)
            {
                item.SetFloat("_Value", 0);
            }
        }

        if (renderer2 != null)
        {
            foreach (var item in renderer2.materials)
            {
                item.SetFloat("_Value", 0);
            }
        }

        if (renderer3 != null)
        {
            foreach (var item in renderer3.materials)
            {
                item.SetFloat("_Value", 0);
            }
        }

        if (renderer4 != null)
        {
            foreach (var item in renderer4.materials)
            {
                item.SetFloat("_Value", 0);
            }
        }




        // The owner renderers get the same "_Value" reset.
        renderer1 = ownerSpineAnim == null ? null : ownerSpineAnim?.GetComponent<Renderer>();
        renderer2 = ownerSpineAnimArm1 == null ? null : ownerSpineAnimArm1?.GetComponent<Renderer>();
        renderer3 = ownerSpineAnimArm2 == null ? null : ownerSpineAnimArm2?.GetComponent<Renderer>();
        renderer4 = ownerSpineAnimOther == null ? null : ownerSpineAnimOther?.GetComponent<Renderer>();
        if (renderer1 != null)
        {
            foreach (var item in renderer1.materials)
            {
                item.SetFloat("_Value", 0);
            }
        }

        if (renderer2 != null)
        {
            foreach (var item in renderer2.materials)
            {
                item.SetFloat("_Value", 0);
            }
        }

        if (renderer3 != null)
        {
            foreach (var item in renderer3.materials)
            {
                item.SetFloat("_Value", 0);
            }
        }

        if (renderer4 != null)
        {
            foreach (var item in renderer4.materials)
            {
                item.SetFloat("_Value", 0);
            }
        }

        ownerColor = Color.clear;
        enemyColor = Color.clear;
    }

    /// <summary>
    /// Runs as a coroutine. ClearChar is called, then one frame is yielded, then it is called again
    /// and the mana particle is switched off, so the hidden state holds after other objects' Start
    /// methods have run.
    /// </summary>
    protected IEnumerator Start()
    {
        // Lets SetAnimation drive the enemy animators without waiting for FadeInChar to set the
        // flag.
        if (ReEndChar)
        {
            isEnemy = true;
        }

        // Fades are started as coroutines on this object, so they stop if this object is disabled.
        talker.FadeInCharCommandEvent += () => StartCoroutine(FadeInChar());
        talker.FadeOutCharCommandEvent += () => StartCoroutine(FadeOutChar());
        // At stages 1 and 3 the mana particle follows the fade commands as well.
        if (StageNum == 1 || StageNum == 3)
        {
            talker.FadeInCharCommandEvent += () => manaParticle?.ActiveMana(true);
            talker.FadeOutCharCommandEvent += () => manaParticle?.ActiveMana(false);
        }

        talker.FadeInOwnerCommandEvent += () => StartCoroutine(FadeInOwner());
        // Each talker command maps to one scene transition below.
        talker.ExitCommandEvent += ExitCommand;
        talker.RestartCommandEvent += RestartCommand;
        talker.RestartCommandEvent2 += Restart2Command;
        talker.RestartCommandEvent3 += Restart3Command;
        talker.RestartCommandEvent4 += Restart4Command;
        // Hidden until FadeInChar activates it.
        if (manaObj != null)
        {
            manaObj.SetActive(false);
        }

        ClearChar();
        yield return null;
        ClearChar();
        manaParticle?.ActiveMana(false);
    }




    /// <summary>
    /// Compares against the key recorded last, not the animator's live state.
    /// </summary>
    public bool isLastAnimationIdle()
    {
        return lastAnimationkey == "Idle";
    }
    /// <summary>
    /// Crossfades every animator of one set to the state named key on layer 0. The enemy set plays
    /// when isEnemy is true and the owner set when it is false, so one call never drives both.
    /// </summary>
    public void SetAnimation(string key, bool forceIdle = false)
    {
        // If the base layer already sits in "HidingIdle", a new "Hiding" request is recorded but
        // not replayed.
        if (key == "Hiding")
        {
            var state = spineAnim.GetCurrentAnimatorStateInfo(0);
            if (state.IsName("HidingIdle"))
            {
                lastAnimationkey = key;
                return;
            }
        }

        if (spineAnim != null)
        {
            // Nothing plays on a hidden animator object, and lastAnimationkey also stays unchanged
            // in that case.
            if (spineAnim?.gameObject.activeInHierarchy == true && isEnemy)
            {
                lastAnimationkey = key;

                // Crossfade times for the enemy set: 0 with forceIdle, 0.05 s for Joy or Angry_In
                // at stages 6, 11 and 12, 0.1 s for other keys there, 0.05 s for Appear or Hiding,
                // and 0.3 s otherwise. For example, Idle at stage 3 fades over 0.3 s.
                if (forceIdle == true)
                {
                    spineAnim?.CrossFadeInFixedTime(key, 0, 0);
                    spineAnimArm1?.CrossFadeInFixedTime(key, 0, 0);
                    spineAnimArm2?.CrossFadeInFixedTime(key, 0, 0);
                    spineAnimOther.CrossFadeInFixedTime(key, 0, 0);
                }
                else if ((key == "Joy" && (StageNum == 6 || StageNum == 11 || StageNum == 12)))
                {
                    spineAnim?.CrossFadeInFixedTime(key, 0.05f, 0);
                    spineAnimArm1?.CrossFadeInFixedTime(key, 0.05f, 0);
                    spineAnimArm2?.CrossFadeInFixedTime(key, 0.05f, 0);
                    spineAnimOther.CrossFadeInFixedTime(key, 0.05f, 0);
                }
                else if (key == "Angry_In" && (StageNum == 6 || StageNum == 11 || StageNum == 12))
                {
                    spineAnim?.CrossFadeInFixedTime(key, 0.05f, 0);
                    spineAnimArm1?.CrossFadeInFixedTime(key, 0.05f, 0);
                    spineAnimArm2?.CrossFadeInFixedTime(key, 0.05f, 0);
                    spineAnimOther.CrossFadeInFixedTime(key, 0.05f, 0);
                }
                else if (StageNum == 6 || StageNum == 11 || StageNum == 12)
                {
                    spineAnim?.CrossFadeInFixedTime(key, 0.1f, 0);
                    spineAnimArm1?.CrossFadeInFixedTime(key, 0.1f, 0);
                    spineAnimArm2?.CrossFadeInFixedTime(key, 0.1f, 0);
                    spineAnimOther.CrossFadeInFixedTime(key, 0.1f, 0);
                }
                else if (key == "Appear" || key == "Hiding")
                {
                    spineAnim?.CrossFadeInFixedTime(key, 0.05f, 0);
                    spineAnimArm1?.CrossFadeInFixedTime(key, 0.05f, 0);
                    spineAnimArm2?.CrossFadeInFixedTime(key, 0.05f, 0);
                    spineAnimOther.CrossFadeInFixedTime(key, 0.05f, 0);
                }
                else
                {
                    spineAnim?.CrossFadeInFixedTime(key, 0.3f, 0);
                    spineAnimArm1?.CrossFadeInFixedTime(key, 0.3f, 0);
                    spineAnimArm2?.CrossFadeInFixedTime(key, 0.3f, 0);
                    spineAnimOther.CrossFadeInFixedTime(key, 0.3f, 0);
                }




            }
        }

        if (ownerSpineAnim != null)
        {
            // The owner path ignores forceIdle. Stage 8 uses 0.05 s for Joy and Angry_In and 0.1 s
            // otherwise. Elsewhere Angry_In takes 0.05 s, Appear or Hiding 0.1 s, and anything
            // else 0.3 s. Each branch returns, so only one crossfade duration applies per call.
            if (ownerSpineAnim?.gameObject.activeInHierarchy == true && !isEnemy)
            {
                lastAnimationkey = key;

                if ((key == "Joy" && StageNum == 8))
                {
                    ownerSpineAnim?.CrossFadeInFixedTime(key, 0.05f, 0);
                    ownerSpineAnimArm1?.CrossFadeInFixedTime(key, 0.05f, 0);
                    ownerSpineAnimArm2?.CrossFadeInFixedTime(key, 0.05f, 0);
                    ownerSpineAnimOther.CrossFadeInFixedTime(key, 0.05f, 0);

                    return;
                }

                if (key == "Angry_In" && StageNum == 8)
                {
                    ownerSpineAnim?.CrossFadeInFixedTime(key, 0.05f, 0);
                    ownerSpineAnimArm1?.CrossFadeInFixedTime(key, 0.05f, 0);
                    ownerSpineAnimArm2?.CrossFadeInFixedTime(key, 0.05f, 0);
                    ownerSpineAnimOther.CrossFadeInFixedTime(key, 0.05f, 0);

                    return;
                }
                if (StageNum == 8)
                {
                    ownerSpineAnim?.CrossFadeInFixedTime(key, 0.1f, 0);
                    ownerSpineAnimArm1?.CrossFadeInFixedTime(key, 0.1f, 0);
                    ownerSpineAnimArm2?.CrossFadeInFixedTime(key, 0.1f, 0);
                    ownerSpineAnimOther.CrossFadeInFixedTime(key, 0.1f, 0);

                    return;
                }
                if (key == "Angry_In")
                {
                    ownerSpineAnim?.CrossFadeInFixedTime(key, 0.05f, 0);
                    ownerSpineAnimArm1?.CrossFadeInFixedTime(key, 0.05f, 0);
                    ownerSpineAnimArm2?.CrossFadeInFixedTime(key, 0.05f, 0);
                    ownerSpineAnimOther.CrossFadeInFixedTime(key, 0.05f, 0);

                    return;
                }

                if (key == "Appear" || key == "Hiding")
                {
                    ownerSpineAnim?.CrossFadeInFixedTime(key, 0.1f, 0);
                    ownerSpineAnimArm1?.CrossFadeInFixedTime(key, 0.1f, 0);
                    ownerSpineAnimArm2?.CrossFadeInFixedTime(key, 0.1f, 0);
                    ownerSpineAnimOther.CrossFadeInFixedTime(key, 0.1f, 0);

                    return;
                }
                ownerSpineAnim?.CrossFadeInFixedTime(key, 0.3f, 0);
                ownerSpineAnimArm1?.CrossFadeInFixedTime(key, 0.3f, 0);
                ownerSpineAnimArm2?.CrossFadeInFixedTime(key, 0.3f, 0);
                ownerSpineAnimOther.CrossFadeInFixedTime(key, 0.3f, 0);
            }
        }
    }

    /// <summary>
    /// Enabling activates the matching object and restarts its particles. Disabling only
    /// deactivates the object.
    /// </summary>
    public void SetManaEnable(EManaType manaType, bool enable = true)
    {
        if (enable)
        {
            // Find runs once per line, so the same first matching entry is looked up twice.
            manaParticleDict.Find(x => x.type == manaType).ps.gameObject.SetActive(true);
            manaParticleDict.Find(x => x.type == manaType).ps.Play();
        }
        else
        {
            manaParticleDict.Find(x => x.type == manaType).ps.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adds two dice chosen by stage for stages 0 to 5, with stage 0 getting two Basic dice. Other
    /// stages add nothing. The character argument is not read.
    /// </summary>
    public override void StartSpecialDiceSelection(MCharacter character)
    {
        if (StageNum == 5)
        {
            _pocket.Insert(MDice.EDiceType.SpecialSnake);
            _pocket.Insert(MDice.EDiceType.SpecialLizard);
        }
        if (StageNum == 4)
        {
            _pocket.Insert(MDice.EDiceType.SpecialWolf);
            _pocket.Insert(MDice.EDiceType.SpecialDog);
        }
        if (StageNum == 3)
        {
            _pocket.Insert(MDice.EDiceType.SpecialPelican);
            _pocket.Insert(MDice.EDiceType.SpecialEagle);
        }
        if (StageNum == 2)
        {
            _pocket.Insert(MDice.EDiceType.SpecialFox);
            _pocket.Insert(MDice.EDiceType.SpecialCat);
        }
        if (StageNum == 1)
        {
            _pocket.Insert(MDice.EDiceType.SpecialGorilla);
            _pocket.Insert(MDice.EDiceType.SpecialMonkey);
        }
        if (StageNum == 0)
        {
            _pocket.Insert(MDice.EDiceType.Basic);
            _pocket.Insert(MDice.EDiceType.Basic);
        }
    }

    /// <summary>
    /// Chooses the die for the next roll. A lone crow special is taken only when there are no
    /// normal dice. A lone non-crow special is always taken. With two or more specials it keeps
    /// drawing at random until the draw is not a crow. Otherwise the first normal die is used. For
    /// example, specials [Crow] with normals [Basic] falls through to normals[0].
    /// </summary>
    public override void StartDiceSelection()
    {
        var specials = GetPocket().GetSpecialDices();
        if (specials.Count == 1 && specials[0].Type == MDice.EDiceType.SpecialCrow && GetPocket().GetNormalDices().Count == 0)
        {
            currentSelectedDice = specials[0];
        }
        else if (specials.Count == 1 && specials[0].Type != MDice.EDiceType.SpecialCrow)
        {
            currentSelectedDice = specials[0];
        }
        else if (specials.Count > 1)
        {
            do
            {
                currentSelectedDice = specials[Random.Range(0, specials.Count)];

            } while (currentSelectedDice.Type == MDice.EDiceType.SpecialCrow);
        }
        else
        {
            var normals = GetPocket().GetNormalDices();
            currentSelectedDice = normals[0];
        }
    }
    public MDice GetCurrentSelectedDice()
    {
        return currentSelectedDice;
    }

    /// <summary>
    /// At stage 3 the result is always 6 and the die's own Roll is never called. Crow, Monkey, Fox,
    /// Wolf and Dog dice also have the physical dice material swapped with argument 6 first. Other
    /// stages return the selected die's roll.
    /// </summary>
    public override int RolltheDice()
    {
        if ((currentSelectedDice.Type == MDice.EDiceType.SpecialCrow ||
             currentSelectedDice.Type == MDice.EDiceType.SpecialMonkey ||
             currentSelectedDice.Type == MDice.EDiceType.SpecialFox ||
             currentSelectedDice.Type == MDice.EDiceType.SpecialWolf ||
             currentSelectedDice.Type == MDice.EDiceType.SpecialDog) && StageNum == 3)
        {
            phyDice.ExchangeNormalMaterial(6);
        }

        if (StageNum == 3)
        {
            return 6;
        }

        return currentSelectedDice.Roll();
    }

    /// <summary>
    /// Scans the first six hand slots. Each Carnivore card is made visible and handed to the right
    /// field, and each Herbivore card to the left field. The loops do not break, so every match is
    /// passed to SetCardData in turn. Both fields then build their card objects and drop the alpha
    /// material.
    /// </summary>
    public void Tutorial()
    {
        for (int i = 0; i < 6; i++)
        {
            if (_hand.AllHandSlots()[i].GetCard().GetCardType() == ECardType.Carnivore)
            {
                _hand.AllHandSlots()[i].GetCard().GetComponents<Renderer>().ToList().All(x => x.enabled = true);
                _field.GetRightField().SetCardData(_hand.AllHandSlots()[i].GetCard(), _hand);
            }
        }

        _field.GetRightField().SetCardObject();
        _field.GetRightField().GetCardData().SetAlphaMaterial(false);

        for (int i = 0; i < 6; i++)
        {
            if (_hand.AllHandSlots()[i].GetCard().GetCardType() == ECardType.Herbivore)
            {
                _hand.AllHandSlots()[i].GetCard().GetComponents<Renderer>().ToList().All(x => x.enabled = true);
                _field.GetLeftField().SetCardData(_hand.AllHandSlots()[i].GetCard(), _hand);
            }
        }
        _field.GetLeftField().SetCardObject();
        _field.GetLeftField().GetCardData().SetAlphaMaterial(false);
    }

    /// <summary>
    /// After the base draw, the renderers on the first six hand cards are hidden at once, without
    /// waiting for the next Update.
    /// </summary>
    public override void GetCard()
    {
        base.GetCard();

        for (int i = 0; i < 6; i++)
        {
            _hand.AllHandSlots()[i].GetCard().GetComponents<Renderer>().ToList().All(x => { x.enabled = false; return true; });
        }
    }

    /// <summary>
    /// Chooses and places the enemy's two field cards. In this logic the right field faces the
    /// player's slot 0 and the left field faces slot 1. It first refreshes the guesses from what
    /// the player showed, then takes one of three paths: two given cards with both guesses known,
    /// two given cards otherwise, or a search of the hand for two computed types.
    /// </summary>
    public virtual void PutCardToSlot(MPlayer player, bool alreadyKnown = false)
    {
        var handSlots = _hand.ActiveHandSlots();
        // Without prior knowledge the guesses start from Unknown. With it, CatchPlayerCardPut may
        // fill them from the player's real cards at stage 4.
        if (!alreadyKnown)
        {
            playerSlot0Type = ECardType.Unknown;
            playerSlot1Type = ECardType.Unknown;
        }
        else
        {
            CatchPlayerCardPut(player);
        }




        // A slot counts as read when it was face up. At stage 1 the reading is reversed and a slot
        // counts when it was face down.
        var slot0Read = player.GetSlot(0).GetWasFront();
        var slot1Read = player.GetSlot(1).GetWasFront();
        if (StageNum == 1)
        {
            slot0Read = player.GetSlot(0).GetWasBack();
            slot1Read = player.GetSlot(1).GetWasBack();
        }

        if (slot0Read == true)
        {
            playerSlot0Type = player.GetSlot(0).GetCardData().GetCardType();
        }

        if (slot1Read == true)
        {
            playerSlot1Type = player.GetSlot(1).GetCardData().GetCardType();
        }

        // Example: slot0 guess 1 and slot1 guess 0 with given cards of types 2 and 1. Card 0 has
        // type 2, which equals (1 + 1) % 3, so it goes right against slot 0 and card 1 goes left.
        // If no card counters a guess, a card of the same type is lined up with it instead. After
        // that RandOver 1 or 2 forces an order, and otherwise a coin flip decides.
        if (playerHadThisTurn.Count == 2 && playerSlot0Type != ECardType.Unknown && playerSlot1Type != ECardType.Unknown)
        {
            // 카드를 이겨야하는 경우가 우선.
            if (playerHadThisTurn[0].GetCardType() == (ECardType)(((int)playerSlot0Type + 1) % 3))
            {
                _field.GetRightField().SetCardData(playerHadThisTurn[0], _hand);
                _field.GetLeftField().SetCardData(playerHadThisTurn[1], _hand);
            }
            else if (playerHadThisTurn[0].GetCardType() == (ECardType)(((int)playerSlot1Type + 1) % 3))
            {
                _field.GetRightField().SetCardData(playerHadThisTurn[1], _hand);
                _field.GetLeftField().SetCardData(playerHadThisTurn[0], _hand);
            }

            else if (playerHadThisTurn[1].GetCardType() == (ECardType)(((int)playerSlot0Type + 1) % 3))
            {
                _field.GetRightField().SetCardData(playerHadThisTurn[1], _hand);
                _field.GetLeftField().SetCardData(playerHadThisTurn[0], _hand);
            }
            else if (playerHadThisTurn[1].GetCardType() == (ECardType)(((int)playerSlot1Type + 1) % 3))
            {
                _field.GetRightField().SetCardData(playerHadThisTurn[0], _hand);
                _field.GetLeftField().SetCardData(playerHadThisTurn[1], _hand);
            }
            // 그 다음 계획
            else if (playerHadThisTurn[0].GetCardType() == playerSlot0Type)
            {
                _field.GetRightField().SetCardData(playerHadThisTurn[0], _hand);
                _field.GetLeftField().SetCardData(playerHadThisTurn[1], _hand);
            }
            else if (playerHadThisTurn[0].GetCardType() == playerSlot1Type)
            {
                _field.GetRightField().SetCardData(playerHadThisTurn[1], _hand);
                _field.GetLeftField().SetCardData(playerHadThisTurn[0], _hand);
            }
            else if (playerHadThisTurn[1].GetCardType() == playerSlot0Type)
            {
                _field.GetRightField().SetCardData(playerHadThisTurn[1], _hand);
                _field.GetLeftField().SetCardData(playerHadThisTurn[0], _hand);
            }
            else if (playerHadThisTurn[1].GetCardType() == playerSlot1Type)
            {
                _field.GetRightField().SetCardData(playerHadThisTurn[0], _hand);
                _field.GetLeftField().SetCardData(playerHadThisTurn[1], _hand);
            }
            else if (RandOver == 1)
            {
                _field.GetRightField().SetCardData(playerHadThisTurn[0], _hand);
                _field.GetLeftField().SetCardData(playerHadThisTurn[1], _hand);
            }
            else if (RandOver == 2)
            {
                _field.GetRightField().SetCardData(playerHadThisTurn[1], _hand);
                _field.GetLeftField().SetCardData(playerHadThisTurn[0], _hand);
            }
            // 그냥 랜덤
            else if (Random.Range(0, 2) == 0)
            {
                _field.GetRightField().SetCardData(playerHadThisTurn[0], _hand);
                _field.GetLeftField().SetCardData(playerHadThisTurn[1], _hand);
            }
            else
            {
                _field.GetRightField().SetCardData(playerHadThisTurn[1], _hand);
                _field.GetLeftField().SetCardData(playerHadThisTurn[0], _hand);
            }


            // Both fields build their objects and turn off the alpha material so the placed cards
            // render opaque.
            _field.GetLeftField().SetCardObject();
            _field.GetRightField().SetCardObject();

            _field.GetLeftField().GetCardData().SetAlphaMaterial(false);
            _field.GetRightField().GetCardData().SetAlphaMaterial(false);
            return;
        }

        // With two given cards but an incomplete guess, the order is a plain coin flip.
        if (playerHadThisTurn.Count == 2)
        {
            if (Random.Range(0, 2) == 0)
            {
                _field.GetRightField().SetCardData(playerHadThisTurn[0], _hand);
                _field.GetLeftField().SetCardData(playerHadThisTurn[1], _hand);
            }
            else
            {
                _field.GetRightField().SetCardData(playerHadThisTurn[1], _hand);
                _field.GetLeftField().SetCardData(playerHadThisTurn[0], _hand);
            }

            _field.GetLeftField().SetCardObject();
            _field.GetRightField().SetCardObject();

            _field.GetLeftField().GetCardData().SetAlphaMaterial(false);
            _field.GetRightField().GetCardData().SetAlphaMaterial(false);
            return;
        }

        ECardType a;
        ECardType b;

        // a is the type for the left field and b for the right. Each is the counter to the guess
        // for the player slot it faces.
        if (playerSlot0Type != ECardType.Unknown && playerSlot1Type != ECardType.Unknown)
        {
            a = (ECardType)(((int)playerSlot1Type + 1) % 3);
            b = (ECardType)(((int)playerSlot0Type + 1) % 3);
        }
        else if (playerSlot0Type != ECardType.Unknown && playerSlot1Type == ECardType.Unknown)
        {
            // With only slot 0 known, b counters it. At stage 2 with more than two active hand
            // slots, a counters the player's real slot 1 card and is bumped by one if it equals b.
            // Otherwise a = (b + 1 or 2) % 3, which always differs from b. Example: b = 0 and a
            // roll of 2 give a = 2.
            b = (ECardType)(((int)playerSlot0Type + 1) % 3);
            if (StageNum == 2 && _hand.ActiveHandSlots().Length > 2)
            {
                a = (ECardType)(((int)player.GetSlot(1).GetCardData().GetCardType() + 1) % 3);
                a = a == b ? (ECardType)(((int)a + 1) % 3) : a;
            }
            else
            {
                a = (ECardType)((int)(b + Random.Range(1, 3)) % 3);
            }
        }
        else if (playerSlot0Type == ECardType.Unknown && playerSlot1Type != ECardType.Unknown)
        {
            // The mirror case: a counters the known slot 1 guess, and b is derived from the real
            // slot 0 card at stage 2 or as a type different from a.
            a = (ECardType)(((int)playerSlot1Type + 1) % 3);
            if (StageNum == 2 && _hand.ActiveHandSlots().Length > 2)
            {
                b = (ECardType)(((int)player.GetSlot(0).GetCardData().GetCardType() + 1) % 3);
                b = a == b ? (ECardType)(((int)b + 1) % 3) : b;
            }
            else
            {
                b = (ECardType)((int)(a + Random.Range(1, 3)) % 3);
            }
        }
        else
        {
            // With nothing known, stage 2 with more than two active hand slots counters the
            // player's real slot 0 card and bumps it if that equals the real slot 1 card. Other
            // cases pick a at random. b is then always a different type from a.
            if (StageNum == 2 && _hand.ActiveHandSlots().Length > 2)
            {
                a = (ECardType)(((int)player.GetSlot(0).GetCardData().GetCardType() + 1) % 3);
                a = a == player.GetSlot(1).GetCardData().GetCardType() ? (ECardType)(((int)a + 1) % 3) : a;
            }
            else
            {
                a = (ECardType)Random.Range(0, 3);

            }
            b = (ECardType)((int)(a + Random.Range(1, 3)) % 3);
        }

        // The first active hand card of type a goes left and the first of type b goes right. If no
        // card has the type, that field's data is not set here.
        for (int i = 0; i < _hand.ActiveHandSlots().Length; i++)
        {
            if (_hand.ActiveHandSlots()[i].GetCard().GetCardType() == a)
            {
                _field.GetLeftField().SetCardData(_hand.ActiveHandSlots()[i].GetCard(), _hand);
                break;
            }
        }

        _field.GetLeftField().SetCardObject();

        for (int i = 0; i < _hand.ActiveHandSlots().Length; i++)
        {
            if (_hand.ActiveHandSlots()[i].GetCard().GetCardType() == b)
            {
                _field.GetRightField().SetCardData(_hand.ActiveHandSlots()[i].GetCard(), _hand);
                break;
            }
        }

        _field.GetRightField().SetCardObject();

        _field.GetLeftField().GetCardData().SetAlphaMaterial(false);
        _field.GetRightField().GetCardData().SetAlphaMaterial(false);
    }


    /// <summary>
    /// Marks the player's cards as seen if either slot is open. The rest runs only in the
    /// CardChange phase. At stage 4 with an unchecked note, the guesses are taken from the player's
    /// real cards.
    /// </summary>
    public virtual void EndFreeTalking()
    {
        if (player.GetLeftSlotOpened() || player.GetRightSlotOpened())
        {
            player.SetWasFront(true);
        }

        if (MMainGameLogic.currentPhase != EPhase.CardChange)
            return;

        if (StageNum == 4 && noteNotChecked == true)
        {
            playerSlot0Type = player.GetSlot(0).GetCardData().GetCardType();
            playerSlot1Type = player.GetSlot(1).GetCardData().GetCardType();
        }



        // s0 and s1 are the types the enemy can see now. At stage 1 that means the closed slots.
        var s0 = ECardType.Unknown;
        var s1 = ECardType.Unknown;

        if (StageNum != 1)
        {
            s0 = player.GetLeftSlotOpened() ? player.GetLeftCard().GetCardType() : s0;
            s1 = player.GetRightSlotOpened() ? player.GetRightCard().GetCardType() : s1;
        }
        else
        {
            s0 = !player.GetLeftSlotOpened() ? player.GetLeftCard().GetCardType() : s0;
            s1 = !player.GetRightSlotOpened() ? player.GetRightCard().GetCardType() : s1;
        }

        // If a guess matches the visible card in the opposite slot, the cards are taken to have
        // crossed and the guesses swap. Example: guesses (A, B) with s1 = A and s0 Unknown become
        // (B, A).
        if ((playerSlot0Type == s1 && playerSlot0Type != ECardType.Unknown && s1 != ECardType.Unknown) ||
            (playerSlot1Type == s0 && playerSlot1Type != ECardType.Unknown && s0 != ECardType.Unknown))
        {
            ECardType e = playerSlot1Type;
            ECardType f = playerSlot0Type;
            playerSlot0Type = e;
            playerSlot1Type = f;
        }

        // When both cards are visible, the guesses are simply replaced.
        if (s0 != ECardType.Unknown && s1 != ECardType.Unknown)
        {
            playerSlot0Type = s0;
            playerSlot1Type = s1;
        }


    }


    /// <summary>
    /// Updates the guesses from face-up player slots and then decides whether to call ChangeSlot.
    /// The first matching branch in the cascade below wins, and an empty branch means the current
    /// order is kept. isThreeDeck is true when the player's hand has exactly two active slots.
    /// </summary>
    public virtual void ChangeOrNot(MPlayer player)
    {
        bool isThreeDeck = player.GetHand().ActiveHandSlots().Length == 2;
        var a = player.GetSlot(0);
        var b = player.GetSlot(1);

        var aFront = a.GetIsFront();
        var bFront = b.GetIsFront();

        // At stage 1 a slot counts as showing when it is face down.
        if (StageNum == 1)
        {
            aFront = !a.GetIsFront();
            bFront = !b.GetIsFront();
        }

        if (aFront && bFront)
        {
            playerSlot0Type = a.GetCardData().GetCardType();
            playerSlot1Type = b.GetCardData().GetCardType();
        }
        else if (aFront)
        {
            if (isThreeDeck)
            {
                playerSlot1Type = b.GetCardData().GetCardType();
            }
            else if (playerSlot0Type != ECardType.Unknown && playerSlot1Type == a.GetCardData().GetCardType())
            {
                playerSlot1Type = playerSlot0Type;
            }
            else if (playerSlot0Type != ECardType.Unknown && playerSlot0Type != a.GetCardData().GetCardType())
            {
                playerSlot1Type = playerSlot0Type;
            }

            playerSlot0Type = a.GetCardData().GetCardType();

        }
        else if (bFront)
        {
            if (isThreeDeck)
            {
                playerSlot0Type = a.GetCardData().GetCardType();
            }
            else if (playerSlot1Type != ECardType.Unknown && playerSlot0Type == b.GetCardData().GetCardType())
            {
                playerSlot0Type = playerSlot1Type;
            }
            else if (playerSlot1Type != ECardType.Unknown && playerSlot1Type != b.GetCardData().GetCardType())
            {
                playerSlot0Type = playerSlot1Type;
            }

            playerSlot1Type = b.GetCardData().GetCardType();
        }

        // Uses the enemy's own slots, GetSlot, against the player's slots, player.GetSlot. Here
        // own slot 1 is paired with the player's slot 0 and own slot 0 with the player's slot 1.
        var slot0WasBack = player.GetSlot(0).GetWasBack();
        var slot1WasBack = player.GetSlot(1).GetWasBack();

        // At stage 1, if neither player slot was ever face down, the enemy swaps when an own card
        // counters the player card in the same-numbered slot, moving the counter across to face
        // it.
        if (StageNum == 1 && !slot0WasBack && !slot1WasBack)
        {
            if (((int)GetSlot(0).GetCardData().GetCardType() + 1) % 3 == (int)player.GetSlot(0).GetCardData().GetCardType())
            {
                ChangeSlot();
                return;
            }
            else if (((int)GetSlot(1).GetCardData().GetCardType() + 1) % 3 == (int)player.GetSlot(1).GetCardData().GetCardType())
            {
                ChangeSlot();
                return;
            }
        }


        else if ((playerSlot0Type != ECardType.Unknown && player.GetSlot(0).GetIsFront() && (int)GetSlot(1).GetCardData().GetCardType() == ((int)playerSlot0Type + 1) % 3)
            || (playerSlot1Type != ECardType.Unknown && player.GetSlot(1).GetIsFront() && (int)GetSlot(0).GetCardData().GetCardType() == ((int)playerSlot1Type + 1) % 3))
        {
            // 카드 승패가 이해된 경우.
        }
        else if (playerSlot0Type != ECardType.Unknown && player.GetSlot(0).GetIsFront() && (int)GetSlot(0).GetCardData().GetCardType() == ((int)playerSlot0Type + 1) % 3)
        {
            // Own slot 0 counters the player's shown slot 0 card, so a swap puts it where it faces
            // that card.
            ChangeSlot();
        }
        else if (playerSlot1Type != ECardType.Unknown && player.GetSlot(1).GetIsFront() && (int)GetSlot(1).GetCardData().GetCardType() == ((int)playerSlot1Type + 1) % 3)
        {
            // The same move for a counter sitting in own slot 1.
            ChangeSlot();
        }
        else if (MMainGameLogic.SkillUsedThisSet && !noteNotChecked && StageNum == 4 && !aFront && !bFront)
        {
            // After a stage 4 skill this set, with the note checked and nothing showing, the enemy
            // swaps when its two slots hold each other's recorded types, restoring the recorded
            // order.
            if (mySlot0Type == GetSlot(1).GetCardData().GetCardType() &&
                mySlot1Type == GetSlot(0).GetCardData().GetCardType())
            {
                ChangeSlot();
            }
        }
        else if ((int)(playerSlot0Type + 1) % 3 == (int)_field.GetRightField().GetCardData().GetCardType() && (int)(playerSlot1Type + 1) % 3 == (int)_field.GetLeftField().GetCardData().GetCardType())
        {
            // 카드 이득을 얻는 경우
        }
        else if (StageNum == 3 && playerSlot0Type == _field.GetRightField().GetCardData().GetCardType() && playerSlot1Type == _field.GetLeftField().GetCardData().GetCardType() && playerSlot0Type != ECardType.Unknown && playerSlot1Type != ECardType.Unknown)
        {
            // 카드 이득을 얻는 경우
        }
        else if (StageNum == 3 && playerSlot1Type == _field.GetRightField().GetCardData().GetCardType() && playerSlot0Type == _field.GetLeftField().GetCardData().GetCardType() && playerSlot0Type != ECardType.Unknown && playerSlot1Type != ECardType.Unknown)
        {
            // At stage 3, when the guesses equal the field types crosswise, a swap lines up equal
            // types.
            ChangeSlot();
        }
        else if ((int)(playerSlot0Type + 1) % 3 == (int)_field.GetLeftField().GetCardData().GetCardType() && playerSlot0Type != ECardType.Unknown)
        {
            // The counter to the slot 0 guess is on the left field, so a swap brings it to the
            // right, where it faces slot 0.
            ChangeSlot();
        }
        else if ((int)(playerSlot1Type + 1) % 3 == (int)_field.GetRightField().GetCardData().GetCardType() && playerSlot1Type != ECardType.Unknown)
        {
            // The counter to the slot 1 guess is on the right field, so a swap brings it left.
            ChangeSlot();
        }

        else if (isThreeDeck && playerSlot0Type != ECardType.Unknown && ((int)(playerSlot1Type + 1) % 3 == (int)_field.GetRightField().GetCardData().GetCardType()))
        {
            // The three-deck variants check the counter placement with only one guess needing to
            // be known.
            ChangeSlot();
        }
        else if (isThreeDeck && playerSlot1Type != ECardType.Unknown && ((int)(playerSlot0Type + 1) % 3 == (int)_field.GetLeftField().GetCardData().GetCardType()))
        {
            ChangeSlot();
        }
        else if ((int)(playerSlot0Type + 1) % 3 == (int)_field.GetRightField().GetCardData().GetCardType() && playerSlot1Type != ECardType.Unknown)
        {
        }
        else if ((int)(playerSlot1Type + 1) % 3 == (int)_field.GetLeftField().GetCardData().GetCardType() && playerSlot1Type != ECardType.Unknown)
        {
        }
        else if ((int)playerSlot0Type == ((int)_field.GetRightField().GetCardData().GetCardType() + 1) % 3)
        {
            // The player's slot 0 guess counters the enemy's right card, so a swap moves that card
            // away from it.
            ChangeSlot();
        }
        else if ((int)playerSlot1Type == ((int)_field.GetLeftField().GetCardData().GetCardType() + 1) % 3)
        {
            // The player's slot 1 guess counters the left card, so the enemy swaps.
            ChangeSlot();
        }
        else
        {
            // With no rule matched, the enemy swaps with even odds.
            int i = Random.Range(0, 2);
            if (i == 0)
            {
                ChangeSlot();
            }
        }
    }

    /// <summary>
    /// Calls Reverse(false) on both of the enemy's own slots.
    /// </summary>
    public void Open()
    {
        GetSlot(0).Reverse(false);
        GetSlot(1).Reverse(false);
    }

    /// <summary>
    /// The die leaves the pocket at once, and the profile removal is queued as a coroutine so its
    /// visuals play in order with other queued effects.
    /// </summary>
    public void RemoveDice(MDice dice)
    {
        _pocket.Remove(dice);
        MIngameCoroutineManager.instance.SetCoroutineQueue(_diceProfle, _diceProfle.RemoveDice(dice));
    }

    /// <summary>
    /// This swaps card types and front materials between the player's field cards and the enemy's
    /// field cards. The card objects stay in place. It does nothing if any of the four slots is
    /// empty.
    /// </summary>
    public void ExChangePlayerCard(MPlayer player)
    {
        if (GetSlot(0).GetCardData() == null ||
            GetSlot(1).GetCardData() == null || player.GetLeftCard() == null || player.GetRightCard() == null)
        {
            return;
        }

        // When the open states differ, both sides are flipped, which swaps their open states so
        // the face-up or face-down state moves with the card types.
        if (player.GetRightSlotOpened() != GetRightSlotOpened())
        {
            ForceReverseRight();
            player.ForceReverseRight();
        }

        if (player.GetLeftSlotOpened() != GetLeftSlotOpened())
        {
            ForceReverseLeft();
            player.ForceReverseLeft();
        }

        // All four types and material copies are read before anything is written. The player's
        // materials are overwritten first, so the enemy's later writes must use the copies taken
        // here.
        ECardType temp0 = _field.GetLeftField().GetCardData().GetCardType();
        ECardType temp1 = _field.GetRightField().GetCardData().GetCardType();

        ECardType temp2 = player.GetLeftCard().GetCardType();
        ECardType temp3 = player.GetRightCard().GetCardType();

        Material temp4 = new Material(player.GetLeftCard().GetFrontRendererMaterial());
        Material temp5 = new Material(player.GetRightCard().GetFrontRendererMaterial());

        Material temp6 = new Material(_field.GetLeftField().GetCardData().GetFrontRendererMaterial());
        Material temp7 = new Material(_field.GetRightField().GetCardData().GetFrontRendererMaterial());

        player.GetLeftCard().SetCardType(temp0);
        player.GetRightCard().SetCardType(temp1);

        player.GetLeftCard().SetFrontRendererMaterial(temp6);
        player.GetRightCard().SetFrontRendererMaterial(temp7);

        _field.GetLeftField().GetCardData().SetCardType(temp2);
        _field.GetRightField().GetCardData().SetCardType(temp3);

        _field.GetLeftField().GetCardData().SetFrontRendererMaterial(temp4);
        _field.GetRightField().GetCardData().SetFrontRendererMaterial(temp5);
    }

    /// <summary>
    /// Marks the player's cards as seen if a slot is open. The rest applies only at stage 4 while
    /// the note is unchecked, when the guesses come from the player's real slot cards.
    /// </summary>
    public virtual void CatchPlayerCardPut(MPlayer player)
    {
        if (player.GetLeftSlotOpened() || player.GetRightSlotOpened())
        {
            player.SetWasFront(true);
        }

        if (StageNum != 4 || noteNotChecked == false)
            return;


        var slot0Filled = player.GetSlot(0).GetCardData() != null;
        var slot1Filled = player.GetSlot(1).GetCardData() != null;

        if (slot0Filled && slot1Filled)
        {
            playerSlot0Type = player.GetSlot(0).GetCardData().GetCardType();
            playerSlot1Type = player.GetSlot(1).GetCardData().GetCardType();
        }

        // With one slot filled and two or fewer active hand slots, the other guess is the first
        // hand card whose type differs from the placed one, else the second hand card. With more
        // hand slots it is a random type different from the placed one. Example: placed 1 and a
        // roll of 2 give (1 + 2) % 3 = 0.
        if (slot0Filled && !slot1Filled)
        {
            playerSlot0Type = player.GetSlot(0).GetCardData().GetCardType();
            if (player.GetHand().ActiveHandSlots().Length <= 2)
            {
                playerSlot1Type = player.GetHand().ActiveHandSlots()[0].GetCard().GetCardType() == playerSlot0Type ? player.GetHand().ActiveHandSlots()[1].GetCard().GetCardType() : player.GetHand().ActiveHandSlots()[0].GetCard().GetCardType();
            }
            else
            {
                playerSlot1Type = (ECardType)(((int)playerSlot0Type + Random.Range(1, 3)) % 3);
            }
        }

        if (!slot0Filled && slot1Filled)
        {
            playerSlot1Type = player.GetSlot(1).GetCardData().GetCardType();
            if (player.GetHand().ActiveHandSlots().Length <= 2)
            {
                playerSlot0Type = player.GetHand().ActiveHandSlots()[0].GetCard().GetCardType() == playerSlot1Type ? player.GetHand().ActiveHandSlots()[1].GetCard().GetCardType() : player.GetHand().ActiveHandSlots()[0].GetCard().GetCardType();
            }
            else
            {
                playerSlot0Type = (ECardType)(((int)playerSlot1Type + Random.Range(1, 3)) % 3);
            }
        }

        // With both slots empty, the guesses are the first two hand cards or, for bigger hands,
        // two different random types.
        if (!slot0Filled && !slot1Filled)
        {
            if (player.GetHand().ActiveHandSlots().Length <= 2)
            {
                playerSlot0Type = player.GetHand().ActiveHandSlots()[0].GetCard().GetCardType();
                playerSlot1Type = player.GetHand().ActiveHandSlots()[1].GetCard().GetCardType();
            }
            else
            {
                playerSlot0Type = (ECardType)Random.Range(0, 3);
                playerSlot1Type = (ECardType)(((int)playerSlot0Type + Random.Range(1, 3)) % 3);
            }

        }
    }

    /// <summary>
    /// Reacts to the player flipping a card. It does nothing during free talk unless stage 4 is
    /// waiting on an unchecked note.
    /// </summary>
    public virtual void CatchPlayerCardReverse()
    {
        var dontWantHear = StageNum == 4 && noteNotChecked == true;
        if (freeTalking == true && !dontWantHear)
        {
            return;
        }

        player.SetWasFront(true);
        // With exactly one guess known, the guesses swap when neither matches the real card in its
        // slot.
        if (playerSlot0Type == ECardType.Unknown && playerSlot1Type != ECardType.Unknown || playerSlot1Type == ECardType.Unknown && playerSlot0Type != ECardType.Unknown)
        {
            if (playerSlot0Type != player.GetLeftCard().GetCardType() &&
                playerSlot1Type != player.GetRightCard().GetCardType())
            {
                var temp = playerSlot1Type;
                var temp2 = playerSlot0Type;
                playerSlot0Type = temp;
                playerSlot1Type = temp2;
            }
        }
        else if (playerSlot0Type != ECardType.Unknown && playerSlot1Type != ECardType.Unknown)
        {
            if (playerSlot0Type != player.GetLeftCard().GetCardType())
            {
                var temp = playerSlot1Type;
                var temp2 = playerSlot0Type;
                playerSlot0Type = temp;
                playerSlot1Type = temp2;
            }
        }
        else if (playerSlot0Type == ECardType.Unknown && playerSlot1Type == ECardType.Unknown)
        {
            if (StageNum == 1 && !player.GetLeftSlotOpened())
            {
                playerSlot0Type = player.GetLeftCard().GetCardType();
            }
            else if (StageNum != 1 && player.GetLeftSlotOpened())
            {
                playerSlot0Type = player.GetLeftCard().GetCardType();
            }


            if (StageNum == 1 && !player.GetRightSlotOpened())
            {
                playerSlot1Type = player.GetRightCard().GetCardType();
            }
            else if (StageNum != 1 && player.GetRightSlotOpened())
            {
                playerSlot1Type = player.GetRightCard().GetCardType();
            }
        }
    }

    /// <summary>
    /// Reacts to the player exchanging their two cards by swapping the guesses, except during free
    /// talk outside the stage 4 note case. At stage 2, if the guesses already sat crosswise to the
    /// real cards before the swap, the Expose conversation starts.
    /// </summary>
    public virtual void CatchPlayerCardExchange()
    {
        var dontWantHear = StageNum == 4 && noteNotChecked == true;
        if (freeTalking == true && !dontWantHear)
        {
            return;
        }

        if (playerSlot1Type == player.GetLeftCard().GetCardType() &&
           playerSlot0Type == player.GetRightCard().GetCardType())
        {
            if (StageNum == 2)
            {
                StartCoroutine(talker.Talk(EConvType.Expose));
            }
        }

        var temp = playerSlot1Type;
        var temp2 = playerSlot0Type;
        playerSlot0Type = temp;
        playerSlot1Type = temp2;
    }

    #region Talker - Talk / End
    /// <summary>
    /// Plays the door sound and the second BGM before the scene change.
    /// </summary>
    private void ExitCommand()
    {
        MSoundManager.Instance.PlaySFX("Door");
        MSoundManager.Instance.PlayBGM2();

        // Stages 6 to 11 go to scene 8, the stages below them to scene 1, and stages above 11 to
        // scene 0.
        if (StageNum > 5 && StageNum < 12)
        {
            MSettingApplier._settingApplier.ToSceneN(8);
        }
        else if (StageNum < 12)
        {
            MSettingApplier._settingApplier.ToSceneN(1);
        }
        if (StageNum > 11)
        {
            MSettingApplier._settingApplier.ToSceneN(0);
        }
    }
    /// <summary>
    /// Reloads the active scene by build index, passing false to ToSceneN.
    /// </summary>
    private void RestartCommand()
    {
        MSoundManager.Instance.PlaySFX("Door");
        MSoundManager.Instance.PlayBGM();
        MSoundManager.Instance.PlayBGM2();
        MSettingApplier._settingApplier.ToSceneN(SceneManager.GetActiveScene().buildIndex, false);
    }

    /// <summary>
    /// Reloads the active scene through ToSceneNShoot instead of ToSceneN.
    /// </summary>
    private void Restart2Command()
    {
        MSoundManager.Instance.PlayBGM();
        MSoundManager.Instance.PlayBGM2();
        MSettingApplier._settingApplier.ToSceneNShoot(SceneManager.GetActiveScene().buildIndex, false);
    }

    /// <summary>
    /// Loads build index 16 through ToSceneNShoot.
    /// </summary>
    private void Restart3Command()
    {
        MSoundManager.Instance.PlayBGM();
        MSoundManager.Instance.PlayBGM2();
        MSettingApplier._settingApplier.ToSceneNShoot(16, false);
    }

    /// <summary>
    /// Loads build index 16 through ToSceneN.
    /// </summary>
    private void Restart4Command()
    {
        MSoundManager.Instance.PlayBGM();
        MSoundManager.Instance.PlayBGM2();
        MSettingApplier._settingApplier.ToSceneN(16, false);
    }



    /// <summary>
    /// Shows the enemy. isEnemy becomes true and both colours are cleared, then alpha rises by the
    /// frame time each frame for about one second. The spotlight follows x = 65 - 60a and y = 8a,
    /// so at a = 0.5 it points at (35, 4, 0) and it ends at (5, 8, 0).
    /// </summary>
    public IEnumerator FadeInChar()
    {
        nowShowing = true;
        isEnemy = true;
        ClearChar();

        var col = new Color(1, 1, 1, 0);
        enemyColor = col;
        while (col.a < 1f)
        {
            yield return null;
            col.a += Time.deltaTime;
            enemyColor = col;
            spotLight.localEulerAngles = new Vector3(65f - 60 * col.a, 8 * col.a, 0f);
        }

        enemyColor = col;
        col.a = 1f;
        spotLight.localEulerAngles = new Vector3(65f - 60 * col.a, 8 * col.a, 0f);

        // Mana effects start only once the fade has finished.
        if (manaObj != null)
        {
            manaObj.SetActive(true);
        }

        if (StageNum == 1 || StageNum == 3)
        {
            manaParticle?.ActiveMana(true);
        }
    }

    /// <summary>
    /// Works like FadeInChar for the owner, but isEnemy becomes false, so SetAnimation drives the
    /// owner animators. No mana effects start here.
    /// </summary>
    public IEnumerator FadeInOwner()
    {
        nowShowing = true;
        isEnemy = false;
        ClearChar();

        var col = new Color(1, 1, 1, 0);
        ownerColor = col;
        while (col.a < 1f)
        {
            yield return null;
            col.a += Time.deltaTime;
            ownerColor = col;
            spotLight.localEulerAngles = new Vector3(65f - 60 * col.a, 8 * col.a, 0f);
        }

        col.a = 1f;
        ownerColor = col;
        spotLight.localEulerAngles = new Vector3(65f - 60 * col.a, 8 * col.a, 0f);
    }

    /// <summary>
    /// Fades the enemy and then the owner, one after the other, each from its current alpha to 0. A
    /// fade stops early and snaps to 0 if its animator object becomes inactive. A character already
    /// at alpha 0 is skipped.
    /// </summary>
    private IEnumerator FadeOutChar()
    {
        var col = enemyColor;
        enemyColor = col;
        if (spineAnim.gameObject.activeInHierarchy == true && col.a > 0f)
        {

            while (spineAnim.gameObject.activeInHierarchy == true && col.a > 0f)
            {
                yield return null;
                col.a -= Time.deltaTime;
                enemyColor = col;
                spotLight.localEulerAngles = new Vector3(65f - 60 * col.a, 8 * col.a, 0f);
            }
            col.a = 0f;
            enemyColor = col;
            spotLight.localEulerAngles = new Vector3(65f - 60 * col.a, 8 * col.a, 0f);
        }

        col = ownerColor;
        if (ownerSpineAnim.gameObject.activeInHierarchy == true && col.a > 0f)
        {
            while (ownerSpineAnim.gameObject.activeInHierarchy == true && col.a > 0f)
            {
                yield return null;
                col.a -= Time.deltaTime;
                ownerColor = col;
                spotLight.localEulerAngles = new Vector3(65f - 60 * col.a, 8 * col.a, 0f);
            }
            col.a = 0f;
            ownerColor = col;
            spotLight.localEulerAngles = new Vector3(65f - 60 * col.a, 8 * col.a, 0f);
        }
        if (manaObj != null)
        {
            manaObj.SetActive(false);
        }
    }



    /// <summary>
    /// One-shot dialogue flags, so each line plays at most once per round. RoundOver resets them.
    /// </summary>
    private bool firstDiceOver;
    private bool firstDice8;
    private bool firstDice2;
    private bool firstDice1;

    /// <summary>
    /// Plays the current round's line the first time the pocket falls to exactly 3 dice and again
    /// at exactly 2. Rounds 1 and 2 have their own lines, and any other round uses the round 3
    /// lines. When the count is 3 but that line has already played, the else-if still fails because
    /// the count is not 2.
    /// </summary>
    public IEnumerator LoseEnemyDice()
    {
        if (hp <= 0)
            yield break;

        switch (currentRound)
        {
            case 1:
                if (firstDice2 == false && _pocket.GetDiceCount() == 3)
                {
                    firstDice2 = true;
                    yield return StartCoroutine(talker.Talk(EConvType.Round1_2));
                }
                else if (firstDice1 == false && _pocket.GetDiceCount() == 2)
                {
                    firstDice1 = true;
                    yield return StartCoroutine(talker.Talk(EConvType.Round1_1));
                }
                break;
            case 2:
                if (firstDice2 == false && _pocket.GetDiceCount() == 3)
                {
                    firstDice2 = true;
                    yield return StartCoroutine(talker.Talk(EConvType.Round2_2));
                }
                else if (firstDice1 == false && _pocket.GetDiceCount() == 2)
                {
                    firstDice1 = true;
                    yield return StartCoroutine(talker.Talk(EConvType.Round2_1));
                }
                break;
            default:
                if (firstDice2 == false && _pocket.GetDiceCount() == 3)
                {
                    firstDice2 = true;
                    yield return StartCoroutine(talker.Talk(EConvType.Round3_2));
                }
                else if (firstDice1 == false && _pocket.GetDiceCount() == 2)
                {
                    firstDice1 = true;
                    yield return StartCoroutine(talker.Talk(EConvType.Round3_1));
                }
                break;
        }
    }

    /// <summary>
    /// Plays the current round's line the first time the pocket holds exactly 8 dice.
    /// </summary>
    public IEnumerator EarnEnemyDice()
    {
        if (hp <= 0)
            yield break;

        switch (currentRound)
        {
            case 1:
                if (firstDice8 == false && _pocket.GetDiceCount() == 8)
                {
                    firstDice8 = true;
                    yield return StartCoroutine(talker.Talk(EConvType.Round1_8));
                }
                break;
            case 2:
                if (firstDice8 == false && _pocket.GetDiceCount() == 8)
                {
                    firstDice8 = true;
                    yield return StartCoroutine(talker.Talk(EConvType.Round2_8));
                }
                break;
            default:
                if (firstDice8 == false && _pocket.GetDiceCount() == 8)
                {
                    firstDice8 = true;
                    yield return StartCoroutine(talker.Talk(EConvType.Round3_8));
                }
                break;
        }
    }

    [HideInInspector]
    public bool skillDiscovered;
    /// <summary>
    /// While true, the CatchPlayerCard handlers ignore the player's actions, except at stage 4 with
    /// the note unchecked.
    /// </summary>
    public bool freeTalking;
    /// <summary>
    /// Selects the round-specific dialogue. Values of 3 and above share the round 3 lines, and it
    /// also offsets the bridge line in RoundOver.
    /// </summary>
    public int currentRound;
    public int setCount;
    /// <summary>
    /// The set number from which the next skill check may fire.
    /// </summary>
    private int setCheckCount;
    /// <summary>
    /// Set to true by both fade-ins.
    /// </summary>
    bool nowShowing;






    /// <summary>
    /// 능력을 사용하면 true 반환
    /// </summary>
    public virtual bool SkillCheckAndUse(int currentSet, MPlayer player)
    {
        // Example at stage 2: with setCheckCount 2, set 1 returns false. Set 2 passes, sets the
        // next check to 3 or 4 and tries the fox skill. Stage 5 pushes the next check 2 or 3 sets
        // ahead and returns true. Stages without a branch return true and, since setCheckCount
        // becomes the current set, pass again every set.
        if (currentSet < setCheckCount)
        {
            return false;
        }

        setCheckCount = currentSet;

        if (StageNum == 2)
        {
            setCheckCount = setCheckCount + Random.Range(1, 3);
            return UseFoxSkill(currentSet, player);
        }

        if (StageNum == 5)
        {
            setCheckCount = setCheckCount + Random.Range(2, 4);
        }

        if (StageNum == 4)
        {
            setCheckCount = setCheckCount + Random.Range(1, 3);
            return UseWolfSkill();
        }

        return true;
    }

    /// <summary>
    /// Does not fire when the enemy's two remaining cards share a type. Otherwise it marks the note
    /// unchecked, counts one activation and changes one of the four map buttons, chosen evenly by
    /// Random.Range(0, 4).
    /// </summary>
    bool UseWolfSkill()
    {
        if (_hand.ActiveHandSlots().Length == 2 && _hand.ActiveHandSlots()[0].GetCard().GetCardType() ==
                _hand.ActiveHandSlots()[1].GetCard().GetCardType())
        {
            return false; // 어차피 마스크를 떠봐도 더미인지 알 수 없음.
        }

        noteNotChecked = true;

        skillActiveCount++;
        var rand = Random.Range(0, 4);
        if (rand == 0)
        {
            sculpture0.SetChanged(player, this);
        }
        if (rand == 1)
        {
            sculpture1.SetChanged(player, this);
        }
        if (rand == 2)
        {
            frame0.SetChanged(player, this);
        }
        if (rand == 3)
        {
            frame1.SetChanged(player, this);
        }
        manaParticle?.ActiveMana(true);
        return true;
    }

    /// <summary>
    /// Restores all four map buttons and marks the note checked. NoteChecked below only clears the
    /// flag.
    /// </summary>
    public void NoteClear()
    {
        sculpture0.SetOriginal();
        sculpture1.SetOriginal();
        frame0.SetOriginal();
        frame1.SetOriginal();
        noteNotChecked = false;
    }

    public void NoteChecked()
    {
        noteNotChecked = false;
    }

    /// <summary>
    /// Does nothing while either player slot is open. Every third set, when no own card x has (x +
    /// 1) % 3 equal to a player card, it counts two activations, reads the player's real types and
    /// swaps nothing. Otherwise it counts one activation, swaps the sculpture memos, exchanges
    /// cards with the player and refreshes all four types from the real slots.
    /// </summary>
    bool UseFoxSkill(int currentSet, MPlayer player)
    {
        if (player.GetLeftSlotOpened() || player.GetRightSlotOpened())
        {
            return false;
        }

        if (currentSet % 3 == 0)
        {
            var pack = new List<ECardType>();
            pack.Add(player.GetLeftCard().GetCardType());
            pack.Add(player.GetRightCard().GetCardType());

            var mypack = new List<ECardType>();
            mypack.Add(GetLeftCard().GetCardType());
            mypack.Add(GetRightCard().GetCardType());

            var beatingIndex = mypack.FindIndex(x => ((int)x + 1) % 3 == (int)pack[0] || ((int)x + 1) % 3 == (int)pack[1]);
            if (beatingIndex == -1)
            {
                // Adding 2 keeps the parity of skillActiveCount unchanged, in step with the memos
                // staying unswapped. SetSkillActiveCount relies on that parity.
                skillActiveCount += 2;
                manaParticle?.ActiveMana(true);
                playerSlot0Type = player.GetSlot(0).GetCardData().GetCardType();
                playerSlot1Type = player.GetSlot(1).GetCardData().GetCardType();
                return true;
            }
        }

        skillActiveCount++;
        var memo0 = sculpture0.GetMemoData();
        var memo1 = sculpture1.GetMemoData();
        sculpture0.SetMemoData(memo1);
        sculpture1.SetMemoData(memo0);
        ExChangePlayerCard(player);
        playerSlot0Type = player.GetSlot(0).GetCardData().GetCardType();
        playerSlot1Type = player.GetSlot(1).GetCardData().GetCardType();
        mySlot0Type = GetSlot(0).GetCardData().GetCardType();
        mySlot1Type = GetSlot(1).GetCardData().GetCardType();
        manaParticle?.ActiveMana(true);
        return true;
    }

    /// <summary>
    /// The first time in a round that the pocket holds more than 5 dice, plays the round's set-win
    /// line. Rounds 3 and above share one line.
    /// </summary>
    public IEnumerator WinningSet()
    {
        if (firstDiceOver == false && _pocket.GetDiceCount() > 5)
        {
            firstDiceOver = true;

            if (currentRound == 1)
            {
                yield return StartCoroutine(talker.Talk(EConvType.SetWin1));
            }

            if (currentRound == 2)
            {
                yield return StartCoroutine(talker.Talk(EConvType.SetWin2));
            }

            if (currentRound >= 3)
            {
                yield return StartCoroutine(talker.Talk(EConvType.SetWin3));
            }
        }
    }

    /// <summary>
    /// Resets the one-shot flags, then plays a win or lose line depending on whether the pocket
    /// holds more than 5 dice. A round 1 loss at stages 7 to 11 also records a stage-specific
    /// achievement.
    /// </summary>
    public IEnumerator RoundOver()
    {
        firstDiceOver = false;
        firstDice1 = false;
        firstDice2 = false;
        firstDice8 = false;
        if (currentRound == 1 && _pocket.GetDiceCount() > 5)
        {
            yield return StartCoroutine(talker.Talk(EConvType.Round1Win));
        }
        else if (currentRound == 1)
        {
            if (StageNum == 7)
            {
                MSaver.instance.Achievement("DiceEater_Fox_2_E");
            }
            else if (StageNum == 8)
            {
                MSaver.instance.Achievement("DiceEater_Eagle_2_E");
            }
            else if (StageNum == 9)
            {
                MSaver.instance.Achievement("DiceEater_Wolf_2_E");
            }
            else if (StageNum == 10)
            {
                MSaver.instance.Achievement("DiceEater_Monkey_2_E");
            }
            else if (StageNum == 11)
            {
                MSaver.instance.Achievement("DiceEater_Snake_2_E");
            }


            yield return StartCoroutine(talker.Talk(EConvType.Round1Lose));
        }
        else if (currentRound == 2 && _pocket.GetDiceCount() > 5)
        {
            yield return StartCoroutine(talker.Talk(EConvType.Round2Win));
        }
        else if (currentRound == 2)
        {
            yield return StartCoroutine(talker.Talk(EConvType.Round2Lose));
        }
        else if (currentRound >= 3 && _pocket.GetDiceCount() > 5)
        {
            yield return StartCoroutine(talker.Talk(EConvType.Round3Win));
        }
        else if (currentRound >= 3)
        {
            yield return StartCoroutine(talker.Talk(EConvType.Round3Lose));
        }
        // The bridge line is found by enum offset, so round 2 plays Round1WinBridge + 1. This
        // depends on the EConvType values following each other.
        yield return StartCoroutine(talker.Talk((EConvType)((int)EConvType.Round1WinBridge + currentRound - 1)));
    }

    /// <summary>
    /// A positive score plays GameLose and a negative one GameWin. Zero plays nothing. After
    /// GameWin, stages other than 5 raise the saved per-chapter counter and use it, capped at 3, to
    /// pick the follow-up line.
    /// </summary>
    public IEnumerator GameOver(int roundScore)
    {
        if (roundScore > 0)
        {
            firstDiceOver = true;
            yield return StartCoroutine(talker.Talk(EConvType.GameLose));
        }
        else if (roundScore < 0)
        {
            firstDiceOver = true;
            yield return StartCoroutine(talker.Talk(EConvType.GameWin));
            if (StageNum == 5)
            {
                yield break;
            }

            // Example: a stored value of 3 becomes 4 and is saved, then capped to 3 for lookup.
            // That grants the achievement again and plays Round1SecondLose + 2.
            var loseCount = MSaver.GetInt($"Chapter{StageNum}_LoseCount") + 1;
            MSaver.SaveInt($"Chapter{StageNum}_LoseCount", loseCount);
            if (loseCount > 3)
                loseCount = 3;
            if (loseCount == 3)
            {
                MSaver.instance.Achievement("DiceEater_Help");
            }
            yield return StartCoroutine(talker.Talk((EConvType)((int)EConvType.Round1SecondLose + loseCount - 1)));
        }
    }

    /// <summary>
    /// Counts skill activations. At stage 2 its parity tells whether the sculpture memos are
    /// currently swapped.
    /// </summary>
    int skillActiveCount;

    public int GetSkillCount()
    {
        return skillActiveCount;
    }

    /// <summary>
    /// Restores a saved count. At stage 2 an odd count swaps the two memos once, for example 3
    /// gives one swap, so the memos should still be in their original order when this is called.
    /// </summary>
    public void SetSkillActiveCount(int count)
    {
        skillActiveCount = count;
        if (StageNum == 2 && skillActiveCount%2 == 1)
        {
            var memo0 = sculpture0.GetMemoData();
            var memo1 = sculpture1.GetMemoData();
            sculpture0.SetMemoData(memo1);
            sculpture1.SetMemoData(memo0);
        }
    }

    /// <summary>
    /// Waits for the talker's reasoning dialogue to finish.
    /// </summary>
    public IEnumerator Reason(bool success)
    {
        yield return StartCoroutine(talker.Reason(success));
    }




    #endregion

    /// <summary>
    /// Written by the fades and ClearChar and applied to the renderers in LateUpdate. Alpha 0 also
    /// turns shadows off.
    /// </summary>
    Color enemyColor;
    Color ownerColor;

    /// <summary>
    /// Chooses which animator set SetAnimation drives. It is set to true by FadeInChar and by
    /// ReEndChar in Start, and to false by FadeInOwner.
    /// </summary>
    bool isEnemy;

    /// <summary>
    /// Set by the wolf skill. While it is true at stage 4, the enemy reads the player's real cards
    /// in EndFreeTalking and CatchPlayerCardPut, and the Catch handlers ignore freeTalking.
    /// </summary>
    public bool noteNotChecked;


    /// <summary>
    /// A value of 1 or 2 fixes the placement order in PutCardToSlot when no type matches a guess.
    /// Any other value leaves that case to a coin flip, and SetStanby resets it to 0.
    /// </summary>
    public int RandOver;

    /// <summary>
    /// When set, ClearChar shows the enemy straight away instead of hiding it, and Start marks the
    /// enemy as the active character.
    /// </summary>
    [SerializeField]
    protected bool ReEndChar;
}
