using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PlayerManager : MonoBehaviour {

	#region VariablesDeclaration
	//Weapons
	public List<WeaponData> Weapons = new List<WeaponData>();//The list of available weapons

	//Layers
	public LayerMask GroundLayers;//The layers that used to detect the ground
	public LayerMask ObstacleLayers;//The layers that obstacles can be found on
	public LayerMask ExitVehicleObstacleLayers;//The layers that obstacles can be found on that block exits from vehicles

	//Weapon UI
	public UISprite EquippedWeaponIconUI;//The data this hud element represents
	public UILabel EquippedWeaponNameUI;//The data this hud element represents
	public UILabel EquippedWeaponAmmoUI;//The data this hud element represents

	//Audio Components
	private int ActiveSoundSourceId;//The active sound source for the weapon
	public AudioSource WeaponSoundSource;//The audio source component this component will use to output weapon sounds
	public AudioSource FootstepSoundSource;//The audio source component this component will use to output weapon sounds
	//Audio Clips
	public List<AudioClip> DirtFootstepAudioClips = new List<AudioClip>();//The footstep sounds that will be played back when the player moves on the ground
	public List<AudioClip> StoneFootstepAudioClips = new List<AudioClip>();//The footstep sounds that will be played back when the player moves on the ground
	public List<AudioClip> OverwaterMovementAudioClips = new List<AudioClip>();//The swim sounds that will be played back when the player moves on the ground
	public List<AudioClip> UnderwaterMovementAudioClips = new List<AudioClip>();//The swim sounds that will be played back when the player moves on the ground
	public AudioClip OutOfAmmoClickClip;//The audio clip that will be playing when trying to use a weapon that has run out of all ammo
	public void PlayWeaponSoundClip(AudioClip SoundClip) { WeaponSoundSource.PlayOneShot(SoundClip); }//Plays the passed clip on the active sound source
	/// <summary>
	/// Only the "Terrain" layer plays dirt steps, and every other layer plays stone. Each clip list
	/// must hold at least one clip, or picking a random index throws.
	/// </summary>
	public void OnFootstepCompleted(string GroundLayer) {//Called when a footstep is done
		switch (GroundLayer) {
		case "Terrain": FootstepSoundSource.PlayOneShot(DirtFootstepAudioClips[Random.Range(0, DirtFootstepAudioClips.Count)]); break;
		default: FootstepSoundSource.PlayOneShot(StoneFootstepAudioClips[Random.Range(0, StoneFootstepAudioClips.Count)]); break;
		}
	}
	public void OnOverwaterMovementCompleted() { FootstepSoundSource.PlayOneShot(OverwaterMovementAudioClips[Random.Range(0, OverwaterMovementAudioClips.Count)]); }//Called when on overwater movement is done
	public void OnUnderwaterMovementCompleted() { FootstepSoundSource.PlayOneShot(UnderwaterMovementAudioClips[Random.Range(0, UnderwaterMovementAudioClips.Count)]); }//Called when on underwater movement is done

	//Variables
	public GameObject WeaponSelectPrefab;//The prefab of the select button for each weapon
	public GameObject MoreCoinsPrefab;//The prefab of the select button for more coins
	public GameObject ArmorPrefab;//The prefab of the select button for more armor
	public Transform WeaponSelectContainer;//The prefab of the select button for each weapon
	public UILabel MoneyUIPlayerLabel;//The player money on the player HUD
	public UILabel MoneyUIVehicleLabel;//The player money on the vehicle hud
	public UILabel MoneyUIShopLabel;//The player money on the shop window
	public UILabel MoneyUIVehicleSelectLabel;//The player money on the vehicle selection window
	public UILabel JobCompletedUIVehicleSelectLabel;//The jobs completed on the vehicle selection window
	private float TimeSinceLastAttack = 0.0f;//How long it's been since the attack was triggered last
	private float TimeSinceAttackStart = 0.0f;//How long it's been since the attack was triggered last
	//Animations
	public enum AnimationTypes {//The possible animations a weapon can play
		Equip,
		Unequip,
		Idle,
		Attack,
		Reload
	}
	//Attack Button
	public List<UISprite> AttackButtons = new List<UISprite>();//The buttons that fire the gun
	//Bullet Hit
	public LayerMask BulletHitLayers;//The layers that used to select which layers the player can hit using weaposn
	//Weapon Impacts
	private List<GameObject> SpawnedImpacts = new List<GameObject>();//The impacts that are in existance
	//Player Vars
	private List<WeaponIconHandler> SpawnedWeaponIcons = new List<WeaponIconHandler>();//The UI icons that are in weapon menu select
	public float WeaponSelectionSpacingPercent = 0.015f;//How close the weapon select icons should be from each other
	public int WeaponSelectionIconsPerRow = 8;//How many icons per row to use in the selection
	public UISprite DamageScreen;//The damage visual
	private float WantedDamageScreenAlpha = 0.0f;//The alpha to clamp down to
	public int PlayerCash { get; set; }//How much money the player has
	public bool PlayerInCover { get; set; }//If the player is currently behind cover
	//Weapon
	private bool WasAttackingLastFrame = false;//If the player was pressing attack in the previous frame
	public bool IsAttackButtonDown { get; set; }//If the player is currently pressing the attack button
	//Instance
	public static PlayerManager Instance;//Reference to this instance
    #endregion

    #region LifeCycle
    void Awake() {
		// Only the first instance is kept. A later PlayerManager leaves the static reference
		// pointing at the first one.
		Instance = Instance == null ? this : Instance;//Set the static instance for easier accessing
	}
	void Start() {
		//Set up player's primary weapon only for now (rest are locked)
		for (int i = 0; i < Weapons.Count; ++i)
        {
			// RefId is set from the unsorted inspector order before anything sorts the list. That
			// keeps it a stable index into the saved PlayerWeaponData, so the saved data must have
			// an entry for every index.
			Weapons[i].RefId = i;//Set the ref id of the weapons list to match the id in saved data
			if (Weapons[i].RefId == SaveDataManager.Instance.PlayerAnalytics.LastEquippedWeaponId) { Weapons[i].IsEquipped = true; }//Overwrite equip only if said id is found
			// A price of zero or less makes a weapon free and owned from the start.
			if (Weapons[i].Price <= 0 || SaveDataManager.Instance.PlayerWeaponData[Weapons[i].RefId].WeaponPurchased || SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything) { Weapons[i].IsOwned = true; }//Unlock weapon if the id is found in saved data
			Weapons[i].RemainingReloadsAvailable = SaveDataManager.Instance.PlayerWeaponData[Weapons[i].RefId].RemainingReloadsAvailable;//Load up the amount of reloads that can be used with this weapon
			if (Weapons[i].ViewModel != null)
            {
				Weapons[i].ViewModelDefaultPosition = Weapons[i].ViewModel.transform.localPosition;
            }
			// Every weapon starts with a full magazine on load.
			Weapons[i].RemainingAmmoCount = Weapons[i].TotalAmmoCount;//Append the total allowed ammo to the search for performance
		}
		//Load the player money, which we can't do in awake sadly
		PlayerCash = SaveDataManager.Instance.PlayerAnalytics.PlayerCash;
		UpdateMoneyLabels();
		//Load the amount of jobs completed, which we can't do in awake sadly
		UpdateJobsCompletedLabels();
		//Generate the weapon select display
		StartCoroutine(GenerateWeaponSelection());
	}
	#endregion

	#region OffsetFunctions
	/// <summary>
	/// Moves the view model of the active weapon (Weapons[0]) away from the rest position captured
	/// in Start. It does not add to the current position.
	/// </summary>
	public void OffsetWeaponMovement(Vector3 Amount) {
		if (Weapons[0].ViewModel != null) { Weapons[0].ViewModel.transform.localPosition = Weapons[0].ViewModelDefaultPosition + Amount; }
	}
	public void OffsetWeaponRotation(Vector3 Amount) {
		// The rotation eases toward the target at a rate of 5 * deltaTime each frame, so it
		// smooths the motion rather than snapping.
		if (Weapons[0].ViewModel != null) { Weapons[0].ViewModel.transform.localRotation = Quaternion.Lerp(Weapons[0].ViewModel.transform.localRotation, Quaternion.Euler(Amount), 5.0f * Time.deltaTime); }
	}
	#endregion

	#region WeaponDisplay
	/// <summary>
	/// The grid leaves room for two more cells after the weapons, for the armor and more-coins
	/// buttons. With 8 per row and 0.015 spacing, each icon is (1 - 0.015 * 7) / 8 = 0.111875 of
	/// the container width. With 10 weapons there are ceil(12 / 8) = 2 rows, each (1 - 0.015) / 2 =
	/// 0.4925 high.
	/// </summary>
	public IEnumerator GenerateWeaponSelection()
    {
		// WeaponSelectionIconsPerRow must be above zero, and there is always at least one row
		// because the two extra buttons are always counted.
		int TotalRows = Mathf.CeilToInt((float)(Weapons.Count + 2) / WeaponSelectionIconsPerRow);//Calculate the amount of rows that are needed for the selection and the total size of the blue visuals
		float IconWidth = (1.0f - WeaponSelectionSpacingPercent * (WeaponSelectionIconsPerRow - 1)) / WeaponSelectionIconsPerRow;
		float IconHeight = (1.0f - WeaponSelectionSpacingPercent * (TotalRows - 1)) / TotalRows;
		//Add weapon icons
		for (int i = 0; i < Weapons.Count; ++i)
        {
			WeaponData CurWeapon = Weapons[i];
			GameObject Weapon = Instantiate(WeaponSelectPrefab, WeaponSelectContainer);
			WeaponIconHandler WeaponIconData = Weapon.GetComponent<WeaponIconHandler>();
			SpawnedWeaponIcons.Add(WeaponIconData);
			UIWidget WeaponWidget = Weapon.GetComponent<UIWidget>();
			// Row index for the weapon in cell i. Cells 0 to 7 go in row 0 and cell 8 starts row 1
			// when there are 8 per row.
			int CurRow = Mathf.CeilToInt((float)(i + 1) / WeaponSelectionIconsPerRow) - 1;
			// Anchors are fractions of the container, measured from its top. Row 0 spans from 1 -
			// IconHeight up to 1.0.
			WeaponWidget.SetAnchor(WeaponSelectContainer.gameObject,
			IconWidth * (i % WeaponSelectionIconsPerRow) + WeaponSelectionSpacingPercent * (i % WeaponSelectionIconsPerRow), 1.0f - (IconHeight * (CurRow + 1) + (CurRow > 0 ? WeaponSelectionSpacingPercent * CurRow : 0.0f)),
			(IconWidth * ((i + 1) % WeaponSelectionIconsPerRow == 0 ? WeaponSelectionIconsPerRow : (i + 1) % WeaponSelectionIconsPerRow)) + WeaponSelectionSpacingPercent * (i % WeaponSelectionIconsPerRow), 1.0f - (IconHeight * CurRow + (CurRow > 0 ? WeaponSelectionSpacingPercent * CurRow : 0.0f)));
			WeaponWidget.ResetAndUpdateAnchors();
			WeaponWidget.ResizeCollider();
			// One icon is spawned per frame, so a long weapon list doesn't stall a single frame.
			yield return null;
        }
		//Add armor
		GameObject ArmorButton = Instantiate(ArmorPrefab, WeaponSelectContainer);
		UIWidget ArmorWidget = ArmorButton.GetComponent<UIWidget>();
		// The armor button takes the cell right after the last weapon, at index Weapons.Count.
		int ArmorIconId = Weapons.Count;
		int ArmorFinalRow = Mathf.CeilToInt((float)(ArmorIconId + 1) / WeaponSelectionIconsPerRow) - 1;
		ArmorWidget.SetAnchor(WeaponSelectContainer.gameObject,
		IconWidth * (ArmorIconId % WeaponSelectionIconsPerRow) + WeaponSelectionSpacingPercent * (ArmorIconId % WeaponSelectionIconsPerRow), 1.0f - (IconHeight * (ArmorFinalRow + 1) + (ArmorFinalRow > 0 ? WeaponSelectionSpacingPercent * ArmorFinalRow : 0.0f)),
		(IconWidth * ((ArmorIconId + 1) % WeaponSelectionIconsPerRow == 0 ? WeaponSelectionIconsPerRow : (ArmorIconId + 1) % WeaponSelectionIconsPerRow)) + WeaponSelectionSpacingPercent * (ArmorIconId % WeaponSelectionIconsPerRow), 1.0f - (IconHeight * ArmorFinalRow + (ArmorFinalRow > 0 ? WeaponSelectionSpacingPercent * ArmorFinalRow : 0.0f)));
		ArmorWidget.ResetAndUpdateAnchors();
		ArmorWidget.ResizeCollider();
		yield return null;
		//Add coins
		GameObject MoreCoinsButton = Instantiate(MoreCoinsPrefab, WeaponSelectContainer);
		UIWidget MoreCoinsWidget = MoreCoinsButton.GetComponent<UIWidget>();
		// The more-coins button takes the cell after armor, at index Weapons.Count + 1.
		int MoreCoinsIconId = Weapons.Count + 1;
		int MoreCoinsFinalRow = Mathf.CeilToInt((float)(MoreCoinsIconId + 1) / WeaponSelectionIconsPerRow) - 1;
		MoreCoinsWidget.SetAnchor(WeaponSelectContainer.gameObject,
		IconWidth * (MoreCoinsIconId % WeaponSelectionIconsPerRow) + WeaponSelectionSpacingPercent * (MoreCoinsIconId % WeaponSelectionIconsPerRow), 1.0f - (IconHeight * (MoreCoinsFinalRow + 1) + (MoreCoinsFinalRow > 0 ? WeaponSelectionSpacingPercent * MoreCoinsFinalRow : 0.0f)),
		(IconWidth * ((MoreCoinsIconId + 1) % WeaponSelectionIconsPerRow == 0 ? WeaponSelectionIconsPerRow : (MoreCoinsIconId + 1) % WeaponSelectionIconsPerRow)) + WeaponSelectionSpacingPercent * (MoreCoinsIconId % WeaponSelectionIconsPerRow), 1.0f - (IconHeight * MoreCoinsFinalRow + (MoreCoinsFinalRow > 0 ? WeaponSelectionSpacingPercent * MoreCoinsFinalRow : 0.0f)));
		MoreCoinsWidget.ResetAndUpdateAnchors();
		MoreCoinsWidget.ResizeCollider();
		//Process data
		yield return null;
		// This runs only after every icon exists, because UpdateWeaponSelection refuses to run
		// when the icon count differs from the weapon count.
		UpdateWeaponSelection();
    }
	/// <summary>
	/// Sort order is equipped first, then owned, then cheapest, then by name. This is what puts the
	/// equipped weapon at Weapons[0], which the attack, reload and animation code reads as the
	/// active weapon.
	/// </summary>
	private static int SortByOwned(WeaponData o1, WeaponData o2) {
		int EquippedComparision = o2.IsEquipped.CompareTo(o1.IsEquipped);
		if (EquippedComparision != 0) return EquippedComparision;
		int OwnedComparision = o2.IsOwned.CompareTo(o1.IsOwned);
		if (OwnedComparision != 0) return OwnedComparision;
		int PriceComparision = o1.Price.CompareTo(o2.Price);
		if (PriceComparision != 0) return PriceComparision;
		int NameComparision = o1.Name.CompareTo(o2.Name);
		return NameComparision;
	}
	public void SortWeaponsList() {
		Weapons.Sort(SortByOwned);
	}
	/// <summary>
	/// The list is sorted before the icons are filled, so icon i shows Weapons[i] in sorted order.
	/// List positions change on every call, so weapons are looked up by RefId and not by index.
	/// </summary>
	public void UpdateWeaponSelection() {
		//Update all spawned icons visuals
		if (SpawnedWeaponIcons.Count != Weapons.Count) { Debug.LogError("Generated weapon icons count did not match weapon count! Make sure PlayerHandler was not enabled by default in the scene! (" + SpawnedWeaponIcons.Count + " vs " + Weapons.Count + ")"); return; }
		//Sort list to make it easier to display
		SortWeaponsList();
		//Region 1
		for (int i = 0; i < Weapons.Count; ++i) {
			WeaponData CurWeapon = Weapons[i];//NOTE: We have to do this since the for loop starts on the top, and it would make it impossible to get the proper data
			WeaponIconHandler CurData = SpawnedWeaponIcons[i];
			if (CurData != null) {
				CurData.Icon.spriteName = CurWeapon.IconSprite;
				CurData.Name.text = CurWeapon.Name;
				// This holds the weapon's position in the sorted list, not its RefId.
				CurData.WeaponID = i;
				if (CurWeapon.IsOwned || SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything) {
					if (CurWeapon.IsEquipped) {
						CurData.Price.text = "< Equipped >";
						CurData.Price.color = new Color(1.0f, 1.0f, 0.0f);
						CurData.BottomBG.color = new Color(0.824f, 0.804f, 0.055f);
					}
					else {
						CurData.Price.text = "Owned";
						CurData.Price.color = new Color(0.0f, 1.0f, 0.0f);
						CurData.BottomBG.color = new Color(0.082f, 0.824f, 0.055f);
					}
				} else {
					CurData.Price.text = CurWeapon.Price.ToString("N0") + " :money_icon:";
					CurData.Price.color = new Color(1.0f, 0.5f, 0.0f);
					CurData.BottomBG.color = new Color(0.824f, 0.357f, 0.055f);
				}
			}
		}
	}
	#endregion

	#region Moneys
	/// <summary>
	/// Checks a sphere of radius 1 on the vehicle-exit obstacle layers. True means nothing overlaps
	/// the sphere.
	/// </summary>
	public bool CanSpawnAtPosition(Vector3 Position) { return !Physics.CheckSphere(Position, 1.0f, ExitVehicleObstacleLayers.value); }//Check if the area is available to spawn at
	public int GetPlayerCash() { return PlayerCash; }//Get how much money the player has
	/// <summary>
	/// Pass a negative amount to spend money. Every call writes the analytics save straight away.
	/// </summary>
	public void AdjustPlayerCash(int Amount) {
		PlayerCash += Amount;//Update the money value
		UpdateMoneyLabels();//Update the labels to reflect change
		UpdateJobsCompletedLabels();//Update the jobs count since it's linked to money
		SaveDataManager.Instance.PlayerAnalytics.PlayerCash = PlayerCash;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);//Save update locally
	}
	public void UpdateMoneyLabels() {
		string MoneyText = PlayerCash.ToString("N0");//Convert the money to string
		MoneyUIPlayerLabel.text = MoneyText;
		MoneyUIVehicleLabel.text = MoneyText;
		MoneyUIShopLabel.text = MoneyText;
		MoneyUIVehicleSelectLabel.text = MoneyText;
	}
	public void UpdateJobsCompletedLabels() { JobCompletedUIVehicleSelectLabel.text = SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted.ToString(); }//Convert the jobs completed count to string
    #endregion

    #region WeaponsLogic
    //NEW WEAPONS
    public WeaponData GetWeaponByRefId(int refId) {
		for (int i = 0; i < Weapons.Count; ++i) {
			if (Weapons[i].RefId == refId) { return Weapons[i]; }//Found it!
		}
		return null;//Weapon not found
	}
	/// <summary>
	/// The id is stored so the confirm callback knows which weapon was asked about. Only one
	/// purchase prompt can be pending at a time, and a later prompt replaces the earlier one.
	/// </summary>
	public void PromptPurchaseWeapon(int refId) {
		WeaponData TargetWeapon = GetWeaponByRefId(refId);//Action request: Purchase weapon
		if (!TargetWeapon.IsOwned && !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything) {
			if (GetPlayerCash() >= TargetWeapon.Price) {
                LastPromptedWeaponPurchaseId = refId;//Set flag for confirm
				MessagePopupManager.Instance.ShowMessage("Purchase weapon?", "Do you want to purchase the [b]" + TargetWeapon.Name + "[/b] for " + TargetWeapon.Price.ToString("N0") + "?", ConfirmPurchaseWeapon, CancelPurchaseWeapon, "Purchase Weapon", "Cancel", 0.5f);
			}
			else {
				// The shortfall shown is price minus current cash. For example, a 1,500 weapon
				// with 400 cash shows "NEED 1,100 MORE".
				MoreCoinsScreenManager.Instance.ShowMessage("[b]NOT ENOUGH MONEY TO PURCHASE[/b]\n" + TargetWeapon.Name.ToUpperInvariant() + " [b][FFAA00](NEED " + (TargetWeapon.Price - Instance.GetPlayerCash()).ToString("N0") + " MORE)[-][/b]");
			}
        }
		else {
			MessagePopupManager.Instance.ShowMessage("Already Owned!", "You already own this weapon!");
		}
	}
	private int LastPromptedWeaponPurchaseId = -1;//The last weapon that was prompted from purchase. Used for confirmation callbacks
	/// <summary>
	/// A weapon is only equipped when the purchase actually went through.
	/// </summary>
	public void ConfirmPurchaseWeapon() { if (PurchaseWeapon(LastPromptedWeaponPurchaseId)) { EquipWeapon(LastPromptedWeaponPurchaseId); } }//Callback for prompt purchase confirmation
	public void CancelPurchaseWeapon() {}//Callback for prompt purchase cancellation (Not needed)
	public bool PurchaseWeapon(int refId) {
		WeaponData TargetWeapon = GetWeaponByRefId(refId);
		if (!TargetWeapon.IsOwned && !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything) {
			if (GetPlayerCash() >= TargetWeapon.Price) {
				AdjustPlayerCash(-TargetWeapon.Price);
				// Weapons with a limited reload count get a fresh allowance on each purchase. A
				// value of zero or less means unlimited reloads, and the saved count is left
				// alone.
				if (TargetWeapon.ReloadsAvailablePerPurchase > 0) { TargetWeapon.RemainingReloadsAvailable = TargetWeapon.ReloadsAvailablePerPurchase; }
				GoogleAnalytics.Instance.LogEvent("Weapon Purchased", TargetWeapon.Name, "Remaining money: " + GetPlayerCash().ToString(), 0);//Google log
				TargetWeapon.IsOwned = true;
				SaveDataManager.Instance.PlayerWeaponData[TargetWeapon.RefId].RemainingReloadsAvailable = TargetWeapon.RemainingReloadsAvailable;
				SaveDataManager.Instance.PlayerWeaponData[TargetWeapon.RefId].WeaponPurchased = true;
				// Stored as whole seconds since GameManager.EpochStart.
				SaveDataManager.Instance.PlayerWeaponData[TargetWeapon.RefId].UnlockTimestamp = (int)(System.DateTime.UtcNow - GameManager.Instance.EpochStart).TotalSeconds;
				SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_WeaponData);//Save update locally
				// A purchase counts as buying a gun when the weapon's attack range is 20 or more.
				// This flag is only set in memory here and is written by the next analytics save.
				if (!SaveDataManager.Instance.PlayerAnalytics.HasPurchasedGun && TargetWeapon.AttackRange >= 20.0f) {
					SaveDataManager.Instance.PlayerAnalytics.HasPurchasedGun = true;//Flag it, we got the gun!
				}
				UpdateWeaponSelection();
				return true;
			}
		}
		else {
			MessagePopupManager.Instance.ShowMessage("Already Owned!", "You already own this weapon!");
		}
		return false;
	}
	/// <summary>
	/// If the weapon isn't owned, this opens the purchase prompt instead of equipping it.
	/// </summary>
	public void EquipWeapon(int refId, bool automated = false) {
		WeaponData TargetWeapon = GetWeaponByRefId(refId);
		if (TargetWeapon.IsOwned || SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything) {
			SetWeapon(refId);
			GoogleAnalytics.Instance.LogEvent("Equip Weapon" + (automated ? "(Automated)" : string.Empty), TargetWeapon.Name, "Current money: " + GetPlayerCash().ToString(), 0);//Google log
			ScreenManager.Instance.HideWeaponSelection();
		} else {
			PromptPurchaseWeapon(refId);
		}
	}
	public void SetWeapon(int refId) {
		// Exactly one weapon ends up equipped. If refId matches nothing, none are.
		for (int i = 0; i < Weapons.Count; ++i) { Weapons[i].IsEquipped = Weapons[i].RefId == refId; }
		SaveDataManager.Instance.PlayerAnalytics.LastEquippedWeaponId = refId;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		// This re-sorts the list through UpdateWeaponSelection, which moves the newly equipped
		// weapon to Weapons[0].
		UpdateEquippedWeapon();
	}
	public void UpdateAmmoCountOnly() {
		WeaponData ActiveWeapon = Weapons[0];
		// A TotalAmmoCount of zero or less means the weapon never runs out, and the label shows ∞.
		EquippedWeaponAmmoUI.text = (ActiveWeapon.TotalAmmoCount <= 0 ? "∞" : ActiveWeapon.RemainingAmmoCount.ToString());
	}
	public void UpdateEquippedWeapon() {
		UpdateWeaponSelection();
		for (int i = 0; i < Weapons.Count; ++i) {
			WeaponData CurWeapon = Weapons[i];//NOTE: We have to do this since the for loop starts on the top, and it would make it impossible to get the proper data
			// Only the view model of Weapons[0] stays active, and the rest are hidden and their
			// animations stopped.
			if (CurWeapon.ViewModel != null) { CurWeapon.ViewModel.SetActive(i == 0); }
			if (i == 0) {
				SetWeaponAnimation(CurWeapon.WeaponAnimation, CurWeapon.EquipAnimationClip);
				CurWeapon.IsReloading = false;
				// Equipping always refills the magazine and cancels any reload in progress.
				CurWeapon.RemainingAmmoCount = CurWeapon.TotalAmmoCount;
				EquippedWeaponIconUI.spriteName = CurWeapon.IconSprite;
				EquippedWeaponNameUI.text = CurWeapon.Name;
				EquippedWeaponAmmoUI.text = (CurWeapon.TotalAmmoCount <= 0 ? "∞" : CurWeapon.RemainingAmmoCount.ToString());
				foreach (UISprite Button in AttackButtons) { Button.spriteName = CurWeapon.AttackButtonSprite; }
				// The tip is keyed to the weapon whose RefId is 3, and it is shown only once,
				// because the flag is saved.
				if (CurWeapon.RefId == 3 && !SaveDataManager.Instance.PlayerAnalytics.HadHadNonLethalForceTip)
				{
					IngameMessageManager.Instance.ShowMessage("Tip: Seizing suspects with handcuffs instead of using lethal force awards 100 bonus money per arrest!", 5.0f, 0.5f, true);
					SaveDataManager.Instance.PlayerAnalytics.HadHadNonLethalForceTip = true;
					SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
				}
			}
			else if (CurWeapon.WeaponAnimation != null) {
				CurWeapon.WeaponAnimation.Stop();
			}
		}
	}

	//FUNCTIONS
	void Update() {
		// On-foot logic is skipped entirely while driving or outside gameplay, and this includes
		// the damage overlay fade.
		if (GameManager.Instance.IsInVehicleMode || !ScreenManager.Instance.IsIngame()) { return; }//No need to make this run in the background
		UpdateDamageScreen();
		//Update reload animation
		WeaponData CurWeapon = Weapons[0];
		if (CurWeapon != null) {
			// When nothing is playing and no reload is running, idle is restarted so the weapon
			// never sits frozen.
			if (!CurWeapon.WeaponAnimation.isPlaying && !CurWeapon.IsReloading && CurWeapon.IdleAnimationClip != null) { CurWeapon.WeaponAnimation.Stop(); CurWeapon.WeaponAnimation.PlayQueued(CurWeapon.IdleAnimationClip.name); }//Force play idle
			TimeSinceLastAttack += Time.deltaTime;
			if (IsAttackButtonDown || (InputManager.Instance.IsControllerInUse() && InputManager.Instance.GetBottomButton())) {
				// The warm-up timer counts up only while the button stays held. A new press resets
				// it and starts the barrel spin and warm-up sound once.
				if (WasAttackingLastFrame) {
					TimeSinceAttackStart += Time.deltaTime;
                }//Don't start new timer if it was firing on the previous frame
                else {
					TimeSinceAttackStart = 0.0f;
					if (CurWeapon.WeaponGunSettings.WeaponBarrelSpinHandler != null) { CurWeapon.WeaponGunSettings.WeaponBarrelSpinHandler.SetSpin(true); }//Barrel spin
					if (CurWeapon.WarmUpAudioClips.Count > 0) { PlayWeaponSoundClip(CurWeapon.WarmUpAudioClips[Random.Range(0, CurWeapon.WarmUpAudioClips.Count)]); }
				}
				WasAttackingLastFrame = true;
				// AttackWeapon is called every held frame, and it decides for itself whether
				// cooldown and warm-up allow a shot.
				AttackWeapon();
			}
			else if (WasAttackingLastFrame) {
				TimeSinceAttackStart = 0.0f;
				WasAttackingLastFrame = false;
				if (CurWeapon.WeaponGunSettings.WeaponBarrelSpinHandler != null) { CurWeapon.WeaponGunSettings.WeaponBarrelSpinHandler.SetSpin(false); }//Barrel spin
				if (CurWeapon.CoolDownAudioClips.Count > 0) { PlayWeaponSoundClip(CurWeapon.CoolDownAudioClips[Random.Range(0, CurWeapon.CoolDownAudioClips.Count)]); }
			}
		}
	}
	public void AttackWeapon() {//Use to trigger a weapon attack. If cooldown has passed, will perform a shot
		WeaponData CurWeapon = Weapons[0];
		// Both gates must pass: the time since the last shot must reach AttackCooldown, and the
		// time held must reach WeaponWarmupTime.
		if (TimeSinceLastAttack >= CurWeapon.AttackCooldown) {
			if (TimeSinceAttackStart >= CurWeapon.WeaponGunSettings.WeaponWarmupTime) {
				bool HasLimitedAmmo = CurWeapon.TotalAmmoCount > 0;
				// Weapons with unlimited ammo always fire. Weapons with limited ammo and an empty
				// magazine start a reload instead.
				if (!HasLimitedAmmo || CurWeapon.RemainingAmmoCount > 0) {
					if (CurWeapon.AttackAnimationClip != null) { SetWeaponAnimation(CurWeapon.WeaponAnimation, CurWeapon.AttackAnimationClip); }
					else { Debug.Log("Weapon " + CurWeapon.Name + " is missing an attack animation!"); }
					if (CurWeapon.AttackAudioClips.Count > 0) { PlayWeaponSoundClip(CurWeapon.AttackAudioClips[Random.Range(0, CurWeapon.AttackAudioClips.Count)]); }
					TimeSinceLastAttack = 0.0f;
					// TimeSinceLastAttack is reset before the delayed impact runs, so the cooldown
					// is measured from the trigger and not from the hit.
					StartCoroutine(DelayedAttackImpact());
				} else { ReloadWeapon(); }
			}
			else {
				//Warmup not over yet
            }
		}
		else {
			//Cooldown not over yet
        }
	}
	public void ReloadWeapon() {//Called when a gun is starting to reload
		WeaponData CurWeapon = Weapons[0];
		// Repeated calls during a reload do nothing, so one empty magazine never uses up more than
		// one reload.
		if (CurWeapon.IsReloading) { return; }
		// Reloading is allowed when reloads are unlimited (zero or less per purchase), when some
		// remain, or when everything is unlocked.
		if (CurWeapon.ReloadsAvailablePerPurchase <= 0 || CurWeapon.RemainingReloadsAvailable > 0 || SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything) {
			bool HasLimitedAmmo = CurWeapon.TotalAmmoCount > 0;
			if (HasLimitedAmmo) {
				if (CurWeapon.ReloadAnimationClip != null) { SetWeaponAnimation(CurWeapon.WeaponAnimation, CurWeapon.ReloadAnimationClip); CurWeapon.IsReloading = true; }
				else { CurWeapon.IsReloading = true; OnAnimationComplete(AnimationTypes.Reload); }
				if (CurWeapon.ReloadAudioClips.Count > 0) { PlayWeaponSoundClip(CurWeapon.ReloadAudioClips[Random.Range(0, CurWeapon.ReloadAudioClips.Count)]); }
			}
			// The count goes down even with everything unlocked. The unlock check above still
			// allows reloading when the count reaches zero or below.
			if (CurWeapon.ReloadsAvailablePerPurchase > 0) { CurWeapon.RemainingReloadsAvailable -= 1; }
		} else {
			// Running out of reloads takes the weapon away until it is bought again, and switches
			// to RefId 0 as an automated equip.
			CurWeapon.IsOwned = false;
			IngameMessageManager.Instance.ShowMessage("Out of " + CurWeapon.Name + "s!", 4.0f, 0.5f, true);
			EquipWeapon(0, true);
		}
		SaveDataManager.Instance.PlayerWeaponData[CurWeapon.RefId].RemainingReloadsAvailable = CurWeapon.RemainingReloadsAvailable;
		SaveDataManager.Instance.PlayerWeaponData[CurWeapon.RefId].WeaponPurchased = CurWeapon.IsOwned;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_WeaponData);
	}
	public void DamagePlayer(float Damage, bool IgnoreArmor = false, FuelManager.DamageReasons DamageReason = FuelManager.DamageReasons.Unknown) {
		// Each point of damage adds 1/15 to the overlay, capped at 1. For example, 6 damage adds
		// 0.4, and 15 or more fills it.
		WantedDamageScreenAlpha = Mathf.Clamp01(WantedDamageScreenAlpha + (Damage / 15.0f));
		FuelManager.Instance.DrainHealth(Damage, IgnoreArmor, DamageReason);
	}
	private void UpdateDamageScreen() {
		if (WantedDamageScreenAlpha > 0.0f) {
			// The overlay fades at 0.3 alpha per second and is drawn at half strength. For
			// example, 0.4 shows as 0.2 and clears in about 1.3 seconds.
			float FadeAmount = Time.deltaTime * 0.3f;
			WantedDamageScreenAlpha = (WantedDamageScreenAlpha - FadeAmount) <= 0.0f ? 0.0f : (WantedDamageScreenAlpha - FadeAmount);
			DamageScreen.alpha = WantedDamageScreenAlpha / 2.0f;
		}
	}
	public void SetWeaponAnimation(Animation TargetWeaponAnimation, AnimationClip TargetAnimationClip) {
		// A null clip is ignored, so weapons without some animation don't throw.
		if (TargetAnimationClip != null) { SetWeaponAnimation(TargetWeaponAnimation, TargetAnimationClip.name); }
	}
	public void SetWeaponAnimation(Animation TargetWeaponAnimation, string AnimationName) {
		// StopAll ends every other clip on this Animation, so attack, reload and idle never
		// overlap.
		TargetWeaponAnimation.Play(AnimationName, PlayMode.StopAll);
		StartCoroutine(WaitForAnimationToEnd(AnimationName));
	}
	IEnumerator WaitForAnimationToEnd(string AnimationName) {
		// Captured once at the start, so a weapon switch during the wait still finishes the clip
		// for the weapon that started it.
		WeaponData ActiveWeapon = Weapons[0];//Ensure this is updated not in runtime
		// Waiting until the end of the frame lets Play take effect before isPlaying is checked.
		// Otherwise the loop could exit at once.
		yield return new WaitForEndOfFrame();
		while (ActiveWeapon.WeaponAnimation.isPlaying && ActiveWeapon.WeaponAnimation.IsPlaying(AnimationName)) { yield return null; }
		OnAnimationComplete(AnimationName);
	}
	IEnumerator DelayedAttackImpact() {//Called when the weapon attack should be running it's impact logic
		// Captured before the delay, so the shot and the ammo decrease apply to the weapon that
		// fired, even if the player switches during ImpactTimeOffset.
		WeaponData ActiveWeapon = Weapons[0];//Ensure this is updated not in runtime
		yield return new WaitForSeconds(ActiveWeapon.ImpactTimeOffset);
		if (ActiveWeapon.WeaponGunSettings.GunMuzzleFlash != null) { ActiveWeapon.WeaponGunSettings.GunMuzzleFlash.Shoot(); }//Notify muzzle flash that we just shot
		if (ActiveWeapon.WeaponGunSettings.DoBulletsFragmentation) {
			// Between 5 and 9 pellets, since the integer upper bound is excluded. Each pellet uses
			// a wider 0.05 spread instead of 0.01.
			int FragmentCount = Random.Range(5, 10);
			for (int i = 0; i < FragmentCount; ++i) { ShootBullet(ActiveWeapon, 0.05f, FragmentCount); }
        } else {
			ShootBullet(ActiveWeapon, 0.01f);
		}
		// Ammo goes down once per trigger, not once per pellet, and this happens even when the
		// weapon has unlimited ammo.
		ActiveWeapon.RemainingAmmoCount -= 1;
		UpdateAmmoCountOnly();
	}
	void ShootBullet(WeaponData ActiveWeapon, float Radius, int Fragments = 1) {
		RaycastHit ImpactInfo;
		Vector3 RayStart = CameraManager.Instance.MainCamera.transform.position;
		Vector3 RayDir = CameraManager.Instance.MainCamera.transform.forward;
		if (Physics.Raycast(RayStart, RayDir + (Random.insideUnitSphere * Radius), out ImpactInfo, ActiveWeapon.AttackRange, BulletHitLayers)) {//Use FPS raycast
			switch (ImpactInfo.collider.tag)
			{
				// Damage is split across pellets and rounded up. For example, 25 damage over 6
				// pellets deals 5 per pellet, so the total can be more than the weapon's damage.
				case "Soldier": ImpactInfo.collider.GetComponentInParent<EnemyCharacterHandler>().HitEnemy(Mathf.CeilToInt((float)ActiveWeapon.Damage / Fragments), ImpactInfo.collider.gameObject); break;
				case "Hostage": ImpactInfo.collider.GetComponentInParent<EnemyCharacterHandler>().HitEnemy(Mathf.CeilToInt((float)ActiveWeapon.Damage / Fragments), ImpactInfo.collider.gameObject); break;
				case "AI":
					// The decal is pushed 0.05 along the surface normal so it isn't hidden inside
					// the surface it hit.
					if (ActiveWeapon.ImpactDecal != string.Empty) { DecalManager.CreateDecal(ActiveWeapon.ImpactDecal, ImpactInfo.point + (ImpactInfo.normal * 0.05f), Quaternion.LookRotation(ImpactInfo.normal), ImpactInfo.transform, false); }
					AICarHandler aiCar = ImpactInfo.collider.GetComponentInParent<AICarHandler>();
					if (aiCar != null)
						aiCar.OnWeaponAttack(ActiveWeapon.Damage);
					break;
				case "AIBike":
					if (ActiveWeapon.ImpactDecal != string.Empty) { DecalManager.CreateDecal(ActiveWeapon.ImpactDecal, ImpactInfo.point + (ImpactInfo.normal * 0.05f), Quaternion.LookRotation(ImpactInfo.normal), ImpactInfo.transform, false); }
					AINavAgent aiNavBike = ImpactInfo.collider.GetComponentInParent<AINavAgent>();
					if (aiNavBike != null)
						aiNavBike.OnWeaponAttack(ActiveWeapon.Damage);
					break;
				case "AIBikeRider":
					AINavAgent aiBikeRider = ImpactInfo.collider.GetComponentInParent<AINavAgent>();
					// The result depends on the job state. In state 1 the rider takes damage. In
					// state 2 a hit with zero damage moves the job to 3 and any other hit moves it
					// to 4. In other states nothing happens.
					switch (PoliceMissionManager.Instance.JobState) {
						case 1:
							if (aiBikeRider != null)
								aiBikeRider.OnWeaponAttack(ActiveWeapon.Damage);
							break;
						case 2:
							if (ActiveWeapon.Damage <= 0) { PoliceMissionManager.Instance.JobState = 3; }
							else { PoliceMissionManager.Instance.JobState = 4; }
							break;
					}
					break;
				case "PlayerWontFallOff":
				case "PlayerEasierFallOff":
					if (ActiveWeapon.ImpactDecal != string.Empty) { DecalManager.CreateDecal(ActiveWeapon.ImpactDecal, ImpactInfo.point + (ImpactInfo.normal * 0.05f), Quaternion.LookRotation(ImpactInfo.normal), ImpactInfo.transform, false); }
					AINavAgent aiNavBikeRider = ImpactInfo.collider.GetComponentInParent<AINavAgent>();
					if (aiNavBikeRider != null)
						aiNavBikeRider.OnWeaponAttack(ActiveWeapon.Damage);
					break;
				case "Player":
					if (ActiveWeapon.ImpactDecal != string.Empty) { DecalManager.CreateDecal(ActiveWeapon.ImpactDecal, ImpactInfo.point + (ImpactInfo.normal * 0.05f), Quaternion.LookRotation(ImpactInfo.normal), ImpactInfo.transform, false); }
					Transform DamagedVehicleBody = VehicleManager.Instance.GetActiveVehicle().Container.transform;
					Vector3 LocalDamagePosition = DamagedVehicleBody.InverseTransformPoint(ImpactInfo.point);
					// Vector3.Angle gives 0 to 180. Hits on the left side (negative x) are turned
					// into 180 to 360 by taking |angle - 360|. For example, 90 on the left becomes
					// 270, so the angle covers the full circle around the vehicle.
					float HitAngle = Vector3.Angle(Vector3.forward, LocalDamagePosition);
					if (LocalDamagePosition.x < 0.0f) {
						HitAngle -= 360.0f;
						HitAngle = Mathf.Abs(HitAngle);
					}
					// Vehicles take a tenth of the weapon's damage.
					VehicleManager.Instance.DamageVehicle(HitAngle, ActiveWeapon.Damage * 0.1f, false); break;
				case "Sun": SunHandler Sun = ImpactInfo.collider.GetComponent<SunHandler>(); Sun.OnDamaged(ActiveWeapon.Damage); break;//No impact decal for now since this is a planet instead of an actual prop
				default:
					if (ActiveWeapon.ImpactDecal != string.Empty) { DecalManager.CreateDecal(ActiveWeapon.ImpactDecal, ImpactInfo.point + (ImpactInfo.normal * 0.05f), Quaternion.LookRotation(ImpactInfo.normal), ImpactInfo.transform, false); }
					UnfreezeOnCollision ToUnfreeze = ImpactInfo.collider.GetComponent<UnfreezeOnCollision>();
					// Loose props are pushed from the hit point with fixed values of 100 and 2.
					if (ToUnfreeze != null) { ToUnfreeze.OnWeaponAttack(ImpactInfo.point, 100.0f, 2.0f); }
					break;
			}
			// The impact sound plays once per pellet that hits.
			if (ActiveWeapon.ImpactAudioClip.Count > 0) { PlayWeaponSoundClip(ActiveWeapon.ImpactAudioClip[Random.Range(0, ActiveWeapon.ImpactAudioClip.Count)]); }
		}
		else if (ActiveWeapon.ImpactDuplicateTransform != null && ActiveWeapon.ImpactDuplicateTemplate != null) {//Spawn a duplicate object to simulate impact
			GameObject NewImpact = Instantiate(ActiveWeapon.ImpactDuplicateTemplate, ActiveWeapon.ImpactDuplicateTransform.position, ActiveWeapon.ImpactDuplicateTransform.rotation);
			// Thrown velocity is skipped when it is effectively zero, so dropped copies just fall.
			if (!Mathf.Approximately(ActiveWeapon.ThrowVelocity, 0.0f)) {//Do we have velocity?
				Rigidbody ImpactRB = NewImpact.GetComponent<Rigidbody>();
				if (ImpactRB != null) { ImpactRB.AddForce(RayDir * ActiveWeapon.ThrowVelocity, ForceMode.Impulse); }//Add throw velocity
			}
			// Spawned copies are tracked in this list and are not destroyed here.
			SpawnedImpacts.Add(NewImpact);
		}
	}
	/// <summary>
	/// Returns the type of the first weapon that has a clip with this name. Unknown names count as
	/// Idle, so clips with the same name on different weapons must mean the same kind of animation.
	/// </summary>
	public AnimationTypes GetAnimationType(string AnimationName) {
		for (int i = 0; i < Weapons.Count; ++i) {
			WeaponData CurWeapon = Weapons[i];
			if (CurWeapon.EquipAnimationClip != null && CurWeapon.EquipAnimationClip.name == AnimationName) { return AnimationTypes.Equip; }
			else if (CurWeapon.UnequipAnimationClip != null && CurWeapon.UnequipAnimationClip.name == AnimationName) { return AnimationTypes.Unequip; }
			else if (CurWeapon.IdleAnimationClip != null && CurWeapon.IdleAnimationClip.name == AnimationName) { return AnimationTypes.Idle; }
			else if (CurWeapon.AttackAnimationClip != null && CurWeapon.AttackAnimationClip.name == AnimationName) { return AnimationTypes.Attack; }
			else if (CurWeapon.ReloadAnimationClip != null && CurWeapon.ReloadAnimationClip.name == AnimationName) { return AnimationTypes.Reload; }
		}
		return AnimationTypes.Idle;
	}
	public void OnAnimationComplete(string AnimationName) {
		AnimationTypes AnimType = GetAnimationType(AnimationName);
		OnAnimationComplete(AnimType);
	}
	public void OnAnimationComplete(AnimationTypes AnimationType) {//Mainly used to run logic after an animation is completed
		WeaponData ActiveWeapon = Weapons[0];//Ensure this is updated not in runtime
		switch (AnimationType) {
			case AnimationTypes.Equip: break;
			case AnimationTypes.Unequip: break;
			case AnimationTypes.Idle: break;
			case AnimationTypes.Attack:
				// A finished shot that empties a limited magazine goes straight into a reload.
				if (ActiveWeapon.TotalAmmoCount > 0 && ActiveWeapon.RemainingAmmoCount <= 0) { ReloadWeapon(); }//Not enough ammo, play reload next and turn off attack
				break;
			// The magazine is refilled only when the reload clip finishes, not when it starts, so
			// firing stays blocked during the reload.
			case AnimationTypes.Reload: ActiveWeapon.RemainingAmmoCount = ActiveWeapon.TotalAmmoCount; ActiveWeapon.IsReloading = false; UpdateAmmoCountOnly(); break;
		}
		// Idle is started only when nothing else is playing, so a clip started in the meantime,
		// such as a reload, isn't cut off.
		if (!ActiveWeapon.WeaponAnimation.isPlaying)//Allow to keep playing the current speed if it's still playing. Fixes issues where parts would play twice in a row
		{ SetWeaponAnimation(ActiveWeapon.WeaponAnimation, ActiveWeapon.IdleAnimationClip); }
	}
    #endregion
}
