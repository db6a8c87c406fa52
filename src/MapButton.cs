/*
 * For one map button, holds a keyed memo entry and two pairs of guessed card types that the memo
 * popup splices into the memo text. SetChanged marks a skill change and picks a random position.
 * After each SetChanged, SeetheMemo works out the player's two slot types once and orders the
 * enemy's cards against them into _leftCard_1 and _rightCard_1. SetChangedByUser does a similar
 * derivation at once into _leftCard_2 and _rightCard_2. ChangedData and ChangedData2 return these
 * as (position, left, right), and most paths also send their guess of the player's slots to the
 * enemy through ThinkPlayerSlotType. SetOriginal clears the change flags.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One memo entry: key selects which entry a button uses, and write is the locale key of its text.
/// </summary>
[System.Serializable]
public struct MemoData
{
    public string key;
    public string write;
}
public class MMapButton : MVirtualButton
{
    public UnityEvent memoUnhoverEvent;
    public bool ChangedBySkill;
    public bool ChangedByUserSkill = false;

    /// <summary>
    /// Set by SetChanged or SetChangedByUser and needed by SeetheMemo; SetOriginal clears player
    /// only.
    /// </summary>
    public MPlayer player; 
    public MEnemy enemy;

    /// <summary>
    /// Insert positions for the two kinds of change, drawn by Random.Range(0, 10) as 0 to 9; the
    /// memo popup scales them by 1/11 onto the text length.
    /// </summary>
    public int position;
    public int position2;

    /// <summary>
    /// The _1 pair comes from SeetheMemo and the _2 pair from SetChangedByUser. Unknown in either
    /// side makes the popup show -- instead.
    /// </summary>
    public ECardType _leftCard_1;
    public ECardType _rightCard_1;

    public ECardType _leftCard_2;
    public ECardType _rightCard_2;

    [SerializeField] List<MemoData> memoDictionary;
    [SerializeField] string key;

    /// <summary>
    /// Keeps SeetheMemo's random choices to one run per SetChanged; SetChanged and SetOriginal
    /// reset it.
    /// </summary>
    public bool Checked;

    /// <summary>
    /// Replaces the write of the entry whose key matches this button's key field, not newKey. That
    /// entry must exist: FindIndex returns -1 otherwise, and the list indexer throws.
    /// </summary>
    public void SetMemoData(string newKey)
    {
        int index = memoDictionary.FindIndex(x => x.key == key);
        MemoData data;
        data.key = key;
        data.write = newKey;
        memoDictionary[index] = data;
    }

    public virtual string GetMemoData()
    {
        // If no entry matches, Find returns a default MemoData, so the result is null.
        return memoDictionary.Find(x => x.key == key).write;
    }

    public (int,ECardType,ECardType) ChangedData()
    {
        return (position, _leftCard_1, _rightCard_1);
    }
    public (int, ECardType, ECardType) ChangedData2()
    {
        return (position2, _leftCard_2, _rightCard_2);
    }

    public bool GetChanged()
    {
        return ChangedBySkill;
    }

    public bool GetChangedByUser()
    {
        return ChangedByUserSkill;
    }

    /// <summary>
    /// Computes no card types here; clearing Checked lets the next SeetheMemo call do that.
    /// </summary>
    public void SetChanged(MPlayer _player, MEnemy _enemy)
    {
        ChangedBySkill = true;
        
        position = Random.Range(0, 10);
        Checked = false;
        player = _player;
        enemy = _enemy;
    }
    /// <summary>
    /// Leaves the change flags set, so a changed button keeps its inserts, now shown as --, until
    /// SeetheMemo recomputes the _1 pair.
    /// </summary>
    public void Erase()
    {
        _leftCard_1 = ECardType.Unknown;
        _leftCard_2 = ECardType.Unknown;
        _rightCard_1 = ECardType.Unknown;
        _rightCard_2 = ECardType.Unknown;
    }
    /// <summary>
    /// Assumes enemy is an MCommonEnemy. Otherwise the as-casts below yield null and the member
    /// reads throw.
    /// </summary>
    public void SetChangedByUser(MPlayer _player, MEnemy _enemy)
    {
        ECardType lType = ECardType.Unknown;
        ECardType rType = ECardType.Unknown;

        ECardType l1Type = ECardType.Unknown;
        ECardType r1Type = ECardType.Unknown;

        
        ChangedByUserSkill = true;
        position2 = Random.Range(0, 10);

        player = _player;
        enemy = _enemy;


        // When usedPCClockNow is set, the player's Erase is called and the method returns.
        // ChangedByUserSkill and position2 are already set, but the _2 types are left as they
        // were.
        if ((this.enemy as MCommonEnemy).usedPCClockNow) {player.Erase(); return; }

        // MakeBelieve runs only while faith is set and noteNotChecked is true; faith is then read
        // again to choose whether ClockedSeen0 and ClockedSeen1 stand for the player's slots.
        if ((this.enemy as MCommonEnemy).faith && (this.enemy as MCommonEnemy).noteNotChecked)
		{
            (this.enemy as MCommonEnemy).MakeBelieve();
		}

        if ((this.enemy as MCommonEnemy).faith)
		{
            lType = (this.enemy as MCommonEnemy).ClockedSeen0;
            rType = (this.enemy as MCommonEnemy).ClockedSeen1;
        }
        else
        {

            // Without faith, the enemy's belief about each player slot is used where it is known.
            // A missing side is filled from the cards the player held this turn, and the result is
            // sent back through ThinkPlayerSlotType.
            bool leftNotUnknown = this.enemy.playerSlot0Type != ECardType.Unknown;
            bool rightNotUnknown = this.enemy.playerSlot1Type != ECardType.Unknown;

            if (leftNotUnknown && rightNotUnknown)
            {
                lType = this.enemy.playerSlot0Type;
                rType = this.enemy.playerSlot1Type;
            }
            else if (leftNotUnknown && !rightNotUnknown)
            {
                lType = this.enemy.playerSlot0Type;

                if (this.player.playerHadThisTurn.Count <= 2)
                {
                    // With at most two held cards, the unknown side takes the held card that is
                    // not the known type: card 0 unless it equals lType, else card 1. Both indices
                    // are read, so at least two held cards must be present.
                    rType = (player.playerHadThisTurn[0].GetCardType() == lType ? player.playerHadThisTurn[1].GetCardType() : player.playerHadThisTurn[0].GetCardType());
                }
                else
                {
                    // With more than two held cards, adding 1 or 2 and taking mod 3 always gives a
                    // type other than lType: 2 plus 1 gives 0, 2 plus 2 gives 1.
                    rType = (ECardType)(((int)lType + Random.Range(1, 3)) % 3);
                }
            }
            else if (!leftNotUnknown && rightNotUnknown)
            {
                rType = this.enemy.playerSlot1Type;

                if (this.player.playerHadThisTurn.Count <= 2)
                {
                    lType = (player.playerHadThisTurn[0].GetCardType() == rType ? player.playerHadThisTurn[1].GetCardType() : player.playerHadThisTurn[0].GetCardType());
                }
                else
                {
                    lType = (ECardType)(((int)rType + Random.Range(1, 3)) % 3);
                }
            }
            else if (!leftNotUnknown && !rightNotUnknown)
            {
                if (this.player.playerHadThisTurn.Count <= 2)
                {
                    // Both sides unknown: the two held cards are placed in a random order, each
                    // order equally likely.
                    if (Random.Range(0, 2) == 0)
                    {
                        lType = player.playerHadThisTurn[0].GetCardType();
                        rType = player.playerHadThisTurn[1].GetCardType();
                    }
                    else
                    {
                        lType = player.playerHadThisTurn[1].GetCardType();
                        rType = player.playerHadThisTurn[0].GetCardType();
                    }
                }
                else
                {
                    // Random.Range(0, 3) gives 0 to 2, and the right side is then forced to differ
                    // from the left.
                    lType = (ECardType)Random.Range(0, 3);
                    rType = (ECardType)(((int)lType + Random.Range(1, 3)) % 3);
                }
            }
            this.enemy.ThinkPlayerSlotType(lType, rType);
        }
        // In the card-change phase the enemy's actual slot cards are read. ChangeOrNoted decides
        // whether they keep slot order or are swapped.
        if (MMainGameLogic.currentPhase == EPhase.CardChange)
        {
            if ((this.enemy as MCommonEnemy).ChangeOrNoted())
            {
                l1Type = enemy.GetSlot(0).GetCardData().GetCardType();
                r1Type = enemy.GetSlot(1).GetCardData().GetCardType();
            }
            else
            {
                l1Type = enemy.GetSlot(1).GetCardData().GetCardType();
                r1Type = enemy.GetSlot(0).GetCardData().GetCardType();
            }
            _leftCard_2 = l1Type;
            _rightCard_2 = r1Type;
        }
        else
        {
            // With exactly two enemy cards the tests run in order. First, an enemy card that is
            // the next type after lType or rType (value plus 1, mod 3) goes on that side. Then a
            // card equal to lType or rType is placed, and if nothing matches the order is random.
            // Example: lType 0, rType 2, cards [2, 1]: card 0 passes neither successor test, and
            // card 1 equals (0+1)%3 = 1, so left becomes 1 and right 2.
            if (this.enemy.playerHadThisTurn.Count == 2)
            {
                if ((int)enemy.playerHadThisTurn[0].GetCardType() == (((int)lType + 1) % 3))
                {
                    l1Type = enemy.playerHadThisTurn[0].GetCardType();
                    r1Type = enemy.playerHadThisTurn[1].GetCardType();
                }
                else if ((int)enemy.playerHadThisTurn[0].GetCardType() == (((int)rType + 1) % 3))
                {
                    r1Type = enemy.playerHadThisTurn[0].GetCardType();
                    l1Type = enemy.playerHadThisTurn[1].GetCardType();
                }
                else if ((int)enemy.playerHadThisTurn[1].GetCardType() == (((int)lType + 1) % 3))
                {
                    r1Type = enemy.playerHadThisTurn[0].GetCardType();
                    l1Type = enemy.playerHadThisTurn[1].GetCardType();
                }
                else if ((int)enemy.playerHadThisTurn[1].GetCardType() == (((int)rType + 1) % 3))
                {
                    l1Type = enemy.playerHadThisTurn[0].GetCardType();
                    r1Type = enemy.playerHadThisTurn[1].GetCardType();
                }
                else if (enemy.playerHadThisTurn[0].GetCardType() == lType)
                {
                    l1Type = enemy.playerHadThisTurn[0].GetCardType();
                    r1Type = enemy.playerHadThisTurn[1].GetCardType();
                }
                else if (enemy.playerHadThisTurn[0].GetCardType() == rType)
                {
                    l1Type = enemy.playerHadThisTurn[1].GetCardType();
                    r1Type = enemy.playerHadThisTurn[0].GetCardType();
                }
                else if (enemy.playerHadThisTurn[1].GetCardType() == lType)
                {
                    l1Type = enemy.playerHadThisTurn[1].GetCardType();
                    r1Type = enemy.playerHadThisTurn[0].GetCardType();
                }
                else if (enemy.playerHadThisTurn[1].GetCardType() == rType)
                {
                    l1Type = enemy.playerHadThisTurn[0].GetCardType();
                    r1Type = enemy.playerHadThisTurn[1].GetCardType();

                }
                else if (Random.Range(0, 2) == 1)
                {
                    l1Type = enemy.playerHadThisTurn[0].GetCardType();
                    r1Type = enemy.playerHadThisTurn[1].GetCardType();
                }
                else
                {
                    l1Type = enemy.playerHadThisTurn[1].GetCardType();
                    r1Type = enemy.playerHadThisTurn[0].GetCardType();
                }
            }
            else
            {
                // Without exactly two enemy cards, each side is the next type after the player's:
                // 0 to 1, 1 to 2, 2 to 0.
                l1Type = (ECardType)(((int)lType + 1) % 3);
                r1Type = (ECardType)(((int)rType + 1) % 3);
            }
            _leftCard_2 = l1Type;
            _rightCard_2 = r1Type;
        }
    }

    /// <summary>
    /// Runs only for a skill change not yet checked. It marks the change checked first, so a second
    /// call before the next SetChanged leaves _leftCard_1 and _rightCard_1 unchanged.
    /// </summary>
    public void SeetheMemo()
    {

        ECardType lType = ECardType.Unknown;
        ECardType rType = ECardType.Unknown;

        ECardType l1Type = ECardType.Unknown;
        ECardType r1Type = ECardType.Unknown;
        if (!ChangedBySkill) return;
        if (Checked) return;
        Checked = true;

        // The player's slot types come from one of three sources, tried in order. First, the
        // enemy's ClockedSeen values, when it is an MCommonEnemy with faith and without
        // usedPCClockNow. Next, the enemy's beliefs playerSlot0Type and playerSlot1Type, when the
        // player used the clock this set. Otherwise, the cards actually in the player's slots.
        // Each branch calls NoteChecked and passes its result to ThinkPlayerSlotType.
        if (this.enemy is MCommonEnemy && (this.enemy as MCommonEnemy).faith && !(this.enemy as MCommonEnemy).usedPCClockNow)
        {
            enemy?.NoteChecked();
            this.enemy.ThinkPlayerSlotType((this.enemy as MCommonEnemy).ClockedSeen0, (this.enemy as MCommonEnemy).ClockedSeen1);

            lType = (this.enemy as MCommonEnemy).ClockedSeen0;
            rType = (this.enemy as MCommonEnemy).ClockedSeen1;
        }
        else if (player.clockUsedThisSet)
        {
            enemy?.NoteChecked();
            bool leftNotUnknown = this.enemy.playerSlot0Type != ECardType.Unknown;
            bool rightNotUnknown = this.enemy.playerSlot1Type != ECardType.Unknown;

            if (leftNotUnknown && rightNotUnknown)
            {
                lType = this.enemy.playerSlot0Type;
                rType = this.enemy.playerSlot1Type;
            }
            else if (leftNotUnknown && !rightNotUnknown)
            {
                lType = this.enemy.playerSlot0Type;

                if (this.player.playerHadThisTurn.Count <= 2)
                {
                    rType = (player.playerHadThisTurn[0].GetCardType() == lType ? player.playerHadThisTurn[1].GetCardType() : player.playerHadThisTurn[0].GetCardType());
                }
                else
                {
                    rType = (ECardType)(((int)lType + Random.Range(1, 3)) % 3);
                }
            }
            else if (!leftNotUnknown && rightNotUnknown)
            {
                rType = this.enemy.playerSlot1Type;

                if (this.player.playerHadThisTurn.Count <= 2)
                {
                    lType = (player.playerHadThisTurn[0].GetCardType() == rType ? player.playerHadThisTurn[1].GetCardType() : player.playerHadThisTurn[0].GetCardType());
                }
                else
                {
                    lType = (ECardType)(((int)rType + Random.Range(1, 3)) % 3);
                }
            }
            else if (!leftNotUnknown && !rightNotUnknown)
            {
                if (this.player.playerHadThisTurn.Count <= 2)
                {
                    if(Random.Range(0, 2) == 0)
                    {
                        lType = player.playerHadThisTurn[0].GetCardType();
                        rType = player.playerHadThisTurn[1].GetCardType();
                    }
                    else
                    {
                        lType = player.playerHadThisTurn[1].GetCardType();
                        rType = player.playerHadThisTurn[0].GetCardType();
                    }
                }
                else
                {
                    lType = (ECardType)Random.Range(0, 3);
                    rType = (ECardType)(((int)lType + Random.Range(1, 3)) % 3);
                }
            }
            this.enemy.ThinkPlayerSlotType(lType, rType);
        }
        else
        {
            enemy?.NoteChecked();
            // A slot counts as known when it holds card data; missing sides are filled from the
            // held cards by the same rules as the branch above.
            bool leftNotUnknown = player.GetSlot(0).GetCardData() != null;
            bool rightNotUnknown = player.GetSlot(1).GetCardData() != null;

            if (leftNotUnknown && rightNotUnknown)
            {
                lType = player.GetSlot(0).GetCardData().GetCardType();
                rType = player.GetSlot(1).GetCardData().GetCardType();
            }
            else if (leftNotUnknown && !rightNotUnknown)
            {
                lType = player.GetSlot(0).GetCardData().GetCardType();

                if (this.player.playerHadThisTurn.Count <= 2)
                {
                    rType = (player.playerHadThisTurn[0].GetCardType() == lType ? player.playerHadThisTurn[1].GetCardType() : player.playerHadThisTurn[0].GetCardType());
                }
                else
                {
                    rType = (ECardType)(((int)lType + Random.Range(1, 3)) % 3);
                }
            }
            else if (!leftNotUnknown && rightNotUnknown)
            {
                rType = player.GetSlot(1).GetCardData().GetCardType();

                if (this.player.playerHadThisTurn.Count <= 2)
                {
                    lType = (player.playerHadThisTurn[0].GetCardType() == rType ? player.playerHadThisTurn[1].GetCardType() : player.playerHadThisTurn[0].GetCardType());
                }
                else
                {
                    lType = (ECardType)(((int)rType + Random.Range(1, 3)) % 3);
                }
            }
            else if (!leftNotUnknown && !rightNotUnknown)
            {
                if (this.player.playerHadThisTurn.Count <= 2)
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        lType = player.playerHadThisTurn[0].GetCardType();
                        rType = player.playerHadThisTurn[1].GetCardType();
                    }
                    else
                    {
                        lType = player.playerHadThisTurn[1].GetCardType();
                        rType = player.playerHadThisTurn[0].GetCardType();
                    }
                }
                else
                {
                    lType = (ECardType)Random.Range(0, 3);
                    rType = (ECardType)(((int)lType + Random.Range(1, 3)) % 3);
                }
            }
            this.enemy.ThinkPlayerSlotType(lType, rType);
        }
        // Uses the same ordering rules as SetChangedByUser. The random fallback also records the
        // chosen order in enemy.RandOver: 1 keeps held order, 2 swaps.
        if (enemy.playerHadThisTurn.Count == 2)
        {
            if ((int)enemy.playerHadThisTurn[0].GetCardType() == (((int)lType + 1) % 3))
            {
                l1Type = enemy.playerHadThisTurn[0].GetCardType();
                r1Type = enemy.playerHadThisTurn[1].GetCardType();
            }
            else if ((int)enemy.playerHadThisTurn[0].GetCardType() == (((int)rType + 1) % 3))
            {
                r1Type = enemy.playerHadThisTurn[0].GetCardType();
                l1Type = enemy.playerHadThisTurn[1].GetCardType();
            }
            else if ((int)enemy.playerHadThisTurn[1].GetCardType() == (((int)lType + 1) % 3))
            {
                r1Type = enemy.playerHadThisTurn[0].GetCardType();
                l1Type = enemy.playerHadThisTurn[1].GetCardType();
            }
            else if ((int)enemy.playerHadThisTurn[1].GetCardType() == (((int)rType + 1) % 3))
            {
                l1Type = enemy.playerHadThisTurn[0].GetCardType();
                r1Type = enemy.playerHadThisTurn[1].GetCardType();
            }
            else if (enemy.playerHadThisTurn[0].GetCardType() == lType)
            {
                l1Type = enemy.playerHadThisTurn[0].GetCardType();
                r1Type = enemy.playerHadThisTurn[1].GetCardType();
            }
            else if (enemy.playerHadThisTurn[0].GetCardType() == rType)
            {
                l1Type = enemy.playerHadThisTurn[1].GetCardType();
                r1Type = enemy.playerHadThisTurn[0].GetCardType();
            }
            else if (enemy.playerHadThisTurn[1].GetCardType() == lType)
            {
                l1Type = enemy.playerHadThisTurn[1].GetCardType();
                r1Type = enemy.playerHadThisTurn[0].GetCardType();
            }
            else if (enemy.playerHadThisTurn[1].GetCardType() == rType)
            {
                l1Type = enemy.playerHadThisTurn[0].GetCardType();
                r1Type = enemy.playerHadThisTurn[1].GetCardType();

            }
            else if (Random.Range(0, 2) == 1)
            {
                enemy.RandOver = 1;
                l1Type = enemy.playerHadThisTurn[0].GetCardType();
                r1Type = enemy.playerHadThisTurn[1].GetCardType();
            }
            else
            {
                enemy.RandOver = 2;
                l1Type = enemy.playerHadThisTurn[1].GetCardType();
                r1Type = enemy.playerHadThisTurn[0].GetCardType();
            }
        }
        else
        {
            l1Type = (ECardType)(((int)lType + 1) % 3);
            r1Type = (ECardType)(((int)rType + 1) % 3);
        }
        // Only the skill-change pair is written here; the user-change pair stays as
        // SetChangedByUser left it.
        _leftCard_1 = l1Type;
        _rightCard_1 = r1Type;
    }

    /// <summary>
    /// Clears both change flags and Checked and drops the player reference. Card types, positions
    /// and the enemy reference are kept, so ChangedData still returns the old values.
    /// </summary>
    public void SetOriginal()
    {
        ChangedByUserSkill = false;
        ChangedBySkill = false;
        player = null;
        Checked = false;
    }
}
