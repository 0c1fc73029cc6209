/*
 * Runs a carousel of vehicle models: the camera slides along x to the selected index, the chosen
 * model spins at the largest scale with its neighbours at a middle scale, and labels show name,
 * stats, price and unlock details. Menu navigation, forwarded clicks and drags, and
 * SetActiveSelected all go through ChangeSelection, which clamps the index, sets the target scales
 * and camera x, and refreshes the text. Update eases the camera and scales toward those targets
 * using unscaled time.
 */
using System.Collections.Generic;
using UnityEngine;

public class BikeSelectionHandler : MonoBehaviour {

	public static BikeSelectionHandler Instance;
	
	/// <summary>
	/// Index into Vehicles, LockOverlays and the vehicle manager's Vehicles; ChangeSelection keeps
	/// it within 0 to Vehicles.Count - 1.
	/// </summary>
	public int ActiveSelectedID { get; private set; }
	public Transform CameraTransform;
	private Vector3 WantedCamPos;
	/// <summary>
	/// Camera speed in units per second: 100 snaps to the target on a direct selection, while 3
	/// gives the slow glide used for stepping and dragging.
	/// </summary>
	private float MoveSpeed = 100f;
	public List<Transform> Vehicles = new List<Transform>();
	List<Vector3> WantedScales = new List<Vector3>();
	public UILabel BikeName;
	public UILabel BikeDescription;
	public UILabel BikePriceLabelTouch;
	public UILabel BikeBonusLabelTouch;
	public UILabel BikePriceLabelController;
	public UILabel BikeBonusLabelController;
	public List<Transform> LockOverlays = new List<Transform>();
	
	private Vector3 CamOnDragStart;
	/// <summary>
	/// Drag offset in camera units since the last drag start or step; one screen width of drag
	/// equals 3 units.
	/// </summary>
	private float CamDragAdjustment;
	/// <summary>
	/// Set once a drag has stepped the selection, so the rest of that drag is ignored until it
	/// ends.
	/// </summary>
	private bool WaitingForDragStop;

	private void Awake() {
		Instance = (Instance == null) ? this : Instance;
		WantedCamPos = CameraTransform.position;

		for (int i = 0; i < Vehicles.Count; i++) {
			WantedScales.Add (Vehicles[i].localScale);
		}
	}

	private void OnEnable () {
		SetActiveSelected (VehicleManager.Instance.ActiveVehicleId);
	}

	public void ForceUpdateVehicleSelection () {
		SetActiveSelected (ActiveSelectedID);
	}

	public void UpdateLockOverlays () {
		for (int i = 0; i < Vehicles.Count; i++) {
			LockOverlays[i].gameObject.SetActive (!VehicleManager.Instance.CanUseVehicle (i));
		}
	}
	
	public void SetActiveSelected (int SelectedId) {
		MoveSpeed = 100f;
		this.ActiveSelectedID = SelectedId;

		ChangeSelection ();

		UpdateLockOverlays ();
	}
	
	void Update () {
		// Input is rounded, so values near zero do nothing, and values that round to 2 or more
		// step further, clamped by ChangeSelection.
		int Movement = Mathf.RoundToInt (InputManager.Instance.GetMenuNavigation ());

		if (Movement >= 1 || Movement <= -1) {
			ChangeSelection (Movement);
		}

		// Only the selected model spins, at 30 degrees per second; ChangeSelection resets the
		// others to a fixed yaw of -130.
		Vehicles [ActiveSelectedID].Rotate (Vector3.up, 30f * Time.unscaledDeltaTime, Space.Self);

		CameraTransform.position = Vector3.MoveTowards (CameraTransform.position, WantedCamPos, MoveSpeed * Time.unscaledDeltaTime);

		Vector3 Scale = new Vector3 (0.07f, 0.06f, 0.06f);
		for (int i = 0; i < Vehicles.Count; i++) {
			Vehicles[i].localScale = Vector3.MoveTowards (Vehicles[i].localScale, WantedScales[i], 1f * Time.unscaledDeltaTime);

			float ScaleMultiplier = 1f;

			// Overlay size follows the model only once it has settled on one of the target scales
			// 0.15, 0.2 or 0.3; while it is still scaling, the multiplier stays 1.
			if (Mathf.Approximately (Vehicles [i].localScale.x, 0.15f)) {
				ScaleMultiplier = 1f;
			} else if (Mathf.Approximately (Vehicles [i].localScale.x, 0.2f)) {
				ScaleMultiplier = 1.1f;
			} else if (Mathf.Approximately (Vehicles [i].localScale.x, 0.3f)) {
				ScaleMultiplier = 1.7f;
			}
			
			this.LockOverlays [i].localScale = Scale * ScaleMultiplier;
		}
	}

	public void OnDragStart () {
		CamOnDragStart = CameraTransform.position;
		CamDragAdjustment = 0f;
		MoveSpeed = 3f;
	}

	public void OnDragEnd () {
		if (!WaitingForDragStop) {
			int ChangeAmount = 0;
			// Runs only when no step fired during the drag, so the offset normally lies between
			// -0.5 and 0.5; an offset of 0.3, for example, steps one vehicle to the right.
			if (CamDragAdjustment > 1.5) {
				ChangeAmount = 2;
			} else if (CamDragAdjustment > 0f) {
				ChangeAmount = 1;
			} else if (CamDragAdjustment > -1.5f) {
				ChangeAmount = -1;
			} else {
				ChangeAmount = -2;
			}

			ChangeSelection (ChangeAmount);
		}

		CamDragAdjustment = 0f;
		WaitingForDragStop = false;
		MoveSpeed = 3f;
	}

	public void DragSelection (Vector2 Delta) {
		if (WaitingForDragStop) {
			return;
		}

		// Drag direction is inverted for the camera: on a 1200 pixel wide screen, a 100 pixel drag
		// to the left adds 0.25.
		CamDragAdjustment -= Delta.x / (Screen.width / 3f);

		// At the first or last vehicle, the offset past the end is capped at 0.25 units, so the
		// camera can overshoot only slightly.
		if (ActiveSelectedID <= 0) {
			CamDragAdjustment = Mathf.Clamp (CamDragAdjustment, -0.25f, float.MaxValue);
		} else if (ActiveSelectedID >= Vehicles.Count - 1) {
			CamDragAdjustment = Mathf.Clamp (CamDragAdjustment, float.MinValue, 0.25f);
		}

		WantedCamPos = CamOnDragStart + (Vector3.right * CamDragAdjustment);

		int ChangeAmount = 0;
		// Crossing 0.5 units either way steps one vehicle at once, rebases the camera on its
		// current target, and blocks further input until release.
		if (CamDragAdjustment > 0.5f) {
			ChangeAmount = 1;
		} else if (CamDragAdjustment > -0.5f) {
			ChangeAmount = 0;
		} else {
			ChangeAmount = -1;
		}

		if (ChangeAmount != 0) {
			CamOnDragStart = WantedCamPos;
			CamDragAdjustment = 0f;
			ChangeSelection (ChangeAmount);
			WaitingForDragStop = true;
		}
	}

	public void ChangeSelection (int ChangeAmount = 0) {
		// With 5 vehicles, index 4 plus 2 stays 4, and index 0 minus 1 stays 0.
		ActiveSelectedID = ((ActiveSelectedID + ChangeAmount) >= Vehicles.Count) ? Vehicles.Count - 1 : (((ActiveSelectedID + ChangeAmount) < 0) ? 0 : ActiveSelectedID + ChangeAmount);

		if (ChangeAmount != 0) {
			MoveSpeed = 3f;

			if (ChangeAmount > 0) {
				SoundManager.Instance.PlaySound (SoundManager.SoundList.RightMove, 1f, 1f, false);
			} else if (ChangeAmount < 0) {
				SoundManager.Instance.PlaySound (SoundManager.SoundList.LeftMove, 1f, 1f, false);
			}
			GameManager.Instance.TotalBrowsedBikes++;
		}

		// The selected model targets scale 0.3, its two neighbours 0.2 and all others 0.15; Update
		// matches these values to size the lock overlays.
		for (int i = 0; i < Vehicles.Count; i++) {
			if (i == (ActiveSelectedID - 1) || i == (ActiveSelectedID + 1)) {
				WantedScales [i] = new Vector3 (0.2f, 0.2f, 0.2f);
			} else {
				if (i == ActiveSelectedID) {
					WantedScales [i] = new Vector3 (0.3f, 0.3f, 0.3f);
				} else {
					WantedScales [i] = new Vector3 (0.15f, 0.15f, 0.15f);
				}
			}
			
			if (i != ActiveSelectedID) {
				Vehicles [i].localEulerAngles = new Vector3 (0f, -130f, 0f);
			}
		}

		Vector3 WantedPosition = CameraTransform.position;
		// The camera's target x is the index itself, one unit per vehicle, and keeps its current y
		// and z.
		WantedPosition.x = this.ActiveSelectedID;
		WantedCamPos = WantedPosition;

		VehicleData Data = VehicleManager.Instance.Vehicles [ActiveSelectedID];
		bool HasPurchasedUnlockEverything = SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything;

		// Update name and general info
		BikeName.text = Data.BikeName + " [55FF00][" + Data.SkinName + "][-]";
		if (SaveDataManager.Instance.PlayerVehicleData [this.ActiveSelectedID].IsDestroyed) {
			int RepairCost = Data.RepairCost;
			bool CanAffordRepair = PlayerManager.Instance.GetPlayerCash () >= RepairCost;
			BikeDescription.text = "Vehicle Destroyed!\nRepair cost: [FFFF00]" + (CanAffordRepair ? RepairCost + " money" : "Free") + "!";
		} else {
			this.BikeDescription.text = "[sup]" + ((Data.IsUnlocked || HasPurchasedUnlockEverything) ? "[FFFF00]You own this vehicle![-] \"" + Data.FunFact + "\"\n" : "(" + VehicleManager.Instance.GetLockedReason (this.ActiveSelectedID) + ")\n") + "[/sup]:top_speed: " + Data.CarScript.GetMaxSpeedRating () + " | :acceleration: " + Data.CarScript.GetAccelerationRating () + " | :handling: " + Data.CarScript.GetHandlingRating () + " | :strength: " + Data.CarScript.GetStrengthRating ();
		}

		// Update bottom labels

			// Set up some initial vars for price
		string PriceText;
		string BonusText;
		// Store prices are looked up only when the vehicle has a product id; with no id or no item
		// the price stays empty, and an empty price selects the in-game cash text.
		IABInventory ProductItem = Data.InAppPurchaseProductId != string.Empty ? IAB_Manager.Instance.GetItem (Data.InAppPurchaseProductId) : null;
		string ActualPrice = ProductItem != null ? ProductItem.FormattedPrices : string.Empty;
		IABInventory DiscountItem = Data.InAppPurchaseDiscountedId != string.Empty ? IAB_Manager.Instance.GetItem (Data.InAppPurchaseDiscountedId) : null;
		string DiscountedPrice = DiscountItem != null ? DiscountItem.FormattedPrices : string.Empty;

			// Set up some initial vars for do we show vehicle titles or unlocked titles
		bool HasPurchasedAnything = SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything;
		int UnlockTimeStamp = (SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything) ? SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverythingTimestamp : SaveDataManager.Instance.PlayerVehicleData [this.ActiveSelectedID].UnlockTimestamp;
		System.DateTime Day = GameManager.Instance.EpochStart.AddSeconds (UnlockTimeStamp).ToLocalTime ();
		// A negative timestamp hides the unlocked-since line; otherwise seconds from the game's
		// epoch become a local month, day and year.
		string UnlockedSinceLine = UnlockTimeStamp < 0 ? string.Empty : Day.ToString ("MMM dd yyyy");

		// Set touch text
		this.BikePriceLabelTouch.text = ((Data.IsUnlocked || HasPurchasedUnlockEverything) ? "Play!" : ((ActualPrice != string.Empty) ? "[s]" + DiscountedPrice + "[/s] " + ActualPrice : "Unlock for [FFFF00]" + Data.Price.ToString ("N0") + "[-] :money_icon:"));
		// Owned vehicles show miles driven and the unlock date. Unowned vehicles with a store
		// price show perks to first-time buyers, or a buy prompt plus the unlock condition to
		// others. With a product id but no price, the player is asked to go online; otherwise only
		// the unlock condition is shown.
		this.BikeBonusLabelTouch.text = ((Data.IsUnlocked || HasPurchasedUnlockEverything) ? "+ Vehicle distance driven: [FFFF00]" + SaveDataManager.Instance.PlayerVehicleData [this.ActiveSelectedID].MilesDriven.ToString ("F2") + " miles[-]\n" + (UnlockedSinceLine != string.Empty ? "+ Unlocked [FFFF00]" + UnlockedSinceLine + "[-]" : string.Empty) : (ActualPrice != string.Empty ? (!HasPurchasedAnything ? "+ [FFFF00]Remove Adverts[-] (Third-Party)" + "\n" + "+ [FFFF00]Unlimited Fuel[-] (All Vehicles)" : "+ Tap to [FFFF00]buy this vehicle now![-]" + "\n" + "+ Or " + VehicleManager.Instance.GetLockedReason (this.ActiveSelectedID)) : ((Data.InAppPurchaseProductId != string.Empty) ? "+ Go online to [FFFF00]buy this vehicle now![-]" + "\n" + "+ Or " + VehicleManager.Instance.GetLockedReason (this.ActiveSelectedID) : "(" + VehicleManager.Instance.GetLockedReason (this.ActiveSelectedID) + ")")));

		// Set controller text
		this.BikePriceLabelController.text = ((Data.IsUnlocked || HasPurchasedUnlockEverything) ? "Unlocked!" : ((ActualPrice != string.Empty) ? "[s]" + DiscountedPrice + "[/s] " + ActualPrice : "Unlock for [FFFF00]" + Data.Price.ToString ("N0") + "[-] :money_icon:"));
		this.BikeBonusLabelController.text = ((Data.IsUnlocked || HasPurchasedUnlockEverything) ? "+ Vehicle distance driven: [FFFF00]" + SaveDataManager.Instance.PlayerVehicleData [this.ActiveSelectedID].MilesDriven.ToString ("F2") + " miles[-]\n" + (UnlockedSinceLine != string.Empty ? "+ Unlocked [FFFF00]" + UnlockedSinceLine + "[-]" : string.Empty) : (ActualPrice != string.Empty ? (!HasPurchasedAnything ? "+ [FFFF00]Remove Adverts[-] (Third-Party)" + "\n" + "+ [FFFF00]Unlimited Fuel[-] (All Vehicles)" : "+ Select to [FFFF00]buy this vehicle now![-]" + "\n" + "+ Or " + VehicleManager.Instance.GetLockedReason (this.ActiveSelectedID)) : ((Data.InAppPurchaseProductId != string.Empty) ? "+ Go online to [FFFF00]buy this vehicle now![-]" + "\n" + "+ Or " + VehicleManager.Instance.GetLockedReason (this.ActiveSelectedID) : "(" + VehicleManager.Instance.GetLockedReason (this.ActiveSelectedID) + ")")));
	}
}
