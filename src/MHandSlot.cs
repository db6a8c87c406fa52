/*
 * Keeps one hand card under a cardProtect transform, and the card counts as in the hand only while
 * that transform is its parent. Start gives every card renderer its own material copy, so per-slot
 * shader values stay separate.
 */
using UnityEngine;

public class MHandSlot : MonoBehaviour
{
    [SerializeField]
    private Transform cardProtect;

    private MHandCard _card;
    private MeshRenderer[] _renderers;
    
    void Start()
    {
        // The search includes inactive children, and later calls expect a card to be found here.
        _card = GetComponentInChildren<MHandCard>(true);
        _renderers = _card.GetComponentsInChildren<MeshRenderer>();
        
        foreach(var renderer in _renderers)
            renderer.material = new Material(renderer.material);
    }

    public void MoveProtect(Vector3 pos)
    {
        cardProtect.localPosition = pos;
    }

    public void BackToSlotForce()
    {
        _card.SetColliderEnable(true);
        _card.SetParent(cardProtect);
        // The card is snapped to the slot instead of lerped there, and every renderer's _TValue is
        // set to -1.3.
        _card.transform.localPosition = Vector3.zero;
        
        foreach (var renderer in _renderers)
        {
            renderer.material.SetFloat("_TValue", -1.3f);
        }
    }

    public void BackToSlot()
    {
        _card.SetColliderEnable(true);
        _card.SetParent(cardProtect);
    }

    public bool IsChildCardExist()
    {
        bool value = _card?.transform.parent == cardProtect ? true : false;
        // The side effect pushes slots without a card to the front of the sibling order. That
        // keeps filled slots last, and it runs whenever ActiveHandSlots is evaluated.
        if (value == false) transform.SetAsFirstSibling();

        return value;
    }

    public bool IsChildCardVirtualExist()
    {
        bool value = _card?.transform.parent == cardProtect ? true : false;

        if(value == false) transform.SetAsFirstSibling(); 

        // A card counts as virtually present only when it is parented here and its collider is
        // enabled.
        return value == true ? (_card?.childrenCollider.enabled ?? false) : false;
    }

    public void SetHandCardMaterial(float alpha)
    {
        foreach (var renderer in _renderers)
            renderer.material.SetFloat("_Alpha", alpha);
    }

    public MHandCard GetCard()
    => _card;
}
