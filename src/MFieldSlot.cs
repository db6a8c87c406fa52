/*
 * Holds one hand card placed on the table, mirrors it onto a field card and tracks which side
 * faces up. SetCardData places a card face down and resets the flip flags; SetCardObject then
 * commits it by parenting the real card under the slot and copying the pending flip flags into the
 * ones GetWasFront and GetWasBack read. BackToHand or SetDump release the card. Reverse and
 * ReverseForce flip it, record per-phase flags and may start talker conversations. The static
 * OnlyMonkey2 flag is shared by every slot.
 */
using UnityEngine;

public class MFieldSlot : MonoBehaviour
{
    [HideInInspector]
    public MHandCard _card;
    private bool _opened = false;
    /// <summary>
    /// Pending flags, toggled on each flip and copied into the "once" flags by SetCardObject.
    /// </summary>
    private bool _beforeOpened = false;
    private bool _onceOpened = false;
    private bool _beforeClosed = true;
    private bool _onceClosed = true;
    /// <summary>
    /// Read by GetPhaseReversed(0); during card select it follows the current face, so flipping
    /// twice leaves it false.
    /// </summary>
    private bool phaseOneReverse = false;
    private bool phaseTwoReverse = false;
    private Animator _animator;
    [SerializeField] private MHand hand;
    [SerializeField] private MFieldCard fieldCard;
    [SerializeField] private GameObject cardParents;

    [SerializeField] private GameObject settingIconObj;
    [SerializeField] private GameObject changeIconObj;
    [SerializeField] private MTalker talker;

    /// <summary>
    /// Static, so once any slot starts the OnlyMonkey2 talk, no slot starts it again until
    /// SetCardObject clears it.
    /// </summary>
    static bool talkerSaidOnlymonkey2 = false;

    void Start()
    {
        // Cached here; every animation method below needs Start to have run first.
        _animator = GetComponent<Animator>();
    }

    public void InitializeFieldCard()
    {
        fieldCard.SetMaterialOff();
        fieldCard.SetCustomMaterialOff();
    }

    /// <summary>
    /// The action key depends on the phase only when a card is present; an occupied slot in any
    /// other phase also gets "Empty".
    /// </summary>
    public void Clicked(MVirtualButton button)
    {
        if (_card != null && MMainGameLogic.currentPhase == EPhase.StartCardSelect)
        {
            button.SetActionKey("CardSelect");
            MSubUI.Instance?.OpenToastUI(button);
            return;
        }
        if (_card != null && MMainGameLogic.currentPhase == EPhase.CardChange)
        {
            button.SetActionKey("CardChange");
            MSubUI.Instance?.OpenToastUI(button);
            
            return;
        }
        button.SetActionKey("Empty");
        MSubUI.Instance?.OpenToastUI(button);
    }

    public void SetCardData(MHandCard newCard, MHand hand)
    {
        MSoundManager.Instance.PlaySFX("CardSet", 1f);

        // The old card is returned first, so its collider and alpha are restored before _card is
        // overwritten.
        if (_card != null)
        {
            BackToHand();
        }
        // Snaps to the end of CardToBack so a new card always starts face down.
        SetDirection();
        _opened = false;
        _onceOpened = false;
        _beforeOpened = false;
        // Closed flags start true and open flags false, matching that face-down start.
        _onceClosed = true;
        _beforeClosed = true;
        phaseOneReverse = false;
        phaseTwoReverse = false;
        _card = newCard;
        newCard.SetFrontMaterial(); // 자기 자신 front material 설정
        newCard.SetSecondMaterial(); // 자기 자신 second material 설정
        fieldCard.SetFrontMaterial(newCard.GetCardType()); // 복제한 fieldcard에 material 설정
        fieldCard.SetSecondMaterial(newCard.GetCardType());
        fieldCard.SetCardDisable(false);
        if (newCard == null)
        {
            return;
        }
        newCard.SetAlphaMaterial(true);
        // BackToHand restores both the alpha material and the collider.
        newCard.SetColliderEnable(false);
        hand.UnHoverCard();
        hand.UnPressCard();
    }

    public void SetCardObject()
    {
        talkerSaidOnlymonkey2 = false;
        // Example: placed face down and flipped once, _beforeOpened is true and _beforeClosed is
        // false, so GetWasFront returns true and GetWasBack returns false.
        _onceOpened = _beforeOpened;
        _onceClosed = _beforeClosed;

        fieldCard.SetCardDisable(true);
        MTalker.changeCardFlag = false;
        _card.SetParent(cardParents.transform, true);
    }

    public void BackToHand()
    {
        fieldCard.SetCardDisable(true);
        _card.SetColliderEnable(true);
        _card.SetAlphaMaterial(false);
        _card = null;
    }

    public void SetDump()
    {
        if (_card == null)
        {
            return;
        }
        // Marks the field card Unknown, detaches the hand card from its parent and empties the
        // slot.
        fieldCard.type = ECardType.Unknown;
        _card.SetAlphaMaterial(false);
        _card.SetParent(null, true);
        _card = null;
        _opened = false;
    }
    /// <summary>
    /// Same detach as SetDump, but _card and every flag are kept.
    /// </summary>
    public void SetFakeDump()
    {
        _card.SetAlphaMaterial(false);
        _card.SetParent(null, true);
    }

    private void SetDirection()
    {
        _opened = false;

        string action = "CardToBack";

        // Normalized time 1.0 jumps to the last frame, and Update(0f) applies that pose at once
        // with no visible flip.
        _animator.Play(action, 0, 1.0f);
        _animator.Update(0f);
    }

    /// <summary>
    /// Plays only the animation and leaves _opened unchanged. With front false it shows the
    /// opposite side: _opened false gives "CardToFront". With front true it replays the current
    /// side.
    /// </summary>
    public void ReverseAnimOnly(bool front = false)
    {
        MSoundManager.Instance.PlaySFX("CardFlip", 1f);

        string action = _opened ? "CardToBack" : "CardToFront";
        if (front)
        {
            action = _opened ? "CardToFront" : "CardToBack";
        }
        _animator.Play(action, 0, 0f);
        _animator.Update(0f);
    }

    public void Reverse(bool byPlayer = false)
    {
        MSoundManager.Instance.PlaySFX("CardFlip", 1f);
        _opened = !_opened;
        _beforeOpened = !_beforeOpened;
        _beforeClosed = !_beforeClosed;
        GetCardData().SetBackRendererMaterial();
        if (MMainGameLogic.currentPhase == EPhase.CardSelect || MMainGameLogic.currentPhase == EPhase.StartCardSelect)
        {
            phaseOneReverse = _opened;
        }
        if (MMainGameLogic.currentPhase == EPhase.CardChange)
        {
            // During CardChange any flip sets both "once" flags to true, until SetCardObject
            // copies the pending values back.
            phaseTwoReverse = true;
            _onceClosed = true;
            _onceOpened = true;
            if (_opened && !talker.isFreetalking() && !talkerSaidOnlymonkey2)
            {
                talkerSaidOnlymonkey2 = true;
                talker.StartCoroutine(talker.Talk(EConvType.OnlyMonkey2));
            }
        }

        // Starts CardDiffCheck only for a player flip, and only when the card's type differs from
        // its origin type and neither CardDiffCheck nor RealizeSkill has been had yet.
        if (byPlayer && _card.GetCardType() != _card.GetCardOriginType() && talker.GetConversationCount(EConvType.CardDiffCheck) < 1 && talker.GetConversationCount(EConvType.RealizeSkill) < 1)
        {
            talker.StartCoroutine(talker.Talk(EConvType.CardDiffCheck));
        }

        string action = _opened ? "CardToFront" : "CardToBack";
        _animator.Play(action, 0, 0f);
        _animator.Update(0f);
    }

    /// <summary>
    /// Same state changes as Reverse, but with no flip sound, the player test made by type, and the
    /// animation snapped to its end.
    /// </summary>
    public void ReverseForce(MCharacter character)
    {
        _opened = !_opened;
        _beforeOpened = !_beforeOpened;
        _beforeClosed = !_beforeClosed;
        GetCardData().SetBackRendererMaterial();
        if (MMainGameLogic.currentPhase == EPhase.CardSelect || MMainGameLogic.currentPhase == EPhase.StartCardSelect)
        {
            phaseOneReverse = _opened;
        }
        if (MMainGameLogic.currentPhase == EPhase.CardChange)
        {
            phaseTwoReverse = true;
            _onceClosed = true;
            _onceOpened = true;
            if (_opened && !talker.isFreetalking() && !talkerSaidOnlymonkey2)
            {
                talkerSaidOnlymonkey2 = true;
                talker.StartCoroutine(talker.Talk(EConvType.OnlyMonkey2));
            }
        }

        if (character is MPlayer && _card.GetCardType() != _card.GetCardOriginType() && talker.GetConversationCount(EConvType.CardDiffCheck) < 1 && talker.GetConversationCount(EConvType.RealizeSkill) < 1)
        {
            talker.StartCoroutine(talker.Talk(EConvType.CardDiffCheck));
        }

        string action = _opened ? "CardToFront" : "CardToBack";
        _animator.Play(action, 0, 1f);
        _animator.Update(0f);
    }

    public bool GetPhaseReversed(int index)
    {

        // Index 0 selects phase one; any other index selects phase two.
        if (index == 0)
        {
            return phaseOneReverse;
        }
        else
        {
            return phaseTwoReverse;
        }
    }
    /// <summary>
    /// Plays the front animation only while closed and leaves _opened as it is; SetOpenJustData
    /// sets the flag without any animation.
    /// </summary>
    public void SetOpen()
    {
        
        if (_opened == false)
        {
            MSoundManager.Instance.PlaySFX("CardFlip", 1f);
            _animator.Play("CardToFront");
            _animator.Update(0f);
        }

    }

    public bool GetIsFront()
    {
        return _opened;
    }

    public bool GetWasFront()
    {
        return _onceOpened;
    }

    public bool GetWasBack()
    {
        return _onceClosed;
    }

    public MFieldCard GetFieldCardData()
    {
        return fieldCard;
    }

    public MHandCard GetCardData()
    {
        return _card;
    }

    private void SetIconVisible(bool isVisible, bool isOn)
    {
        if (isVisible == false) {
            ShowIcons(false, false);
            return;
            
        }
        // isOn shows the change icon, otherwise the setting icon; both are hidden when not
        // visible.
        if (isOn)
        {
            ShowIcons(false, true);
        } else
        {
            ShowIcons(true, false);
        }
    }

    private void ShowIcons(bool settingIconVisible, bool changeIconVisible)
    {
        settingIconObj.SetActive(settingIconVisible);
        changeIconObj.SetActive(changeIconVisible);
    }

    public void Updated(bool isOn)
    {
        // The icons show only while the hand has a pressed card.
        SetIconVisible((hand?.GetPressCard() != null), isOn);
    }

    public void SetOpenJustData()
    {
        _opened = true;
    }
}
