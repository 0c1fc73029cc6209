/*
 * Sounds an alarm and flashes hazard lights for 10 seconds when something on the Player layer hits
 * this object; further hits are ignored until the alarm ends.
 */
using UnityEngine;

public class CarAlarmOnCollision : MonoBehaviour {

	private bool IsTriggered = false;
	private float TimeSinceTriggered = 0f;

	public AudioSource AlarmAudio;

	private float TimeSinceHazardsChanged;
	private bool ShowingHazards = false;
	public GameObject HazardsOn;
	public GameObject HazardsOff;

	void OnCollisionEnter (Collision Obj) {
		if (!this.IsTriggered && Obj.gameObject.layer == LayerMask.NameToLayer ("Player")) {
			this.IsTriggered = true;
			this.TimeSinceTriggered = 0f;

			this.AlarmAudio.Play ();
			this.SetHazards (true);
		}
	}
	
	void Update () {
		if (this.IsTriggered) {
			this.TimeSinceTriggered += Time.deltaTime;
			TimeSinceHazardsChanged += Time.deltaTime;

			if (this.TimeSinceTriggered >= 10f) {
				this.IsTriggered = false;
				this.AlarmAudio.Stop ();
				this.SetHazards (false);
			} else if (TimeSinceHazardsChanged >= 0.25f) {
				// Toggles the lights every 0.25 seconds, since SetHazards resets the change timer.
				SetHazards (!ShowingHazards);
			}
		}
	}

	public void SetHazards (bool ShowHazards) {
		// Objects are swapped only on a real change, but the timer and state always update.
		if (ShowingHazards != ShowHazards) {
			this.HazardsOn.SetActive (ShowHazards);
			this.HazardsOff.SetActive (!ShowHazards);
		}
		this.TimeSinceHazardsChanged = 0f;
		this.ShowingHazards = ShowHazards;
	}
}
