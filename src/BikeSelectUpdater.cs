/*
 * Fills a vehicle selection screen each time it is enabled: a totals line, then for each vehicle
 * its speed, strength and mileage values, two proportional bars, an unlock hint and a lock
 * overlay. BikeOptions is matched by index to the vehicle manager's Vehicles and to the saved
 * per-vehicle data, so both of those lists must be at least as long as BikeOptions.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BikeSelection {
	public UILabel UnlockMethodLabel;
	public UILabel BottomLabel;
	public GameObject LockOverlay;
	public UILabel TopSpeedValue;
	public UILabel StrengthValue;
	public UILabel MileageValue;
	public UIWidget TopSpeedInnerBar;
	public UIWidget StrengthInnerBar;
	public GameObject BackgroundCar;
}

public class BikeSelectUpdater : MonoBehaviour {

	public static BikeSelectUpdater Instance;

	public List<BikeSelection> BikeOptions = new List<BikeSelection> ();
	public UILabel MilesDrivenLabel;

	void Awake () {
		// Keeps the first instance as the shared one; later instances do not replace it.
		Instance = (Instance == null) ? this : Instance;
	}

	private void OnEnable () {
		UpdateScreen ();
		// Opening the screen turns off the in-game bike select flash state.
		GameManager.Instance.SetIngameBikeSelectFlashState (false);
	}

	public void UpdateScreen () {
		this.MilesDrivenLabel.text = "[FFEE00][b]" + VehicleManager.Instance.TotalDriveDistance.ToString ("F2") + "[/b][-] total miles driven\n[sup][FFBB00]" + PoliceMissionManager.Instance.TotalJobsCompleted.ToString () + "[-] total jobs completed[/sup]";

		for (int i = 0; i < BikeOptions.Count; i++) {
			BikeOptions [i].BottomLabel.text = "Unlocked! Tap to drive!";

			VehicleData Data = VehicleManager.Instance.Vehicles [i];
			float MaxSpeed = Data.CarScript.GetMaxSpeed ();
			float Strength = Data.Strength;
			float Mileage = SaveDataManager.Instance.PlayerVehicleData [i].MilesDriven;
			
			BikeOptions [i].TopSpeedValue.text = Mathf.RoundToInt (MaxSpeed).ToString () + " MPH";
			BikeOptions [i].StrengthValue.text = Mathf.RoundToInt (Strength) + "x";
			BikeOptions [i].MileageValue.text = Mileage.ToString ("F2") + " mi";

			// The bar fills as a fraction of 150 MPH, so 90 MPH anchors the right edge at 0.6;
			// strength is used directly as the fraction.
			BikeOptions [i].TopSpeedInnerBar.rightAnchor.Set (MaxSpeed / 150f, 0f);
			BikeOptions [i].TopSpeedInnerBar.ResetAndUpdateAnchors ();

			BikeOptions [i].StrengthInnerBar.rightAnchor.Set (Strength, 0f);
			BikeOptions [i].StrengthInnerBar.ResetAndUpdateAnchors ();

			// Only the first unmet requirement is shown, checked in the order miles, jobs, pro
			// status; the final branch covers vehicles that meet all three.
			if (!VehicleManager.Instance.HasEnoughMiles (i)) {
				BikeOptions [i].UnlockMethodLabel.text = "[b][33FF33]DRIVE " + VehicleManager.Instance.MilesNeededVehicle (i).ToString ("F2") + "MILES[-] OR [FFFF00]TAP TO UNLOCK![-][/b]";
			} else if (!VehicleManager.Instance.HasEnoughJobs (i)) {
				BikeOptions [i].UnlockMethodLabel.text = "[b][33FF33]COMPLETE " + VehicleManager.Instance.JobsNeededVehicle (i).ToString () + " JOBS[-] OR [FFFF00]TAP TO UNLOCK![-][/b]";
			} else if (!VehicleManager.Instance.HasNeededProStatus (i)) {
				BikeOptions [i].UnlockMethodLabel.text = "[b][FFFF00]UPGRADE TO PRO & UNLOCK ALL TRUCKS![-][/b]";
			} else {
				BikeOptions [i].UnlockMethodLabel.text = "[b][33FF33]Locked![-][/b]";
			}

			// Entries without a lock overlay keep their current overlay and background state.
			if (BikeOptions [i].LockOverlay != null) {
				if (!VehicleManager.Instance.CanUseVehicle (i)) {
					this.BikeOptions [i].LockOverlay.SetActive (true);
					this.BikeOptions [i].BackgroundCar.SetActive (false);
				} else {
					this.BikeOptions [i].LockOverlay.SetActive (false);
					this.BikeOptions [i].BackgroundCar.SetActive (true);
				}
			}
		}
	}
}
