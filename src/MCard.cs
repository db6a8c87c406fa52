/*
 * Base card that fades and dissolves its visuals by driving shader floats on every child
 * renderer's material. Each LateUpdate eases _Alpha and _TValue toward targets chosen by
 * SetAlphaMaterial and SetDisableMaterial, while _CValue is switched directly. Awake gives each
 * child MeshRenderer its own material copy, sets _CValue to 0 and _TValue to its enabled value,
 * and snapshots the front and back materials so ResetCardData can restore them.
 */
using UnityEngine;

public class MCard : MonoBehaviour
{
    [SerializeField] protected float cardSpeed;

    [Header("Material")]
    [SerializeField] protected MeshRenderer frontRenderer;
    [SerializeField] protected MeshRenderer backRenderer;
    [SerializeField] protected float materialSpeed;
    [SerializeField] protected float enableTValue = -1.3f;
    [SerializeField] protected float disableTValue = 0.2f;
    [SerializeField] protected float enableAlpha = 1f;
    [SerializeField] protected float disableAlpha = 0f;

    protected MeshRenderer[] renderers;
    protected Renderer[] childrenRenderers;

    private Material originFrontMaterial;
    private Material originBackMaterial;

    protected bool isAlpha;
    protected bool isTValue;

    protected virtual void Awake()
    {
        renderers = GetComponentsInChildren<MeshRenderer>(true);
        childrenRenderers = GetComponentsInChildren<Renderer>(true);

        foreach (var item in renderers)
        {
            item.material = new Material(item.sharedMaterial);
        }



        SetCustomMaterialOff();
        // The snapshots taken next therefore hold _CValue 0 and _TValue at enableTValue.
        SetMaterialOn();
        originFrontMaterial = new Material(frontRenderer.material);
        originBackMaterial = new Material(backRenderer.material);
    }

    protected virtual void LateUpdate()
    {
        CardAlpha();
        CardDisable();
        
    }
    /// <summary>
    /// Moves _Alpha by materialSpeed per scaled second, up while isAlpha is set and down otherwise,
    /// clamped to the span between enableAlpha and disableAlpha. The first child renderer's value
    /// is the shared reference, so at least one renderer is required.
    /// </summary>
    private void CardAlpha()
    {
        float value = childrenRenderers[0].material.GetFloat("_Alpha");
        value += MTimeSystem.scaledDeltaTime * (isAlpha ? materialSpeed : -materialSpeed);

        float minClamp = Mathf.Min(enableAlpha, disableAlpha);
        float maxClamp = Mathf.Max(enableAlpha, disableAlpha);

        value = Mathf.Clamp(value, minClamp, maxClamp);
        foreach (var r in childrenRenderers)
        {
            r.material.SetFloat("_Alpha", value);
        }
    }

    /// <summary>
    /// Same stepping for _TValue. With the defaults, true raises it toward disableTValue 0.2 and
    /// false lowers it toward -1.3, so at materialSpeed 1 a full sweep of 1.5 takes 1.5 scaled
    /// seconds.
    /// </summary>
    private void CardDisable()
    {
        float value = childrenRenderers[0].material.GetFloat("_TValue");
        value += MTimeSystem.scaledDeltaTime * (isTValue ? materialSpeed : -materialSpeed);

        float minClamp = Mathf.Min(enableTValue, disableTValue);
        float maxClamp = Mathf.Max(enableTValue, disableTValue);

        value = Mathf.Clamp(value, minClamp, maxClamp);
        foreach (var r in childrenRenderers)
        {
            r.material.SetFloat("_TValue", value);
        }
    }
    public void SetAlphaMaterial(bool value)
    {
        isAlpha = value;
    }
    public void SetDisableMaterial(bool value)
    {
        isTValue = value;
    }
    /// <summary>
    /// SetMaterialOff and SetMaterialOn jump _TValue straight to an end value; LateUpdate then
    /// continues from there toward whichever end isTValue selects.
    /// </summary>
    public void SetMaterialOff()
    {
        foreach (var r in childrenRenderers)
        {
            r.material.SetFloat("_TValue", disableTValue);
        }
    }
    public void SetMaterialOn()
    {
        foreach (var r in childrenRenderers)
        {
            r.material.SetFloat("_TValue", enableTValue);
        }
    }
    public void SetCustomMaterialOn()
    {
        foreach (var r in childrenRenderers)
        {
            r.material.SetFloat("_CValue", 1f);
        }
    }
    public void SetCustomMaterialOff()
    {
        foreach (var r in childrenRenderers)
        {
            r.material.SetFloat("_CValue", 0f);
        }
    }

    public virtual void ResetCardData()
    {
        frontRenderer.material = originFrontMaterial;
        backRenderer.material = originBackMaterial;
    }

    public virtual void SetBackRendererMaterial()
    {

    }

    public Material GetFrontRendererMaterial()
    {
        return frontRenderer.material;
    }

    public Material GetBackRendererMaterial()
    {
        return backRenderer.material;
    }
}
