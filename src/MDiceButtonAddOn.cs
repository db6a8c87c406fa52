/*
 * Shows a die on a button. SetType stores its kind and owner and paints each mesh with the
 * matching material set, while hover callbacks on the sibling MVirtualButton enlarge the die
 * slightly. Nothing in this class reads the owner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MDiceButtonAddOn : MonoBehaviour
{
    /// <summary>
    /// Hover and rest scales: a die at 0.05 grows by a fifth to 0.06 while hovered.
    /// </summary>
    private readonly Vector3 hoverDiceScale = Vector3.one * 0.06f;
    private readonly Vector3 unHoverDiceScale = Vector3.one * 0.05f;

    /// <summary>
    /// Each list is indexed in step with meshRenderers, so every list needs at least as many
    /// materials as there are renderers.
    /// </summary>
    [SerializeField] private List<Material> basicMat;
    [SerializeField] private List<Material> crowMat;
    [SerializeField] private List<Material> swallowMat;
    [SerializeField] private List<Material> monkeyMat;
    [SerializeField] private List<Material> gorillaMat;
    [SerializeField] private List<Material> foxMat;
    [SerializeField] private List<Material> catMat;
    [SerializeField] private List<Material> eagleMat;
    [SerializeField] private List<Material> pelicanMat;
    [SerializeField] private List<Material> wolfMat;
    [SerializeField] private List<Material> dogMat;
    [SerializeField] private List<Material> snakeMat;
    [SerializeField] private List<Material> lizardMat;

    [SerializeField] private MeshRenderer[] meshRenderers;

    public MDice.EDiceType Type;
    public MCharacter owner;

    private void Start()
    {
        // Needs an MVirtualButton on the same object; without one GetComponent returns null and
        // the next call throws.
        MVirtualButton button = GetComponent<MVirtualButton>();
        button.SetHoverAction(HoverDice);
        button.SetUnHoverAction(UnHoverDice);
    }

    public void SetType(MDice.EDiceType type, MCharacter character)
    {
        Type = type;
        owner = character;
        // Every enum value has a case, and Null falls back to the basic set, so a die never given
        // a kind still draws as basic.
        List<Material> mat = new List<Material>();
        switch (type)
        {
            case MDice.EDiceType.Basic:
                mat = basicMat;
                break;
            case MDice.EDiceType.SpecialCrow:
                mat = crowMat;
                break;
            case MDice.EDiceType.SpecialSwallow:
                mat = swallowMat;
                break;
            case MDice.EDiceType.SpecialMonkey:
                mat = monkeyMat;
                break;
            case MDice.EDiceType.SpecialGorilla:
                mat = gorillaMat;
                break;
            case MDice.EDiceType.SpecialFox:
                mat = foxMat;
                break;
            case MDice.EDiceType.SpecialCat:
                mat = catMat;
                break;
            case MDice.EDiceType.SpecialEagle:
                mat = eagleMat;
                break;
            case MDice.EDiceType.SpecialPelican:
                mat = pelicanMat;
                break;
            case MDice.EDiceType.SpecialWolf:
                mat = wolfMat;
                break;
            case MDice.EDiceType.SpecialDog:
                mat = dogMat;
                break;
            case MDice.EDiceType.SpecialSnake:
                mat = snakeMat;
                break;
            case MDice.EDiceType.SpecialLizard:
                mat = lizardMat;
                break;
            case MDice.EDiceType.Null:
                mat = basicMat;
                break;
        }
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            // Material i goes on renderer i; a shorter list throws an out-of-range exception
            // partway through, leaving the earlier renderers already changed.
            meshRenderers[i].material = mat[i];
        }
    }

    private void HoverDice()
    {
        transform.localScale = hoverDiceScale;
    }

    private void UnHoverDice()
    {
        transform.localScale = unHoverDiceScale;
    }
}
