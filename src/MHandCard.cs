/*
 * Animates a hand card toward whichever transform is its parent and restarts that animation
 * whenever the parent changes. It also swaps back and front textures by its current type, which
 * can change at runtime and is restored to the inspector value by ResetCardData. Without a parent
 * the card stays put, and SetDisableMaterial receives true each LateUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

public class MHandCard : MCard
{
    [SerializeField]
    protected ECardType type;

    [SerializeField] private Material[] backMats;

    private Vector3 originPosition;
    private Quaternion originRotation;
    private Vector3 originScale;

    private ECardType originType;

    [HideInInspector]
    public Collider childrenCollider;

    private Transform preParent;
    private float time = 0;

    [Header("ForGlass")]
    [SerializeField] private Material carnivoreMaterial;
    [SerializeField] private Material herbivorouMaterial;
    [SerializeField] private Material plantMaterial;

    private Dictionary<ECardType, Material> cardMaterialDictionary = new Dictionary<ECardType, Material>();

    protected override void Awake()
    {
        base.Awake();

        childrenCollider = GetComponentInChildren<Collider>(true);

        // Awake expects the card to already have a parent.
        originPosition = transform.parent.position;
        originRotation = transform.parent.rotation;
        originScale = transform.parent.localScale;

        originType = type;
        cardMaterialDictionary[ECardType.Carnivore] = new Material(carnivoreMaterial);
        cardMaterialDictionary[ECardType.Herbivore] = new Material(herbivorouMaterial);
        cardMaterialDictionary[ECardType.Plant] = new Material(plantMaterial);
    }

    protected override void LateUpdate()
    {
        // ParentCheck runs first so a parent change resets the start pose and time in the same
        // frame the move begins.
        ParentCheck();
        MoveToParent();
        var ongoing = transform.parent == null;
        SetDisableMaterial(ongoing);


        base.LateUpdate();
    }

    private void ParentCheck()
    {
        if (preParent != transform.parent)
        {
            preParent = transform.parent;
            // The current world pose becomes the start of the new animation.
            originPosition = transform.position;
            originRotation = transform.rotation;
            originScale = transform.localScale;
            time = 0;
        }
    }

    private void MoveToParent()
    {
        if (transform.parent == null)
            return;

        // time is checked before it is incremented, so the last step can pass 1. Lerp clamps, so
        // the pose still ends on the parent.
        if (time <= 1)
        {
            time += MTimeSystem.scaledDeltaTime * cardSpeed;

            // The position curve is faster than linear and reaches the target early. At time 0.5
            // the factor is 0.7, and it hits 1 near time 0.68. Rotation eases in cubically and
            // scale is linear.
            transform.position = Vector3.Lerp(originPosition, transform.parent.position, (time + 3) * time * 0.4f);
            transform.rotation = Quaternion.Lerp(originRotation, transform.parent.rotation, time * time * time);
            transform.localScale = Vector3.Lerp(originScale, Vector3.one, time);
        }
    }

    public void SetParent(Transform newParent, bool lerp = true)
    {
        transform.parent = newParent;
        if (transform.parent == null)
            return;

        // This puts the card first among its new parent's children.
        transform.SetAsFirstSibling();

        if (!lerp)
        {
            transform.position = newParent.position;
            transform.rotation = newParent.rotation;

            originPosition = newParent.position;
            originRotation = newParent.rotation;

            transform.localScale = Vector3.one;
        }

    }

    public void SetColliderEnable(bool value)
    {
        // If Awake has not run yet, for example while the object is inactive, it is called first
        // so childrenCollider is set.
        if(!didAwake) Awake(); 
        childrenCollider.enabled = value;
    }

    public override void SetBackRendererMaterial()
    {
        float beforeValue = backRenderer.material.GetFloat("_Ovalue");
        // backMats is indexed by the enum's integer value, so its entries must follow ECardType
        // order.
        backRenderer.material = backMats[(int)GetCardType()];
        backRenderer.material.SetTexture("_MainTex2", cardMaterialDictionary[GetCardType()].mainTexture);
        backRenderer.material.SetFloat("_Ovalue", beforeValue);
    }

    public override void ResetCardData()
    {
        base.ResetCardData();
        type = originType;
        SetBackRendererMaterial();
    }

    public void SetCardType(ECardType newType)
    {
        // Only the back's second texture follows the new type. The front changes when
        // SetFrontMaterial is called.
        type = newType;
        SetSecondMaterial();
    }

    public ECardType GetCardType()
        => type;

    public ECardType GetCardOriginType()
        => originType;


    public void SetFrontMaterial()
    {
        float beforeValue = frontRenderer.material.GetFloat("_Ovalue");
        frontRenderer.material = cardMaterialDictionary[GetCardType()];
        frontRenderer.material.SetFloat("_TValue", disableTValue);
        backRenderer.material.SetTexture("_FrontTex", cardMaterialDictionary[GetCardType()].mainTexture);
        backRenderer.material.SetTexture("_MainTex2", cardMaterialDictionary[GetCardType()].mainTexture);
        frontRenderer.material.SetFloat("_Ovalue", beforeValue);
    }

    public void SetSecondMaterial()
    {
        backRenderer.material.SetTexture("_MainTex2", cardMaterialDictionary[GetCardType()].mainTexture);
    }

    public void SetGlassed(float value)
    {
        frontRenderer.material.SetFloat("_Ovalue", value);
        backRenderer.material.SetFloat("_Ovalue", value);
    }

    public void SetFrontRendererMaterial(Material newMaterial)
    {
        // The current "_Ovalue" is carried onto the new material, as in the other material swaps.
        float beforeValue = frontRenderer.material.GetFloat("_Ovalue");
        frontRenderer.material = newMaterial;
        frontRenderer.material.SetFloat("_Ovalue", beforeValue);
    }
}
