using UnityEngine;

public class FadeInOutParticles : MonoBehaviour
{

	private EffectSettings effectSettings;
	private ParticleSystem[] particles;

	private bool oldVisibleStat;
	
	/// <summary>
	/// Walks up one ancestor at a time, searching each parent's subtree for EffectSettings; at the
	/// root the field stays null.
	/// </summary>
	void GetEffectSettingsComponent(Transform tr)
	{
		Transform ptr=tr.parent;
		
		if(ptr!=null)
		{
			effectSettings = ptr.GetComponentInChildren<EffectSettings>();
			if(effectSettings==null)
			{
				GetEffectSettingsComponent(ptr.transform);
			}
		}
	}
	
	void Start ()
	{
		GetEffectSettingsComponent(transform);
		// Takes particle systems from the whole EffectSettings subtree, not just this object.
		particles = effectSettings.GetComponentsInChildren<ParticleSystem>();
		oldVisibleStat=effectSettings.IsVisible;
	}

	void Update ()
	{
		// Becoming visible restarts emission once; becoming hidden is handled next frame by the
		// else branch.
		if(effectSettings.IsVisible!=oldVisibleStat) 
		{
			
			if(effectSettings.IsVisible)
			{
				var em = new ParticleSystem.EmissionModule();
				for (int i = 0; i < particles.Length; i++)
				{
					if(effectSettings.IsVisible)
					{
						particles[i].Play();
						em = particles[i].emission;
						em.enabled = true;
					}
				}	
			}
				
		}
		else
		{
			// While hidden and unchanged, this stops the systems and disables emission every
			// frame.
			var em = new ParticleSystem.EmissionModule();
			for (int i = 0; i < particles.Length; i++)
			{
				if(!effectSettings.IsVisible)
					{
						particles[i].Stop();
						em = particles[i].emission;
						em.enabled = false;
					}
			}
		}
		oldVisibleStat=effectSettings.IsVisible;
	}
}
