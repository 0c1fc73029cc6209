/*
 * Scales an AI vehicle's health with the player's net job record and, each late frame, starts
 * smoke at 75% damage and crashes it at full damage, which in a car-chase mission sets job state
 * 4.
 */
using UnityEngine;

public class AICarAnimation : MonoBehaviour {

	public Transform SelfVehicle;
	public AINavAgent AgentScript { get; set; }
	public float VehicleHealth { get; set; }

	void Awake () {
		this.AgentScript = this.SelfVehicle.GetComponent <AINavAgent>();

		// Net record is floored at 0; net 4 gives 1200 health on escorts and 1400 otherwise.
		int StatsMath = Mathf.Clamp (PoliceMissionManager.Instance.TotalJobsCompleted - PoliceMissionManager.Instance.TotalJobsFailed, 0, int.MaxValue);
		if (PoliceMissionManager.Instance.ActiveMissionType == PoliceMissionManager.MissionTypes.Escort_Car) {
			VehicleHealth = 1000f + (50f * StatsMath* StatsMath / 4f);
		} else {
			VehicleHealth = 1000f + (50f * StatsMath* StatsMath / 2f);
		}
	}
	
	void LateUpdate () {
		if (AgentScript.DamageAmount >= VehicleHealth) {
			DoCrash ();
		}
		if (AgentScript.DamageAmount / VehicleHealth >= 0.75f) {
			AgentScript.SetSmoke (true);
		}
	}

	public void DoCrash () {
		if (!AgentScript.Crashed) {
			AgentScript.Crashed = true;

			if (PoliceMissionManager.Instance.ActiveMissionType == PoliceMissionManager.MissionTypes.CarChase_Car) {
				PoliceMissionManager.Instance.JobState = 4;
			}
		}
	}
}
