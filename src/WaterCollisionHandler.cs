/*
 * Adds water to the vehicle's hydrolock each frame, scaled by frame time, while this object's
 * trigger overlaps the Water layer. Disabling clears the flag, so it cannot stay set when no exit
 * event arrives.
 */
using UnityEngine;

public class WaterCollisionHandler : MonoBehaviour
{
	public float HydrolockPerSecond = 0.5f;//Water taken in per second while in water (the engine clears 0.25 per second)
	private bool IsInWater = false;

	void OnDisable()
	{
		IsInWater = false;
	}

	void Update()
	{
		if (IsInWater)
		{
			VehicleManager.Instance.HydrolockVehicle(HydrolockPerSecond * Time.deltaTime);
		}
	}

	private void OnTriggerEnter(Collider Obj)
	{
		if (Obj.gameObject.layer == LayerMask.NameToLayer("Water"))
		{
			IsInWater = true;
		}
	}

	private void OnTriggerExit(Collider Obj)
	{
		if (Obj.gameObject.layer == LayerMask.NameToLayer("Water"))
		{
			IsInWater = false;
		}
	}
}
