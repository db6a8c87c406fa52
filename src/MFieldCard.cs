/*
 * Shows a field card whose front and back renderers take per-type textures from three material
 * copies built in Awake. Each swap carries the "_Ovalue" shader float over, and SetGlassed sets it
 * on both renderers. Type Unknown marks a disabled card.
 */
using System.Collections.Generic;
using UnityEngine;

public class MFieldCard : MCard
{
    private Dictionary<ECardType, Material> cardMaterialDictionary = new Dictionary<ECardType, Material>();
    public ECardType type = ECardType.Unknown;

    [Header("ForGlass")]
    [SerializeField] private Material carnivoreMaterial;
    [SerializeField] private Material herbivorouMaterial;
    [SerializeField] private Material plantMaterial;


    protected override void Awake()
    {
        base.Awake();
        // new Material makes per-card copies, so later changes don't touch the inspector assets.
        // Only these three keys exist.
        cardMaterialDictionary[ECardType.Carnivore] = new Material(carnivoreMaterial);
        cardMaterialDictionary[ECardType.Herbivore] = new Material(herbivorouMaterial);
        cardMaterialDictionary[ECardType.Plant] = new Material(plantMaterial);
        // The type is reset here whatever the inspector holds.
        type = ECardType.Unknown;
        SetAlphaMaterial(true);
        SetDisableMaterial(true);
    }

    public void SetCardDisable(bool disable)
    {
        // Only disabling clears the type. Enabling keeps whatever type was last set.
        if (disable)
            type = ECardType.Unknown;
        SetDisableMaterial(disable);
    }

    /// <summary>
    /// typeofCard must be Carnivore, Herbivore or Plant, because Unknown has no dictionary entry
    /// and the indexer would throw.
    /// </summary>
    public void SetFrontMaterial(ECardType typeofCard)
    {
        type = typeofCard;
        // Replacing the front material would bring that asset's own "_Ovalue", so the current
        // value is read first and written back at the end.
        float beforeValue = frontRenderer.material.GetFloat("_Ovalue");
        frontRenderer.material = cardMaterialDictionary[typeofCard];
        frontRenderer.material.SetFloat("_TValue", disableTValue);
        backRenderer.material.SetTexture("_FrontTex", cardMaterialDictionary[typeofCard].mainTexture);
        backRenderer.material.SetTexture("_MainTex2", cardMaterialDictionary[typeofCard].mainTexture);
        frontRenderer.material.SetFloat("_Ovalue", beforeValue);
    }

    /// <summary>
    /// Only the back's second texture changes. The type field is not updated.
    /// </summary>
    public void SetSecondMaterial(ECardType typeofCard)
    {
        float beforeValue = frontRenderer.material.GetFloat("_Ovalue");
        backRenderer.material.SetTexture("_MainTex2", cardMaterialDictionary[typeofCard].mainTexture);
        frontRenderer.material.SetFloat("_Ovalue", beforeValue);
    }

    public void SetGlassed(float value)
    {
        frontRenderer.material.SetFloat("_Ovalue", value);
        backRenderer.material.SetFloat("_Ovalue", value);
    }
}
