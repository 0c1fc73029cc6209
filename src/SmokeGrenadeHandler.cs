/*
 * Starts smoke emission 2 seconds after the object is enabled and stops it at 42 seconds. The
 * object is destroyed once the last particles can have expired, at 42 seconds plus their start
 * lifetime.
 */
using UnityEngine;

public class SmokeGrenadeHandler : MonoBehaviour
{
	#region Functions

	private void Awake()
	{
		// The emission module is a handle whose setters act on the particle system, so it is
		// cached once here.
		SmokeParticleSystemEmission = SmokeParticleSystem.emission;
		// Only the constant start lifetime is read, and only once.
		SmokeLifetime = SmokeParticleSystem.main.startLifetime.constant;
	}

	private void OnEnable()
	{
		TimeSinceAlive = 0;
	}

	private void Update()
	{
		TimeSinceAlive += Time.deltaTime;
		if (!IsPendingDestroy)
		{
			if (!IsSmokeActive)
			{
				if (TimeSinceAlive >= 2f)
				{
					SmokeParticleSystemEmission.enabled = true;
					IsSmokeActive = true;
				}
			}
			else
			{
				if (TimeSinceAlive >= 42f)
				{
					SmokeParticleSystemEmission.enabled = false;
					IsPendingDestroy = true;
				}
			}
		}
		else
		{
			if (TimeSinceAlive >= 42f + SmokeLifetime)
			{
				DestroyWrapper.DestroyObj(this.gameObject);
			}
		}
	}

	#endregion

	#region Vars

	public ParticleSystem SmokeParticleSystem;
	public ParticleSystem.EmissionModule SmokeParticleSystemEmission;

	private float SmokeLifetime;
	private float TimeSinceAlive;
	private bool IsSmokeActive;
	private bool IsPendingDestroy;

	#endregion
}
