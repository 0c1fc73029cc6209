/*
 * Shows the underwater effects while this object's trigger overlaps the Water layer and hides them
 * on exit; SetUnderwaterMode is public, so other code can set either state directly.
 */
using UnityEngine;

public class WaterDetectionHandler : MonoBehaviour
{
	public GameObject UnderwaterEffects;//The underwater tint and fog shown while the camera is in water

	public void SetUnderwaterMode(bool WantUnderwater)
	{
		UnderwaterEffects.SetActive(WantUnderwater);
	}

	private void OnTriggerEnter(Collider Obj)
	{
		if (Obj.gameObject.layer == LayerMask.NameToLayer("Water"))
		{
			SetUnderwaterMode(true);
		}
	}

	private void OnTriggerExit(Collider Obj)
	{
		if (Obj.gameObject.layer == LayerMask.NameToLayer("Water"))
		{
			SetUnderwaterMode(false);
		}
	}
}
