/*
 * Raises a barrier arm while the player, or the active vehicle in vehicle mode, is within 15
 * units, animating it over 0.75 seconds and playing a movement sound only while the arm moves.
 */
using UnityEngine;

public class BarrierHandler : MonoBehaviour {

	private Vector3 CachedSelfPos;
	private bool ArmWantedOpen = false;
	private float ArmStatusValue = 0f;

	public Transform BarrierArm;
	public AudioSource BarrierMovementAudio;

	private void Awake () {
		this.CachedSelfPos = transform.position;
	}

	private void Update () {
		if (!ScreenManager.Instance.IsIngame ()) {
			return;
		}

		Vector3 CompareVec = GameManager.Instance.IsInVehicleMode ? VehicleManager.Instance.GetActiveVehicle ().Container.transform.position : PlayerHandler.Instance.GetPosition ();
		
		// Distance is measured to the position cached in Awake, not to the live transform.
		ArmWantedOpen = Vector3.Distance (CompareVec, CachedSelfPos) <= 15f;
		
		if ((ArmStatusValue < 1f && ArmWantedOpen) || (ArmStatusValue > 0f && !ArmWantedOpen)) {
			float AddAmount = Time.deltaTime / 0.75f;
			// Progress runs from 0 (closed) to 1 (open) and is clamped at both ends; at 60 fps
			// each frame adds about 0.022.
			ArmStatusValue = ArmWantedOpen ? (((ArmStatusValue + AddAmount) >= 1f) ? 1f : ArmStatusValue + AddAmount) : (((ArmStatusValue - AddAmount) <= 0f) ? 0f : ArmStatusValue - AddAmount);

			if (!BarrierMovementAudio.isPlaying) {
				this.BarrierMovementAudio.Play ();
			}
			this.BarrierMovementAudio.pitch = ArmWantedOpen ? 0.8f : 1.2f;

			BarrierArm.localEulerAngles = new Vector3 (Mathf.Lerp (-90f, -160f, ArmStatusValue), 0f, 0f);
		} else {
			if (this.BarrierMovementAudio.isPlaying) {
				this.BarrierMovementAudio.Stop ();
			}
		}
	}
}
