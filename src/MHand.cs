/*
 * Moves a fan of hand cards each frame. The hand slides toward a visible or hidden anchor, and
 * each active slot eases toward a tilt, a depth-layered position and a lift that depends on hover
 * and press state. Hover and press are stored as card references chosen by index into _handSlots.
 * Fan order comes from sibling order, which Shuffle randomizes and IsChildCardExist changes as a
 * side effect.
 */
using System.Linq;
using UnityEngine;

public class MHand : MonoBehaviour
{
    private bool hidden = true;

    private readonly int shuffleCount = 20;

    [SerializeField] private float cardStaticPos_Y = -5.4f;
    [SerializeField] private float cardStaticPos_Z = 1.1f;
    [SerializeField] private float cardLayerInterval = 0.01f;

    private readonly float cardAngleSpeed = 30f;
    private readonly float cardMoveSpeed = 0.6f;
    private readonly float handMoveSpeed = 3f;

    [Header("Hidden")]
    [SerializeField] private Transform visibleTrs;
    [SerializeField] private Transform hiddenTrs;

    [Header("Value")]
    [SerializeField] private float intervalAngle;

    [Header("MHandSlots")]
    [SerializeField] private MHandSlot[] _handSlots;

    //마우스가 커서위치한 카드
    private MHandCard _hoverCard;
    //활성화된 카드
    private MHandCard _pressCard;

    private readonly Vector3 pressupVec = Vector3.up * 5.5f;
    private readonly Vector3 hoverupVec = Vector3.up * 5.42f;
    /// <summary>
    /// In Awake this becomes the default lift: with cardStaticPos_Y -5.4 it is (0, 5.4, 0), below
    /// hover at 5.42 and press at 5.5.
    /// </summary>
    private Vector3 otherupVec;

    private void Awake()
    {
        otherupVec = -cardStaticPos_Y * Vector3.up;
        // This overwrites any inspector-assigned array with every child slot, inactive ones
        // included.
        _handSlots = GetComponentsInChildren<MHandSlot>(true);

    }

    private void Update()
    {
        MoveByHidden();
        MoveCard();
    }

    private void MoveByHidden()
    {
        var target = hidden ? hiddenTrs.position : visibleTrs.position;
        transform.position = Vector3.MoveTowards(transform.position, target, handMoveSpeed * MTimeSystem.scaledDeltaTime);
    }

    private void MoveCard()
    {
        // Each ActiveHandSlots call moves empty slots to the front of the sibling order, and it is
        // evaluated twice here.
        var size = ActiveHandSlots().Length;
        int i = 0;

        foreach (var handSlot in ActiveHandSlots())
        {
            // The fan is centered. For example, with size 3 and intervalAngle 10, the angles are
            // -10, 0 and 10 degrees.
            var rotZ = Quaternion.Euler(0, 0, intervalAngle * (i - (size - 1) / 2f));
            // Each later card sits cardLayerInterval nearer in z, so overlapping cards layer in
            // order.
            var targetPos = new Vector3(0, cardStaticPos_Y, cardStaticPos_Z - cardLayerInterval * i);

            /*
             * 0. hoverCard인지 확인
             * 2. press카드인지 확인
             */

            var upVector = _hoverCard == handSlot.GetCard() ? hoverupVec : otherupVec;
            // Press overrides hover when both refer to the same card.
            upVector = _pressCard == handSlot.GetCard() ? pressupVec : upVector;

            var changeRot = Quaternion.RotateTowards(handSlot.transform.localRotation, rotZ, MTimeSystem.scaledDeltaTime * cardAngleSpeed);
            var changePos = Vector3.MoveTowards(handSlot.transform.localPosition, targetPos, MTimeSystem.scaledDeltaTime * cardMoveSpeed);
            // The lift is read from the slot's first child and written through MoveProtect, at one
            // unit per scaled second.
            var changeUpPos = Vector3.MoveTowards(handSlot.transform.GetChild(0).localPosition, upVector, MTimeSystem.scaledDeltaTime);

            handSlot.transform.localRotation = changeRot;
            handSlot.transform.localPosition = changePos;
            handSlot.MoveProtect(changeUpPos);
            
            i++;
        }
    }

    public MHandSlot[] AllHandSlots()
        => _handSlots;

    /// <summary>
    /// In the hand's order, which Shuffle changes; _handSlots keeps the indices of SetHoverCard
    /// and SetPressCard.
    /// </summary>
    public MHandSlot[] ActiveHandSlots()
        => _handSlots.ToList().FindAll(x => x.IsChildCardExist()).OrderBy(x => x.transform.GetSiblingIndex()).ToArray();

    /// <summary>
    /// Unlike ActiveHandSlots this keeps _handSlots order unsorted, and it also requires the card's
    /// collider to be enabled.
    /// </summary>
    public MHandSlot[] ActiveVirtualHandSlots()
        => _handSlots.ToList().FindAll(x => x.IsChildCardVirtualExist()).ToArray();

    public bool IsEmpty()
        => ActiveHandSlots().Length == 0;

    public void Shuffle()
    {
        for (int i = 0; i < shuffleCount; ++i)
        {
            // Random.Range with ints excludes the upper bound, so every child index can be picked.
            // Twenty moves to the front make the shuffle.
            transform.GetChild(Random.Range(0, transform.childCount)).SetAsFirstSibling();
        }
    }

    /// <summary>
    /// Slots are matched by card reference, and every matching slot is sent back.
    /// </summary>
    public void BackToHandSlot(MCard card)
    {
        if (card == null)
            return;

        foreach (var slot in _handSlots)
        {
            if (slot.GetCard() == card)
                slot.BackToSlot();
        }
    }

    public void BackToAllHandSlot()
    {
        foreach (var slot in _handSlots)
        {
            slot.BackToSlot();
        }
    }

    public void SetHoverCard(int index)
    {
        // Hover is ignored for the card that is already pressed. Indices follow _handSlots, not
        // the visible order.
        if (_pressCard == _handSlots[index].GetCard()) return;

        _hoverCard = _handSlots[index].GetCard();
    }

    public void SetPressCard(int index)
    {
        // Nothing can be pressed while the hand is hidden.
        if (hidden) return;

        _pressCard = _handSlots[index].GetCard();
    }

    public void UnHoverCard()
    {
        _hoverCard = null;
    }

    public void UnPressCard()
    {
        _pressCard = null;
    }

    public MHandCard GetPressCard()
        => _pressCard;

    public void SetHidden(bool value)
        => hidden = value;
}
