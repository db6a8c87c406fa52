/*
 * The player-side character. It tracks which die is chosen and rolls it, places hand cards into
 * field slots, and runs the staff skills Glass, Compass, Clock, Poster and Glove. Most skills set
 * a cooldown shown on the mana staff, and TurnOver counts that cooldown and the glass effect down.
 * Compass swaps the whole state of the paired sculpture and frame buttons, flips the enemy's
 * position flag and trades field cards with the enemy. RolltheDice may force a 6 through the
 * poster counters, which are indexed by that same position flag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MPlayer : MCharacter
{
    /// <summary>
    /// Set by SelectDice and cleared when a selection starts. RolltheDice needs it to be set.
    /// </summary>
    private MDice currentSelectedDice;
    
    [Header("OnlyUse Part.2")]
    [SerializeField]
    protected MMapButton sculpture0;
    [SerializeField]
    protected MMapButton sculpture1;
    [SerializeField]
    public MMapButton frame0;
    [SerializeField]
    public MMapButton frame1;
    [SerializeField]
    protected MEnemy enemy;
    [SerializeField]
    protected MPhysDice phyDice;
    [SerializeField]
    protected MManaStaff manaStaff;

    /// <summary>
    /// Turns the glass effect still lasts. UseGlassSkill sets it to 1, and TurnOver clears all
    /// glass once it reaches 0.
    /// </summary>
    public int glassSetCheckCount;
    /// <summary>
    /// Turns left before a staff can be used again, shown on manaStaff and floored at 0 in
    /// TurnOver.
    /// </summary>
    private int skillCool;
    public bool clockUsedThisSet;
    public bool compassUsedThisSet;

    private bool wasFrontExposed;

    /// <summary>
    /// The last staff used. UseGlassSkill reads it to tell the enemy about a repeated glass.
    /// </summary>
    private EStaff UsedBefore = EStaff.None;

    /// <summary>
    /// Forced-six counters per enemy position: index 1 when the enemy's isMyPostion is true, index
    /// 0 otherwise.
    /// </summary>
    public int[] posterLeft = new int[2];

    public List<MHandCard> playerHadThisTurn;

    public void SelectSpecialDiceType(int index)
    {
        // index is cast straight to the dice type enum and inserted into this player's own pocket.
        _pocket.Insert((MDice.EDiceType)index);
    }

    public void SelectDice(MDiceButtonAddOn dice, MCharacter owner)
    {
        // Searches the owner's normal dice, then its special dice, and takes the first whose type
        // matches the button. The result is null if none matches.
        var dices = owner.GetPocket().GetNormalDices();
        dices.AddRange(owner.GetPocket().GetSpecialDices());
        currentSelectedDice = dices.Find(x => x.Type == dice.Type);
    }

    public MHandCard GetPressedCard()
    {
        return _hand.GetPressCard();
    }

    public MDice GetCurrentSelectedDice()
    {
        return currentSelectedDice;
    }

    /// <summary>
    /// Both checks count special dice in this player's pocket, not the current selection.
    /// </summary>
    public bool IsTwoDiceSelected()
    {
        return _pocket.GetSpecialDices().Count == 2;
    }

    public bool IsOneDiceSelected()
    {
        return _pocket.GetSpecialDices().Count == 1;
    }

    public override void StartSpecialDiceSelection(MCharacter character)
    {
        currentSelectedDice = null;
    }

    public override void StartDiceSelection()
    {
        currentSelectedDice = null;
    }

    public bool IsDiceSelected()
    {
        return currentSelectedDice != null;
    }

    public void PutCardToSlot(MHandCard card, MFieldSlot fieldSlot)
    {
        // Order: card data, then card object, then the alpha material is switched off, and only
        // then is the hand's press cleared.
        fieldSlot.SetCardData(card, _hand);
        fieldSlot.SetCardObject();
        fieldSlot.GetCardData().SetAlphaMaterial(false);

        _hand.UnPressCard();
    }

    public void TurnOver()
    {
        // Example: using glass sets the count to 1, and the next TurnOver drops it to 0, removing
        // glass from all four field cards and both hands.
        if (glassSetCheckCount > 0)
        {
            glassSetCheckCount--;
        }

        if (glassSetCheckCount <= 0)
        {
            GetLeftFieldCard()?.SetGlassed(0f);
            GetRightFieldCard()?.SetGlassed(0f);
            enemy.GetLeftFieldCard()?.SetGlassed(0f);
            enemy.GetRightFieldCard()?.SetGlassed(0f);

            // All is used only to visit every hand slot. The lambda returns true, so the loop
            // never stops early.
            enemy.GetHand().AllHandSlots().All(x => { x.GetCard().SetGlassed(0f); return true; });
            GetHand().AllHandSlots().All(x => { x.GetCard().SetGlassed(0f); return true; });
        }

        // Cooldown drops by one per turn and stops at 0, so a 4 after glass goes 3, 2, 1, 0.
        skillCool--;
        clockUsedThisSet = false;
        compassUsedThisSet = false;

        if (skillCool <= 0)
        {
            skillCool = 0;
        }
        manaStaff?.MakeCooltime(skillCool);
    }

    /// <summary>
    /// Glasses every field and hand card on both sides at full strength, with hand cards getting
    /// their second material first. It also sets both frame memos and a 4-turn cooldown.
    /// </summary>
    public void UseGlassSkill()
    {
        if (UsedBefore == EStaff.Glass)
        {
            (enemy as MCommonEnemy).NoticeGlass();
        }
        if (enemy is MCommonEnemy && (enemy as MCommonEnemy).isMyPostion)
        {
            frame0.SetMemoData("MapFrame2");
            frame1.SetMemoData("MapFrame");
        }
        else
        {
            frame0.SetMemoData("MapFrame2");
            frame1.SetMemoData("MapFrame");
        }

        GetLeftFieldCard()?.SetGlassed(1f);
        GetRightFieldCard()?.SetGlassed(1f);
        enemy.GetLeftFieldCard()?.SetGlassed(1f);
        enemy.GetRightFieldCard()?.SetGlassed(1f);

        enemy.GetHand().AllHandSlots().All(x => { x.GetCard().SetSecondMaterial(); x.GetCard().SetGlassed(1f); return true; });
        GetHand().AllHandSlots().All(x => { x.GetCard().SetSecondMaterial(); x.GetCard().SetGlassed(1f); return true; });
        glassSetCheckCount = 1;

        skillCool = 4;
        manaStaff.MakeCooltime(skillCool);
        UsedBefore = EStaff.Glass;
    }

    public void UseCompassSkill()
    {
        compassUsedThisSet = true;
        // While glass is active, frame0 is marked MapFrame and frame1 MapFrame2; otherwise both
        // get MapFrame. These values are then traded along with everything else below.
        if (enemy is MCommonEnemy && (enemy as MCommonEnemy).isMyPostion && glassSetCheckCount > 0)
        {
            frame0.SetMemoData("MapFrame");
            frame1.SetMemoData("MapFrame2");
        }
        else if(glassSetCheckCount > 0)
        {
            frame0.SetMemoData("MapFrame");
            frame1.SetMemoData("MapFrame2");
        }
        else
        {
            frame0.SetMemoData("MapFrame");
            frame1.SetMemoData("MapFrame");
        }
        // Buttons changed by a skill and not yet checked have their memo revealed before anything
        // is swapped.
        if (sculpture0.ChangedBySkill && !sculpture0.Checked)
        {
            sculpture0.SeetheMemo();
        }
        if (sculpture1.ChangedBySkill && !sculpture1.Checked)
        {
            sculpture1.SeetheMemo();
        }
        if (frame0.ChangedBySkill && !frame0.Checked)
        {
            frame0.SeetheMemo();
        }
        if (frame1.ChangedBySkill && !frame1.Checked)
        {
            frame1.SeetheMemo();
        }

        // All four memos are read before any is written, so no swap copies an already overwritten
        // value.
        string sculpture0Memo = sculpture0.GetMemoData();
        string sculpture1Memo = sculpture1.GetMemoData();
        string frame0Memo = frame0.GetMemoData();
        string frame1Memo = frame1.GetMemoData();


        sculpture0.SetMemoData(sculpture1Memo);
        sculpture1.SetMemoData(sculpture0Memo);
        frame0.SetMemoData(frame1Memo);
        frame1.SetMemoData(frame0Memo);

        (sculpture0.enemy, sculpture1.enemy) = (sculpture1.enemy, sculpture0.enemy);
        (sculpture0.player, sculpture1.player) = (sculpture1.player, sculpture0.player);

        (sculpture0.position, sculpture1.position) = (sculpture1.position, sculpture0.position);

        (sculpture0.position2, sculpture1.position2) = (sculpture1.position2, sculpture0.position2);

        (sculpture0.ChangedBySkill, sculpture1.ChangedBySkill) = (sculpture1.ChangedBySkill, sculpture0.ChangedBySkill);

        (sculpture0.ChangedByUserSkill, sculpture1.ChangedByUserSkill) = (sculpture1.ChangedByUserSkill, sculpture0.ChangedByUserSkill);

        (sculpture0._leftCard_1, sculpture1._leftCard_1) = (sculpture1._leftCard_1, sculpture0._leftCard_1);

        (sculpture0._leftCard_2, sculpture1._leftCard_2) = (sculpture1._leftCard_2, sculpture0._leftCard_2);

        (sculpture0._rightCard_1, sculpture1._rightCard_1) = (sculpture1._rightCard_1, sculpture0._rightCard_1);

        (sculpture0._rightCard_2, sculpture1._rightCard_2) = (sculpture1._rightCard_2, sculpture0._rightCard_2);

        (sculpture0.Checked, sculpture1.Checked) = (sculpture1.Checked, sculpture0.Checked);

        (frame0.enemy, frame1.enemy) = (frame1.enemy, frame0.enemy);
        (frame0.player, frame1.player) = (frame1.player, frame0.player);

        (frame0.position, frame1.position) = (frame1.position, frame0.position);

        (frame0.position2, frame1.position2) = (frame1.position2, frame0.position2);

        (frame0.ChangedBySkill, frame1.ChangedBySkill) = (frame1.ChangedBySkill, frame0.ChangedBySkill);

        (frame0.ChangedByUserSkill, frame1.ChangedByUserSkill) = (frame1.ChangedByUserSkill, frame0.ChangedByUserSkill);

        (frame0._leftCard_1, frame1._leftCard_1) = (frame1._leftCard_1, frame0._leftCard_1);

        (frame0._leftCard_2, frame1._leftCard_2) = (frame1._leftCard_2, frame0._leftCard_2);

        (frame0._rightCard_1, frame1._rightCard_1) = (frame1._rightCard_1, frame0._rightCard_1);

        (frame0._rightCard_2, frame1._rightCard_2) = (frame1._rightCard_2, frame0._rightCard_2);

        (frame0.Checked, frame1.Checked) = (frame1.Checked, frame0.Checked);

        // The enemy's position flag is flipped after the button swap and before cards are
        // exchanged and checked.
        if (enemy is MCommonEnemy)
        {
            (enemy as MCommonEnemy).isMyPostion = !(enemy as MCommonEnemy).isMyPostion;
        }

        ExChangePlayerCard(enemy);
        skillCool = 2;
        manaStaff.MakeCooltime(skillCool);
        UsedBefore = EStaff.Compass;
        // The enemy's card check runs only when the enemy is not free talking.
        if (!enemy.freeTalking && enemy is MCommonEnemy)
        {
            (enemy as MCommonEnemy).CardCheck(-1, false, false);
        }
    }

    public void Erase()
    {
        sculpture0.Erase();
        sculpture1.Erase();
        frame0.Erase();
        frame1.Erase();
    }

    /// <summary>
    /// Reveals unchecked skill-changed memos, then marks one of the four buttons as changed by the
    /// user, and sets a 2-turn cooldown.
    /// </summary>
    public void UseClockSkill()
    {
        UsedBefore = EStaff.Clock;
        clockUsedThisSet = true;
        (enemy as MCommonEnemy).NoticeClock();
        if (sculpture0.ChangedBySkill && !sculpture0.Checked)
        {
            sculpture0.SeetheMemo();
        }
        if (sculpture1.ChangedBySkill && !sculpture1.Checked)
        {
            sculpture1.SeetheMemo();
        }
        if (frame0.ChangedBySkill && !frame0.Checked)
        {
            frame0.SeetheMemo();
        }
        if (frame1.ChangedBySkill && !frame1.Checked)
        {
            frame1.SeetheMemo();
        }
        // Random.Range with ints excludes 4, so each of the four buttons is picked with a chance
        // of one in four.
        int randomPosition = Random.Range(0, 4);
        if (randomPosition == 0)
        {
            sculpture0.SetChangedByUser(this, enemy);
        }
        if (randomPosition == 1)
        {
            sculpture1.SetChangedByUser(this, enemy);
        }
        if (randomPosition == 2)
        {
            frame0.SetChangedByUser(this, enemy);
        }
        if (randomPosition == 3)
        {
            frame1.SetChangedByUser(this, enemy);
        }

        // faith is set only if the enemy has not used its own clock this set.
        if(enemy is MCommonEnemy && !(enemy as MCommonEnemy).clockUsedThisSet)
        {
            (enemy as MCommonEnemy).faith = true;
        }
        skillCool = 2;
        manaStaff.MakeCooltime(skillCool);
    }

    /// <summary>
    /// Gives three forced-six turns to the side matching the enemy's current position and sets a
    /// 3-turn cooldown.
    /// </summary>
    public void UsePosterSkill()
    {
        UsedBefore = EStaff.Poster;
        if ((enemy as MCommonEnemy).isMyPostion)
        {
            posterLeft[1] = 3;
        }
        else
        {
            posterLeft[0] = 3;
        }
        skillCool = 3;
        manaStaff.MakeCooltime(skillCool);
    }

    public void UseGloveSkill()
    {
        UsedBefore = EStaff.Glove;
        enemy.UseGlove();
    }

    public void ExChangePlayerCard(MEnemy enemy)
    {
        // Does nothing unless both sides have both cards.
        if (enemy.GetLeftCard() == null || enemy.GetRightCard() == null || GetLeftCard() == null || GetRightCard() == null)
        {
            return;
        }

        // When the two right cards differ in open state, both are force-reversed, and likewise on
        // the left, before types are traded.
        if (enemy.GetRightSlotOpened() != GetRightSlotOpened())
        {
            ForceReverseRight();
            enemy.ForceReverseRight();
        }

        if (enemy.GetLeftSlotOpened() != GetLeftSlotOpened())
        {
            ForceReverseLeft();
            enemy.ForceReverseLeft();
        }

        // Types and copies of the front materials of all four cards are read before any write, so
        // each side gets the other's previous values.
        ECardType enemyLeft = enemy.GetLeftCard().GetCardType();
        ECardType enemyRight = enemy.GetRightCard().GetCardType();
        Material enemyMatLeft = new Material(enemy.GetLeftCard().GetFrontRendererMaterial());
        Material enemyMatRight = new Material(enemy.GetRightCard().GetFrontRendererMaterial());

        ECardType left = GetLeftCard().GetCardType();
        ECardType right = GetRightCard().GetCardType();
        Material matLeft = new Material(GetLeftCard().GetFrontRendererMaterial());
        Material matRight = new Material(GetRightCard().GetFrontRendererMaterial());


        GetLeftCard().SetCardType(enemyLeft);
        GetRightCard().SetCardType(enemyRight);
        GetLeftCard().SetFrontRendererMaterial(enemyMatLeft);
        GetRightCard().SetFrontRendererMaterial(enemyMatRight);

        enemy.GetLeftCard().SetCardType(left);
        enemy.GetRightCard().SetCardType(right);
        enemy.GetLeftCard().SetFrontRendererMaterial(matLeft);
        enemy.GetRightCard().SetFrontRendererMaterial(matRight);
    }

    public override int RolltheDice()
    {
        // True only for the five special animal types.
        var specialDice = currentSelectedDice.Type == MDice.EDiceType.SpecialCrow
            || currentSelectedDice.Type == MDice.EDiceType.SpecialMonkey
            || currentSelectedDice.Type == MDice.EDiceType.SpecialFox
            || currentSelectedDice.Type == MDice.EDiceType.SpecialWolf
            || currentSelectedDice.Type == MDice.EDiceType.SpecialDog;
        bool forceSix = false;
        if (enemy is MCommonEnemy)
        {
            bool isMyPosition = (enemy as MCommonEnemy).isMyPostion;
            // Forced when the matching posterLeft entry is above 0, or when the enemy is off its
            // position and holds the Poster staff. For example, isMyPostion false with
            // posterLeft[0] at 2 gives a 6.
            forceSix = ((isMyPosition && posterLeft[1] > 0) || (!isMyPosition && posterLeft[0] > 0) || (!isMyPosition && (enemy as MCommonEnemy).havedStaff.Contains(EStaff.Poster)));
        }
        // A forced six on a special die only switches face 6 to the normal textures; otherwise the
        // die takes the selected dice's materials.
        if (phyDice != null && specialDice && forceSix)
        {
            phyDice.ExchangeNormalMaterial(6);
        }
        else if (phyDice != null)
        {
            phyDice.SetPhyDiceMaterial(currentSelectedDice);
        }

        // A forced 6 skips Roll, for normal and special dice alike.
        return forceSix ? 6 : currentSelectedDice.Roll();
    }

    public void SetWasFront(bool value)
    {
        wasFrontExposed = value;
    }

    public bool GetWasFront()
    {
        return wasFrontExposed;
    }
}
