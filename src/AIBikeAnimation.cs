using UnityEngine;

/// <summary>
/// The rider of a chase suspect's bike, on a child of the bike. Once the bike has taken its
/// health in damage it crashes and the rider is thrown off (unparented), to be arrested on foot.
/// </summary>
public class AIBikeAnimation : MonoBehaviour
{
	public Transform Rider;
	public AINavAgent BikeScript { get; set; }
	public float VehicleHealth { get; set; }

	private void Awake()
	{
		BikeScript = GetComponentInParent<AINavAgent>();

		// The same health as a chased car: 1000 plus 25 per squared net job success.
		int StatsMath = Mathf.Clamp(PoliceMissionManager.Instance.TotalJobsCompleted - PoliceMissionManager.Instance.TotalJobsFailed, 0, int.MaxValue);
		VehicleHealth = 1000f + (50f * StatsMath * StatsMath / 2f);
	}

	private void LateUpdate()
	{
		if (BikeScript.DamageAmount >= VehicleHealth)
		{
			DoCrash();
		}
		if (BikeScript.DamageAmount / VehicleHealth >= 0.75f)
		{
			BikeScript.SetSmoke(true);
		}
	}

	public void DoCrash()
	{
		if (!BikeScript.Crashed)
		{
			BikeScript.Crashed = true;
			// The rider stays where the bike went down; PoliceMissionManager now follows the rider.
			transform.SetParent(null);

			if (PoliceMissionManager.Instance.ActiveMissionType == PoliceMissionManager.MissionTypes.CarChase_Bike)
			{
				PoliceMissionManager.Instance.JobState = 2;
			}
		}
	}
}
