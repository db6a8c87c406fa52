/*
 * Shared base for game participants: it bundles a hand of cards, a pocket of dice, a dice profile
 * display and a two-slot field, and exposes them to the game logic, while subclasses supply dice
 * selection and rolling. Dice changes reach the pocket at once and are mirrored on the profile
 * through coroutines queued on MIngameCoroutineManager, so the display catches up in queue order.
 * ChangeSlot swaps the left and right field slots. The stage-card getters return hand-card or
 * field-card data depending on whether the current phase is CardChange.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class MCharacter : MonoBehaviour
{
    [SerializeField] protected MHand _hand;
    [SerializeField] protected MPocket _pocket;
    [SerializeField] protected MDiceProfle _diceProfle;
    [SerializeField] protected MField _field;
    [SerializeField] protected Animator _fieldAnim;
    public bool IsLeftSlot0 = true;

    public abstract void StartSpecialDiceSelection(MCharacter character);

    public abstract void StartDiceSelection();

    public abstract int RolltheDice();

    public MHand GetHand()
    {
        return _hand;
    }

    /// <summary>
    /// Picks a die to give up, in priority order. First, a crow special when the given character is
    /// an MCommonEnemy that has the Poster staff or has no crow. Next, for a stage 3 MEnemy, a
    /// crow, or else an eagle. Then the first normal die when there are no specials or the only
    /// special is a crow. Otherwise, a random special.
    /// </summary>
    public MDice PutOutDice(MCharacter character)
    {
        List<MDice> specials = _pocket.GetSpecialDices();

        if(character as MCommonEnemy != null)
        {
            //포스터가 있으면
            if ((character as MCommonEnemy).havedStaff.Contains(EStaff.Poster)
            //상대에게 까마귀 주사위가 없으면
                || character._pocket.GetSpecialDices().FindIndex(_ => _.Type == MDice.EDiceType.SpecialCrow) == -1)
            {
                //추가로 던진다
                if (specials.FindIndex(_ => _.Type == MDice.EDiceType.SpecialCrow) != -1)
                {
                    MDice temp = specials[specials.FindIndex(_ => _.Type == MDice.EDiceType.SpecialCrow)];
                    _pocket.Remove(temp);
                    MIngameCoroutineManager.instance.SetCoroutineQueue(_diceProfle, _diceProfle.RemoveDice(temp));
                    return temp;
                }
            }
        }

        if (character as MEnemy != null && (character as MEnemy).StageNum == 3)   //최종보스가 있으면
        {
            //추가로 던진다
            if (specials.FindIndex(_ => _.Type == MDice.EDiceType.SpecialCrow) != -1)
            {
                MDice temp = specials[specials.FindIndex(_ => _.Type == MDice.EDiceType.SpecialCrow)];
                _pocket.Remove(temp);
                MIngameCoroutineManager.instance.SetCoroutineQueue(_diceProfle, _diceProfle.RemoveDice(temp));
                return temp;
            }
         
        }

        if(character as MEnemy != null && (character as MEnemy).StageNum == 3)
        {
            if (specials.FindIndex(_ => _.Type == MDice.EDiceType.SpecialEagle) != -1)
            {
                MDice temp = specials[specials.FindIndex(_ => _.Type == MDice.EDiceType.SpecialEagle)];
                _pocket.Remove(temp);
                MIngameCoroutineManager.instance.SetCoroutineQueue(_diceProfle, _diceProfle.RemoveDice(temp));
                return temp;
            }
        }

        if ((specials.Count == 0 && _pocket.GetNormalDices().Count > 0)
            || (specials.Count == 1 && specials[0].Type == MDice.EDiceType.SpecialCrow && _pocket.GetNormalDices().Count > 0))
        {
            MDice dice = _pocket.GetNormalDices()[0];
            _pocket.Remove(dice);
            MIngameCoroutineManager.instance.SetCoroutineQueue(_diceProfle, _diceProfle.RemoveDice(dice));

            return dice;
        }

        // Random.Range with ints excludes the upper bound. A crow pick moves to the next index
        // with wrap-around: specials [Crow, Eagle] picking 0 gives 1, while a lone crow with no
        // normal dice stays at 0 and is given up. With no dice at all the indexing fails, so the
        // pocket must not be empty.
        int index = Random.Range(0, specials.Count);
        if (specials[index].Type == MDice.EDiceType.SpecialCrow)
        {
            index = (index + 1) % specials.Count;
        }
        _pocket.Remove(specials[index]);
        MIngameCoroutineManager.instance.SetCoroutineQueue(_diceProfle, _diceProfle.RemoveDice(specials[index]));
        return specials[index];
    }

    /// <summary>
    /// Returns every hand card to its slot and restores its saved front and back materials.
    /// </summary>
    public virtual void GetCard()
    {
        foreach (var slot in _hand.AllHandSlots())
        {
            slot.BackToSlot();
            slot.GetCard().ResetCardData();
        }
    }

    public void CardShuffle()
    {
        _hand.Shuffle();
    }

    public bool IsEmptyHand()
    {
        return _hand.IsEmpty();
    }

    // 슬롯이 꽉 찼는지 비었는지 체크하는 함수
    // True = 꽉 찬
    public bool IsFullSlot()
    {
        return _field.GetLeftField().GetCardData() != null && _field.GetRightField().GetCardData() != null;
    }

    /// <summary>
    /// Index 0 is the left slot; any other value gives the right one.
    /// </summary>
    public MFieldSlot GetSlot(int index)
    {
        if (index == 0)
            return _field.GetLeftField();
        return _field.GetRightField();
    }

    // 왼쪽 슬롯의 앞뒤를 체크
    // True = 앞면
    public bool GetLeftSlotOpened()
    {
        return _field.GetLeftField().GetIsFront();
    }

    // 오른쪽 슬롯의 앞뒤를 체크
    // True = 앞면
    public bool GetRightSlotOpened()
    {
        return _field.GetRightField().GetIsFront();
    }

    // 핸드의 슬롯을 체크하는 함수
    public MHandCard GetLeftCard()
    {
        return _field.GetLeftField().GetCardData();
    }
    public MHandCard GetRightCard()
    {
        return _field.GetRightField().GetCardData();
    }

    // 필드 슬롯을 체크하는 함수
    public MCard GetLeftStageCard()
    {
        // During CardChange the slot's hand card is returned; in every other phase, its field
        // card.
        if(MMainGameLogic.currentPhase == EPhase.CardChange)
        {
            return _field.GetLeftField().GetCardData();
        }
        else
        {
            return _field.GetLeftField().GetFieldCardData();
        }
    }
    public MCard GetRightStageCard()
    {
        if (MMainGameLogic.currentPhase == EPhase.CardChange)
        {
            return _field.GetRightField().GetCardData();
        }
        else
        {
            return _field.GetRightField().GetFieldCardData();
        }
    }

    // 주사위가 최대개수인지 확인하는 함수
    // True = 최대
    public bool IsDiceMax()
    {
        return _pocket.IsFull();
    }

    // 특정 주사위를 획득하는 함수
    public void AddDice(MDice dice)
    {
        _pocket.AddDice(dice);
        MIngameCoroutineManager.instance.SetCoroutineQueue(_diceProfle, _diceProfle.InsertDice(dice));
    }

    // 필드카드, 핸드카드 위치 교환 애니메이션 재생
    public void ChangeSlot()
    {
        // Flips the field alignment and IsLeftSlot0 together and drives the animator bool from the
        // new value, so two calls restore the original layout. The talker flag is raised only for
        // the player during CardChange.
        if(MMainGameLogic.currentPhase == EPhase.CardChange && this as MPlayer != null)
        {
            MTalker.changeCardFlag = true;
        }

        _field.IsAligned = !_field.IsAligned;

        IsLeftSlot0 = !IsLeftSlot0;
        _fieldAnim.SetBool("isLeftSlot0", IsLeftSlot0);
    }

    // 필드카드에서 핸드카드로 이동 시키는 함수
    public void BackToHand(bool leftSlot)
    {
        if (leftSlot)
            _field.GetLeftField().BackToHand();
        else
            _field.GetRightField().BackToHand();
    }

    public MPocket GetPocket()
    {
        return _pocket;
    }

    /// <summary>
    /// Adds three Basic dice to the pocket without queuing profile updates, unlike AddDice;
    /// StartDiceInitialize then builds the profile from the whole pocket.
    /// </summary>
    public void AddBasicDices()
    {
        _pocket.Insert(MDice.EDiceType.Basic);
        _pocket.Insert(MDice.EDiceType.Basic);
        _pocket.Insert(MDice.EDiceType.Basic);
    }

    public void StartDiceInitialize()
    {
        _diceProfle.Initialize(_pocket.GetAllDices());
    }

    public void ReNewPocket()
    {
        _pocket.Renew();
    }

    public MFieldCard GetLeftFieldCard()
    {
        return _field.GetLeftField().GetFieldCardData();
    }

    public MFieldCard GetRightFieldCard()
    {
        return _field.GetRightField().GetFieldCardData();
    }

    /// <summary>
    /// Forces the card in the left or right field slot to reverse, passing this character along.
    /// </summary>
    public void ForceReverseLeft()
    {
        _field.GetLeftField().ReverseForce(this);
    }
    public void ForceReverseRight()
    {
        _field.GetRightField().ReverseForce(this);
    }
}
