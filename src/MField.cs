/*
 * Handles clicks on a two-slot field. A click either places the hand's pressed card, has the
 * talker object answer a same-type choice, or forwards the click to a slot. IsAligned decides
 * whether each action lands on the clicked slot or on the opposite one, and GetLeftField,
 * GetRightField and Update follow the same swap.
 */
using UnityEngine;

public class MField : MonoBehaviour
{
    public bool IsAligned = true;

    [SerializeField]
    private MFieldSlot leftSlot;
    [SerializeField]
    private MFieldSlot rightSlot;

    [SerializeField]
    private MHand hand;

    [SerializeField]
    private MTalker talker;


    public void Clicked(MVirtualButton button)
    {
        MFieldSlot currSlot = button.GetComponent<MFieldSlot>();
        MFieldSlot otherSlot = currSlot == leftSlot ? rightSlot : leftSlot;

        ECardType currCardType = hand.GetPressCard() != null ? hand.GetPressCard().GetCardType() : ECardType.Unknown;
        // The card would land in currSlot when aligned, or in otherSlot when not, so it is
        // compared with the card already in the remaining slot. Empty slots give null, which never
        // equals an enum value. With no pressed card the type is Unknown.
        bool isSelectSameCard = (currCardType == otherSlot.GetCardData()?.GetCardType()) && IsAligned || (currCardType == currSlot.GetCardData()?.GetCardType()) && !IsAligned;

        // Placement still happens on a same-type conflict when exactly one virtual hand slot is
        // active. For example, if the last card matches the other slot, it is placed anyway.
        if (hand.GetPressCard() != null && !(hand.ActiveVirtualHandSlots().Length != 1 && isSelectSameCard))
        {
            SetCardData(currSlot, hand.GetPressCard(), hand);
            return;
        }

        if (hand.GetPressCard() != null && isSelectSameCard)
        {
            StartCoroutine(talker.Talk(EConvType.SelectSameCard));
            return;
        }

        // 필드 버튼 눌리면 카드 뒤집기
        if (IsAligned)
        {
            // No card is pressed, so the click flips a slot, mirrored when not aligned.
            currSlot.Clicked(button);
        }

        else
        {
            otherSlot.Clicked(button);
        }
    }

    private void SetCardData(MFieldSlot inputSlot, MHandCard newCard, MHand hand)
    {
        MFieldSlot otherSlot = inputSlot == leftSlot ? rightSlot : leftSlot;

        if (IsAligned)
        {
            inputSlot.SetCardData(newCard, hand);
        }

        else
        {
            otherSlot.SetCardData(newCard, hand);
        }
    }

    public void Reverse(MFieldSlot inputSlot)
    {
        MFieldSlot otherSlot = inputSlot == leftSlot ? rightSlot : leftSlot;
        if (IsAligned)
        {
            inputSlot.Reverse(true);
        }

        else
        {
            otherSlot.Reverse(true);
        }
    }

    public MFieldSlot GetLeftField() => IsAligned ? leftSlot : rightSlot;
    public MFieldSlot GetRightField() => IsAligned ? rightSlot : leftSlot;

    public void Update()
    {
        // When unaligned, each slot is told whether the opposite slot holds data, matching the
        // swapped mapping used elsewhere.
        if (!IsAligned)
        {
            leftSlot.Updated(rightSlot.GetCardData() != null);
            rightSlot.Updated(leftSlot.GetCardData() != null);
        }

        else
        {
            leftSlot.Updated(leftSlot.GetCardData() != null);
            rightSlot.Updated(rightSlot.GetCardData() != null);
        }
    }
}
