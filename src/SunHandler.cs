/*
 * Dims the lens flare as damage lowers health; at zero or below the sun detaches, shows a message
 * and its mesh, and falls under gravity. Once it drops to y -100 it is destroyed.
 */
using UnityEngine;

public class SunHandler : MonoBehaviour
{
	private LensFlare SelfFlare;
	private float InitialBrightness;

	private float Health = 1000;

	private void Awake()
	{
		SelfFlare = GetComponent<LensFlare>();

		InitialBrightness = SelfFlare.brightness;
	}

	public void OnDamaged(float Damage)
	{
		if (Health > 0)
		{
			Health -= Damage;

			// Brightness scales linearly with health; for example, 1000 health minus 750 damage
			// leaves 250, a quarter of the initial brightness.
			SelfFlare.brightness = InitialBrightness * (Health / 1000);

			if (Health <= 0)
			{
				DestroySun();
			}
		}
	}

	private void Update()
	{
		if (Health <= 0)
		{
			if (transform.position.y <= -100)
			{
				DestroyWrapper.DestroyObj(gameObject);
			}
		}
	}

	private void DestroySun()
	{
		IngameMessageManager.Instance.ShowMessage("Bouncy sun secret discovered!", 2, 0.5f, true);

		transform.SetParent(null);

		SelfFlare.enabled = false;

		Rigidbody rb = gameObject.AddComponent<Rigidbody>();

		MeshRenderer SelfRend = gameObject.GetComponent<MeshRenderer>();

		rb.useGravity = true;
		rb.isKinematic = false;
		rb.mass = 2000;
		SelfRend.enabled = true;
	}
}
