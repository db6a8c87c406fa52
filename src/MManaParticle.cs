/*
 * Turns emission on or off for every listed particle system and records the state; DeactiveMana
 * does the switch-off after half a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MManaParticle : MonoBehaviour
{
    [SerializeField] ParticleSystem[] particles;

    public bool isActive { get; private set; }

    private void Awake()
	{
        isActive = false;
		
	}
    public void ActiveMana(bool active)
    {
        foreach(var particle in particles)
        {
            // The emission module is a struct, but setting enabled on this copy still changes its
            // particle system.
            var em = particle.emission;
            em.enabled = active;
        }
        isActive = active;
    }

    public IEnumerator DeactiveMana()
    {
        yield return new WaitForSeconds(0.5f);
        ActiveMana(false);
    }
}
