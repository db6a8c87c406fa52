/*
 * Drives a physical die that is thrown when enabled and reset when disabled. OnEnable wakes the
 * rigidbody, applies an impulse and picks a spin count. Update then turns the child model about
 * its X axis until time passes 1, counted in scaled time. OnDisable stops the body and moves it
 * back to the origin transform. SetCount and the material methods choose which face and textures
 * the child shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static MDice;

public class MPhysDice : MonoBehaviour
{
    /// <summary>
    /// Pairs a dice type with the materials for its renderers, in renderer order.
    /// </summary>
    [Serializable]
    public struct PhyDiceMaterials
    {
        public EDiceType diceType;
        public Material[] materials;
    }

    [SerializeField]
    private Transform diceOriginTransform;
    [SerializeField]
    private bool inverse;
    [SerializeField]
    private List<PhyDiceMaterials> phyDiceDictionary;
    [SerializeField]
    private Material[] normalMaterials;
    [SerializeField]
    private MeshRenderer[] renderers;

    /// <summary>
    /// Never assigned, so it is 0. With maxSpin 4 and the int Random.Range excluding its maximum,
    /// spinCount is 0 to 3.
    /// </summary>
    private readonly int minSpin;
    private readonly int maxSpin = 4;

    private Rigidbody rb;
    private float time;
    private float spinCount;
    Vector3 rollEulerAngles;

    private Transform rollTransform => transform.GetChild(0);

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        rb.Sleep();
    }

    private void Update()
    {
        // Lerp clamps time to 1, so the last frame lands on whole turns and the child ends on the
        // angles captured in OnEnable. For example, spinCount 2 at time 0.5 adds 360 degrees.
        if (time <= 1.0f)
        {
            time += MTimeSystem.scaledDeltaTime;

            Vector3 rollRotation = Vector3.right * Mathf.Lerp(0, (spinCount) * 360, time);
            rollTransform.localEulerAngles = rollEulerAngles + rollRotation;
        }
    }

    /// <summary>
    /// Maps faces 1 to 6 to a child rotation; any other value leaves it unchanged. If called during
    /// a spin, Update overwrites it until time passes 1.
    /// </summary>
    public void SetCount(int count)
    {
        switch (count)
        {
            case 1:
                rollTransform.localEulerAngles = new Vector3(0, 0, 0);
                return;
            
            case 2:
                rollTransform.localEulerAngles = new Vector3(-90, 0, 0);
                return;
            
            case 3:
                rollTransform.localEulerAngles = new Vector3(0, 0, -90);
                return;
            
            case 4:
                rollTransform.localEulerAngles = new Vector3(0, 0, 90);
                return;
            
            case 5:
                rollTransform.localEulerAngles = new Vector3(90, 0, 0);
                return;
            
            case 6:
                rollTransform.localEulerAngles = new Vector3(180, 0, 0);
                return;
        }
    }

    public void SetPhyDiceMaterial(MDice dice)
    {
        var materials = phyDiceDictionary.Find(x => x.diceType == dice.Type).materials;

        for (int i = 0; i < materials.Length; i++)
        {
            // Each renderer gets its own copy, so later texture changes leave the shared asset
            // alone. renderers needs at least as many entries as the type's material list.
            renderers[i].material = new Material(materials[i]);
        }
    }

    /// <summary>
    /// number is 1-based. Only the two textures of that face's normal material are copied into the
    /// renderer's current material.
    /// </summary>
    public void ExchangeNormalMaterial(int number)
    {
        renderers[number - 1].material.SetTexture("_Texture2D", normalMaterials[number - 1].GetTexture("_Texture2D"));
        renderers[number - 1].material.SetTexture("_normal", normalMaterials[number - 1].GetTexture("_normal"));
    }

    public void OnEnable()
    {
        rb.WakeUp();

        // Without inverse, the impulse is (-10, 30, 10) at world point (0, 1, 1). With inverse,
        // both horizontal parts are mirrored, giving (10, 30, -10) at (0, -1, -1).
        Vector3 force = Vector3.left + Vector3.forward;
        force *= inverse ? -1 : 1;
        force += Vector3.up * 3;
        force *= 10;

        Vector3 pivot = Vector3.up + Vector3.forward;
        pivot *= inverse ? -1 : 1;

        rb.AddForceAtPosition(force, pivot, ForceMode.Impulse);

        time = 0;
        spinCount = UnityEngine.Random.Range(minSpin, maxSpin);
        // These are the base angles for Update, so a face set before enabling is the one the spin
        // ends on.
        rollEulerAngles = rollTransform.localEulerAngles;

    }

    public void OnDisable()
    {
        rb.angularVelocity = Vector3.zero;
        rb.linearVelocity = Vector3.zero;
        rb.Sleep();
        // Snaps back to the origin transform so the next enable throws from the same place.
        transform.position = diceOriginTransform.position;
        transform.eulerAngles = diceOriginTransform.eulerAngles;
    }

}
