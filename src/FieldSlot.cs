/*
 * Holds at most one card and tracks whether the slot shows it face up. SetCard parents the card to
 * the slot and disables its collider. Dump unparents the card, which makes Card treat it as free.
 * The animator plays CardReverse or Cardwhip to flip the slot, and Opened mirrors the last flip
 * chosen. Change swaps both cards and face states with otherSlot.
 */
using UnityEngine;

public class FieldSlot : MonoBehaviour
{
    [HideInInspector]public Card _card;
    bool Opened = false;
    Animator _animator;
    [SerializeField] GameObject icon1;
    [SerializeField] GameObject icon2;
    [SerializeField] Transform dumpZone;
    [SerializeField] FieldSlot otherSlot;
    void Start()
    {
        _animator = GetComponent<Animator>();
        // Playing at normalized time 1 and then updating by zero jumps straight to the final
        // face-down pose without animating.
        _animator.Play("CardReverse", 0, 1);
        _animator.Update(0);
    }
    public void ShowIcon(bool isVisible)
    {
        if(!isVisible)
        {
            icon1.SetActive(false);
            icon2.SetActive(false);
            return;
        }
        if(_card != null)
        {
            icon2.SetActive(true);
            icon1.SetActive(false);
            return;
        }
        icon1.SetActive(true);
        icon2.SetActive(false);
    }
    public void SetCard(Card card)
    {
        MSoundManager.Instance.PlaySFX("Card");
        // Unlike the two-argument form, this one plays a sound, sends any current card back to its
        // hand and always turns the slot face down.
        GetCard()?.BacktoHand();
        SetFront(false);
        _card = card;
        if (_card == null)
        {
            return;
        }
        _card.transform.SetParent(transform);
        _card.GetComponentInChildren<Collider>().enabled = false;
    }
    public void SetCard(Card card, bool front)
    {
        SetFront(front);
        _card = card;
        if (_card == null)
        {
            return;
        }
        _card.transform.SetParent(transform);
        _card.GetComponentInChildren<Collider>().enabled = false;
    }
    public void Dump()
    {
        if (_card == null)
        {
            return;
        }
        _card.transform.SetParent(null);
        // Opened is cleared without playing an animation, so the animator pose can stay face up
        // until the next SetCard.
        _card.GetComponentInChildren<Collider>().enabled = false;
        _card = null;
        Opened = false;
    }
    public void SetCardNull()
    {
        SetCard(null);
    }
    public void SetFront(bool front)
    {
        if(front)
        {
            _animator.Play("Cardwhip", 0, 1);
            _animator.Update(0);
            Opened = true;
        }
        else
        {
            _animator.Play("CardReverse", 0, 1);
            _animator.Update(0); 
            Opened = false;
        }
    }
    public void SetReversed()
    {
        MSoundManager.Instance.PlaySFX("Card");
        if (Opened)
        {
            _animator.Play("CardReverse");
            _animator.Update(0);
            Opened = false;
        }
        else
        {
            _animator.Play("Cardwhip");
            _animator.Update(0);
            Opened = true;
        }
    }
    public bool GetIsFront()
    {
        return Opened;
    }
    public Card GetCard()
    {
        return _card;
    }
    public void SetOpen()
    {
        _animator.Play("Cardwhip");
        _animator.Update(0);
    }
    public void Change()
    {
        // _card must not be null here. The card leaving this slot gets an arc offset of 1.5 and
        // the other card -1.5, so the two cards arc to opposite sides.
        _card.Change(true);
        otherSlot._card?.Change(false);
        // This slot's card and face state are kept in temporaries because the first SetCard
        // overwrites them.
        Card temp = _card;
        bool temp2 = Opened;
        SetCard(otherSlot._card, otherSlot.Opened);
        otherSlot.SetCard(temp, temp2);
    }
}
