/*
 * Turns NGUI input messages on a UI element into one game action. The configured event type
 * decides whether a click, a press edge, a release edge or a double click reaches CallEvent, and
 * the configured action type picks the branch there. Most branches forward to scene singletons
 * such as ScreenManager, GameManager, VehicleManager or the purchase and ad managers, often
 * through a MessagePopupManager confirmation whose callback performs the real step. For the attack
 * button, the press state is mirrored into PlayerManager so firing can continue while the button
 * is held. After a recognised action a haptic pulse follows if this button allows it.
 */
using UnityEngine;

public class ButtonHandler : MonoBehaviour
{
	// Attached component handles the button clicks
	public ButtonHandler.EventType ButtonEventType;
	/// <summary>
	/// Selects the branch CallEvent runs. Values with no case there, such as ResetVehiclePosition
	/// or SelectBike1 to SelectBike4, fall to the default branch, which only logs and skips
	/// haptics.
	/// </summary>
	public ButtonHandler.ButtonType ButtonActionType;
	
	/// <summary>
	/// Set false to silence the haptic pulse for this button; the action itself still runs.
	/// </summary>
	public bool DoHapticFeedback = true;
	
	/// <summary>
	/// Tracks the NGUI press state. The attack button hands it to PlayerManager, which fires while it
	/// is held; OnUpdateWhilePressed never triggers CallEvent in this class.
	/// </summary>
	private bool IsPressDown = false;
	
	#region Button Types ( THIS IS A MASSIVE LIST CONTAINING EVERY IN GAME BUTTON )
	
	/// <summary>
	/// CallEvent's switch matches these entries by name, but Unity stores inspector-assigned enum
	/// values by position, so inserting or reordering entries can change what existing buttons do.
	/// </summary>
	public enum ButtonType
	{
		// Menu
		GoMainMenu,
		MoreGames,
		
		NextCameraAngle,
		ResetVehiclePosition,
		PauseGame,
		UnPauseGame,
		
		PopupMessageYesButton,
		PopupMessageNoButton,
		
		FlipVehicle,
		
		BackscreenQuit,
		BackscreenResume,
		BackscreenRate,
		
		ToggleSirenStinger,
		ToggleSirenWail,
		ToggleSirenYelp,
		ToggleSirenOff,
		
		SelectJoystickControls,
		SelectTiltControls,
		
		ChangeControls,
		
		StartGameMap1,
		StartGameMap2,
		GoLevelSelect,
		
		SelectBike1,
		SelectBike2,
		SelectBike3,
		SelectBike4,
		
		ShowBikeSelect,
		
		DoRefuel,
		
		ShowAboutDialog,
		
		ToggleHandedMode,
		
		ToggleSpecialAction,
		
		RepairTrailer,
		
		UnlinkTrailer,
		
		RespawnTrailerItems,
		
		PremiumUpgrade,
		
		ExitVehicle,
		EnterVehicle,
		
		ToggleSiren,
		
		ToggleHose,
		
		AcceptMission,
		DeclineMission,
		
		SelectBike,
		CloseBikeSelect,
		
		WeaponAttack,
		WeaponSwitchLeft,
		WeaponSwitchRight,
		
		
		UnlockAllButtonPage,
		UnlockEverythingPurchase,
		
		OpenWeaponSelection,
		CloseWeaponSelection,
		
		CoinPack1,
		CoinPack2,
		CoinPack3,
		CoinPack4,
		
		CoinScreenClose,
		CoinScreenOpen,
		
		AboutMoney,
		
		DebugGetMoreMoney,
		IngameVehicleRepair,
		
		SelectSteeringControls,
		
		AboutStatusWarnings,
		
		OptionsMenu,
		OptionsBack,
		
		PurchaseArmor,
		
		DebugNukeDataAndPurchases,
		DebugPromptMission,
		AboutJobs,
		
		WatchRewardAdvert,
		
		DebugCompleteMission,
		
		WatchRewardAdvert_Ingame
	}
	
	/// <summary>
	/// OnPress and OnRelease are both served by the single NGUI OnPress(bool) message below; there
	/// is no separate release callback.
	/// </summary>
	public enum EventType
	{
		OnClick,
		OnPress,
		OnRelease,
		OnDoubleClick,
		OnUpdateWhilePressed
	}
	#endregion
	
	#region Event Callbacks
	
	/// <summary>
	/// Clearing the press state here means a WeaponAttack button disabled while held does not leave
	/// PlayerManager's attack flag set to true.
	/// </summary>
	void OnDisable()
	{
		SetPressDown(false);
	}

	/// <summary>
	/// Runs the action whatever ButtonEventType is, so controller navigation activates buttons
	/// configured for any event.
	/// </summary>
	public void OnControllerSelect()
	{
		CallEvent();
	}
	
	/// <summary>
	/// Acts only for OnClick buttons, so a press-type button does not fire a second time from the
	/// click that follows its press.
	/// </summary>
	void OnClick()
	{
		if(ButtonEventType == EventType.OnClick)
		{
			CallEvent();
		}
	}
	
	void OnPress(bool IsDown)
	{
		// Press state is recorded before the event-type check, so it is tracked for every button,
		// not only for press or release ones.
		SetPressDown(IsDown);
		
		// Only the press-down edge fires, so a press and its release give one action, not two;
		// a release button fires on the release edge instead.
		if(ButtonEventType == EventType.OnPress && IsDown)
		{
			CallEvent();
		}
		else if(ButtonEventType == EventType.OnRelease && !IsDown)
		{
			CallEvent();
		}
	}
	
	/// <summary>
	/// Only WeaponAttack buttons forward the state. The WeaponAttack branch in CallEvent gives the
	/// single attack on the configured event, while this flag covers the time the button is held.
	/// </summary>
	private void SetPressDown(bool IsDown)
	{
		IsPressDown = IsDown;
		if(ButtonActionType == ButtonHandler.ButtonType.WeaponAttack)
		{
			PlayerManager.Instance.IsAttackButtonDown = IsPressDown;
		}
	}
	
	/// <summary>
	/// Acts only for buttons configured as OnDoubleClick.
	/// </summary>
	void OnDoubleClick()
	{
		if(ButtonEventType == EventType.OnDoubleClick)
		{
			CallEvent();
		}
	}
	#endregion

	// Public so we can call it manually
	public void CallEvent()
	{
		// Every handled case leaves this true and only the default branch clears it. Haptics
		// therefore fire even when a guarded branch such as IngameVehicleRepair ends up doing
		// nothing.
		bool ShouldDoHaptic = true;
		
		switch(this.ButtonActionType)
		{
			case ButtonHandler.ButtonType.GoMainMenu:
			// Confirmation is asked only while the Pause screen is active; from other screens the
			// menu loads straight away. The mission check only changes the warning text. Both
			// popups call GameManager.GoMainMenu on confirm and pass null as the cancel callback.
			if(ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.Pause))
			{
				if(PoliceMissionManager.Instance.IsInMission)	
				{
					MessagePopupManager.Instance.ShowMessage("Quit to Menu?", "Are you sure you want to quit to the main menu? [FFFF00]The current job will be abandoned[-] and you'll respawn back at the police station.", new MessagePopupManager.CallbackFunction(GameManager.Instance.GoMainMenu), null, "Main Menu", "Cancel", 0.5f);
				}
				else
				{
					MessagePopupManager.Instance.ShowMessage("Quit to Menu?", "Are you sure you want to quit to the main menu? You will respawn back at the police station.", new MessagePopupManager.CallbackFunction(GameManager.Instance.GoMainMenu), null, "Main Menu", "Cancel", 0.5f);
				}
			}
			else
			{
				GameManager.Instance.GoMainMenu();
			}
			break;
						
			case ButtonHandler.ButtonType.MoreGames:
				GameManager.Instance.OpenMoreGamesLink();
			break;
			
			case ButtonHandler.ButtonType.NextCameraAngle:
				CameraManager.Instance.NextCameraAngle();
			break;
			
			case ButtonHandler.ButtonType.PauseGame:
				// The screen is switched before pausing; UnPauseGame reverses both steps.
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Pause);
				GameManager.Instance.SetPausedState(true);
			break;
			
			case ButtonHandler.ButtonType.UnPauseGame:
				// Order on resume: the in-game screen is shown first, then AccelerometerManager is
				// recalibrated while the game is still paused, then play resumes and the banners
				// refresh.
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
				AccelerometerManager.Instance.SetCalibrationAngle();
				GameManager.Instance.SetPausedState(false);
				IAS_Manager.RefreshBanners(0, 1, false);
			break;
			
			case ButtonHandler.ButtonType.OptionsMenu:
				IAS_Manager.RefreshBanners(0, 1, false);
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Options);
			break;
			
			case ButtonHandler.ButtonType.OptionsBack:
				IAS_Manager.RefreshBanners(0, 1, false);
				// Back returns to the main menu only when Options was opened from it; any other
				// previous screen is treated as the pause screen. SensitivityBarHandler is
				// notified in both branches before the screen changes.
				if(ScreenManager.Instance.LastScreen == ScreenManager.ScreenType.Menu)
				{
					SensitivityBarHandler.Instance.OnProgressBarFinished();
					ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Menu);
				}
				else
				{
					SensitivityBarHandler.Instance.OnProgressBarFinished();
					ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Pause);
				}
			break;
			
			case ButtonHandler.ButtonType.PopupMessageYesButton:
				// Popup buttons only forward the answer to MessagePopupManager.
				MessagePopupManager.Instance.OnYesClick();
			break;
			
			case ButtonHandler.ButtonType.PopupMessageNoButton:
				MessagePopupManager.Instance.OnNoClick();
			break;
			
			
			case ButtonHandler.ButtonType.FlipVehicle:
				// Respawning is always confirmed; being in a mission only adds the warning that
				// the job is abandoned. VehicleManager.FlipVehicle runs on confirm.
				if(PoliceMissionManager.Instance.IsInMission)
				{
					MessagePopupManager.Instance.ShowMessage("Respawn Vehicle?", "Are you sure you want to respawn your vehicle? [FFFF00]The current job will be abandoned[-] and you'll be taken back to the police station.", new MessagePopupManager.CallbackFunction(VehicleManager.Instance.FlipVehicle), null, "Respawn", "Cancel", 0.5f);
				}
				else
				{
					MessagePopupManager.Instance.ShowMessage("Respawn Vehicle?", "Are you sure you want to respawn your vehicle? You will be taken back to the police station.", new MessagePopupManager.CallbackFunction(VehicleManager.Instance.FlipVehicle), null, "Respawn", "Cancel", 0.5f);
				}
			break;
			
			case ButtonHandler.ButtonType.PurchaseArmor:
				// Armor below 1.0 counts as not full, so a purchase offer is shown with
				// GetArmorPrice formatted by N0 with thousands separators (1500 shows as 1,500 in
				// an English culture). At 1.0 or above only an informational popup appears.
				if(FuelManager.Instance.RemainingArmor < 1.0f)
				{
					MessagePopupManager.Instance.ShowMessage("Purchase Body Armor?", "Do you want to purchase the body armor for [FFFF00]" + GameManager.Instance.GetArmorPrice().ToString("N0") + " money[-]?", new MessagePopupManager.CallbackFunction(GameManager.Instance.PurchaseArmor), null, "Purchase Armor", "Cancel", 0.5f);
				}
				else
				{
					MessagePopupManager.Instance.ShowMessage("Full Armor!", "You already have full armor! No need to purchase any more armor right now..");
				}
			break;
			
			case ButtonHandler.ButtonType.BackscreenQuit:
				// Application.Quit has no effect inside the Unity editor, so this only closes a
				// built player.
				Application.Quit();
			break;
			
			case ButtonHandler.ButtonType.BackscreenResume:
				GameManager.Instance.SetBackscreenState(false);
			break;
			
			case ButtonHandler.ButtonType.BackscreenRate:
				GameManager.Instance.OpenRateLink();
			break;
			
			case ButtonHandler.ButtonType.SelectJoystickControls:
				// The three control-selection branches differ only in the method. Each applies it
				// live, marks that the player has chosen, persists the choice and saves before
				// returning to unpaused play with a fresh accelerometer calibration.
				GameManager.Instance.SetControlMethod(GameManager.ControlMethods.Button);
				SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls = true;
				SaveDataManager.Instance.PlayerSettings.ControlMethod = GameManager.ControlMethods.Button;
				SaveDataManager.Instance.SaveData();
				
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
				AccelerometerManager.Instance.SetCalibrationAngle();
				GameManager.Instance.SetPausedState(false);
			break;
			
			
			case ButtonHandler.ButtonType.SelectSteeringControls:
				GameManager.Instance.SetControlMethod(GameManager.ControlMethods.Steering);
				SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls = true;
				SaveDataManager.Instance.PlayerSettings.ControlMethod = GameManager.ControlMethods.Steering;
				SaveDataManager.Instance.SaveData();
				
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
				AccelerometerManager.Instance.SetCalibrationAngle();
				GameManager.Instance.SetPausedState(false);
			break;
			
			case ButtonHandler.ButtonType.SelectTiltControls:
				GameManager.Instance.SetControlMethod(GameManager.ControlMethods.Tilt);
				SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls = true;
				SaveDataManager.Instance.PlayerSettings.ControlMethod = GameManager.ControlMethods.Tilt;
				SaveDataManager.Instance.SaveData();
				
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
				AccelerometerManager.Instance.SetCalibrationAngle();
				GameManager.Instance.SetPausedState(false);
			break;
			
			case ButtonHandler.ButtonType.ChangeControls:
				// Control changes are refused while a controller drives input. A controller whose
				// RefName contains the lowercase text keyboard also gets the keyboard help popup;
				// Contains is case-sensitive, so Keyboard would not match.
				if(InputManager.Instance.IsControllerActive)
				{
					JarLoader.DisplayToastMessage("You can only change controls while playing in touch mode!");
					
					if(InputManager.Instance.MainController.RefName.Contains("keyboard"))
					{
						InputManager.Instance.ShowKeyboardControlHelpPopup();
					}
	
				}
				else
				{
					ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.ControlSelectAdvanced);
				}
			break;
			
			case ButtonHandler.ButtonType.StartGameMap1:
				// Both map buttons refresh banners and request an interstitial. Map1 goes through
				// vehicle selection, while Map2 enters the game directly.
				IAS_Manager.RefreshBanners(0, 1, false);
				GameManager.Instance.InterstitialWanted = true;
			
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect);
				break;
			
			case ButtonHandler.ButtonType.StartGameMap2:
				IAS_Manager.RefreshBanners(0, 1, false);
				GameManager.Instance.InterstitialWanted = true;
			
				GameManager.Instance.EnterGame();
				break;
			
			case ButtonHandler.ButtonType.ShowBikeSelect:
				// From the UnlockEverything screen, vehicle selection opens directly. Otherwise it
				// is always confirmed, with three texts: in a mission with a destroyed vehicle, in
				// a mission, and outside a mission. Each confirms into
				// GameManager.IngameShowBikeSelectAction.
				if(ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.UnlockEverything))
				{
					ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect);
				}
				else
				{
					if(PoliceMissionManager.Instance.IsInMission)
					{
						if(VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed)
						{
							MessagePopupManager.Instance.ShowMessage("Change Vehicle?", "Are you sure you want to go to the vehicle selection? [FFFF00]The current job will be abandoned![-] As your vehicle is destroyed you must complete the job on foot!", new MessagePopupManager.CallbackFunction(GameManager.Instance.IngameShowBikeSelectAction), null, "Vehicle Selection", "Cancel", 0.5f);
						}
						else
						{
							MessagePopupManager.Instance.ShowMessage("Change Vehicle?", "Are you sure you want to change vehicle? [FFFF00]The current job will be abandoned[-] and you'll respawn back at the police station.", new MessagePopupManager.CallbackFunction(GameManager.Instance.IngameShowBikeSelectAction), null, "Change Vehicle", "Cancel", 0.5f);	
						}
					}
					else
					{
						MessagePopupManager.Instance.ShowMessage("Change Vehicle?", "Are you sure you want to change vehicle? You will respawn back at the police station.", new MessagePopupManager.CallbackFunction(GameManager.Instance.IngameShowBikeSelectAction), null, "Change Vehicle", "Cancel", 0.5f);
					}
				}
			break;
			
			case ButtonHandler.ButtonType.DoRefuel:					
				RefuelingButton.Instance.RefuelButtonClick();
			break;
			
			case ButtonHandler.ButtonType.ShowAboutDialog:
				MessagePopupManager.Instance.ShowMessage("About", "Created by [FFFF00]Jordan Ellis[-]\nIcons - [FFFF00]icons8.com[-]\n\n");
			break;
			
			case ButtonHandler.ButtonType.ToggleHandedMode:
				GameManager.Instance.ToggleHandedMode();
			break;
			
			case ButtonHandler.ButtonType.PremiumUpgrade:
				// The analytics event is logged right after the purchase request, labelled with
				// the topmost screen's enum name, so it counts taps rather than completed
				// purchases.
				IAB_Manager.Instance.PurchaseItem("removeads_activeprice", GoogleIAB.PurchaseType.NonConsumable);
                
                GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Remove Ads", ScreenManager.Instance.GetTopmostScreen().ToString());
			break;
			
			case ButtonHandler.ButtonType.ExitVehicle:
				GameManager.Instance.SetVehicleMode(false);
			break;
			
			case ButtonHandler.ButtonType.EnterVehicle:
				GameManager.Instance.SetVehicleMode(true);
			break;
			
			case ButtonHandler.ButtonType.ToggleSiren:
				// Without a siren, the siren type is forced to None and the player is told why.
				if(VehicleManager.Instance.HasActiveVehicleGotSiren())
				{
					VehicleManager.Instance.CycleNextSirenType();
				}
				else
				{
					VehicleManager.Instance.ChangeSirenType(VehicleManager.SirenTypes.None, true);
					MessagePopupManager.Instance.ShowMessage("Vehicle does not have a siren attached!", "This vehicle does not have a siren!");
				}
				
				// The button sets its own alpha to 1.0 when the siren is on and dims to 0.75 when
				// it is off; a button without a UIWidget skips this.
				UIWidget WidgetRef = this.GetComponent<UIWidget>();
				if(WidgetRef != null)
				{
					WidgetRef.alpha = VehicleManager.Instance.IsActiveVehicleSirenOn() ? 1.0f : 0.75f;
				}
			break;
			
			case ButtonHandler.ButtonType.ToggleHose:
			break;
			
			case ButtonHandler.ButtonType.AcceptMission:
				PoliceMissionManager.Instance.AcceptMission();
			break;
			
			case ButtonHandler.ButtonType.DeclineMission:
				PoliceMissionManager.Instance.DeclineMission();
			break;
			
			case ButtonHandler.ButtonType.SelectBike:
				// ActiveSelectedID indexes both PlayerVehicleData and Vehicles, so it must be
				// valid in both. A usable destroyed vehicle is always repaired: paid when cash
				// covers RepairCost, otherwise free through the same callback. For example, a cost
				// of 500 with 300 cash gives the free-repair popup. An intact vehicle starts play
				// through OnVehicleSelected.
				if(VehicleManager.Instance.CanUseVehicle(BikeSelectionHandler.Instance.ActiveSelectedID))
				{
					if(SaveDataManager.Instance.PlayerVehicleData[BikeSelectionHandler.Instance.ActiveSelectedID].IsDestroyed)
					{
						int LocRepairCost = VehicleManager.Instance.Vehicles[BikeSelectionHandler.Instance.ActiveSelectedID].RepairCost;
						
						if(PlayerManager.Instance.GetPlayerCash() >= LocRepairCost)
						{
							MessagePopupManager.Instance.ShowMessage("Vehicle Destroyed!", "Would you like to repair this vehicle for [b]" + LocRepairCost + " money[/b]?", new MessagePopupManager.CallbackFunction(VehicleManager.Instance.RepairSelectedVehicleAndPlay), null, "Repair Vehicle", "Cancel", 0.5f);
						}
						else
						{
							MessagePopupManager.Instance.ShowMessage("Vehicle Destroyed!", "Looks like you're low on money so we've repaired your vehicle free of charge!", new MessagePopupManager.CallbackFunction(VehicleManager.Instance.RepairSelectedVehicleAndPlay), "Continue", 0.5f);
						}
					}
					else
					{
						GameManager.Instance.OnVehicleSelected();
					}
				}
				else
				{
					// A locked vehicle counts a purchase attempt on GameManager before the
					// purchase prompt opens.
					GameManager.Instance.TotalBikePurchaseAttempts++;
					VehicleManager.Instance.PromptPurchaseVehicle(BikeSelectionHandler.Instance.ActiveSelectedID);
				}
			break;
			
			case ButtonHandler.ButtonType.CloseBikeSelect:
				GameManager.Instance.CloseBikeSelectAction();
			break;
			
			case ButtonHandler.ButtonType.WeaponAttack:
				// One attack per configured event; holding the button is reported separately
				// through the flag set in SetPressDown.
				PlayerManager.Instance.AttackWeapon();
			break;
			
			// Unlock everything dialog open button
			case ButtonHandler.ButtonType.UnlockAllButtonPage:
				// UpdatePrices is called after the screen switch, through
				// UnlockEverythingHandler's static reference, which must exist by then.
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.UnlockEverything);
                UnlockEverythingHandler.selfRef.UpdatePrices();
			break;
			
			case ButtonHandler.ButtonType.UnlockEverythingPurchase:
			// If player HASN'T purchased all bikes, let them purchase
				if(!SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything)
				{
					UnlockEverythingHandler.selfRef.DoPurchase();
				}
				else
				{
					// otherwise inform them they already own all bikes!
					MessagePopupManager.Instance.ShowMessage("Already Owned!", "Thanks! You've already unlocked everything, all weapons and vehicles are now unlocked!");
				}
			break;
			
			
			case ButtonHandler.ButtonType.OpenWeaponSelection:
				ScreenManager.Instance.ShowWeaponSelection();
			break;
			
			case ButtonHandler.ButtonType.CloseWeaponSelection:
				ScreenManager.Instance.HideWeaponSelection();
			break;
			
			// Money Pack buttons
			// Mini Pack
			case ButtonHandler.ButtonType.CoinPack1:
			// Analytics tracking
			switch(ScreenManager.Instance.GetTopmostScreen())
			{
				// The analytics label comes from the topmost screen: OutOfHealth logs Death
				// Screen, OutOfFuel logs Out of Fuel Screen, and anything else logs Get Coins
				// Screen. It is logged before the billing check, so taps while billing is
				// unavailable are counted too. The four pack cases differ only in the pack number
				// and product ID.
				case ScreenManager.ScreenType.OutOfHealth:
					GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Coin Pack 1", "Death Screen");
				break;
                
				case ScreenManager.ScreenType.OutOfFuel:
					GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Coin Pack 1", "Out of Fuel Screen");
				break;
                
				default:
					GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Coin Pack 1", "Get Coins Screen");
				break;
			}
			
				// See if billing is ready
				if(IAB_Manager.Instance.IsBillingReady())
				{
					// A consumable purchase is requested only when billing reports ready;
					// otherwise the connection popup is shown instead.
					IAB_Manager.Instance.PurchaseItem("coinpack1_activeprice", GoogleIAB.PurchaseType.Consumable);
				}
				else
				{
					MessagePopupManager.Instance.ShowMessage("Internet connection required!", "Sorry but you need an internet connection to purchase money packs! Please try again later!");
				}
			break;
			
			// Med Pack
			case ButtonHandler.ButtonType.CoinPack2:
			// Analytics tracking
			switch(ScreenManager.Instance.GetTopmostScreen())
			{
				case ScreenManager.ScreenType.OutOfHealth:
					GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Coin Pack 2", "Death Screen");
				break;
                
				case ScreenManager.ScreenType.OutOfFuel:
					GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Coin Pack 2", "Out of Fuel Screen");
				break;
                
				default:
					GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Coin Pack 2", "Get Coins Screen");
				break;
			}
			
					
				// See if billing is ready
				if(IAB_Manager.Instance.IsBillingReady())
				{
					IAB_Manager.Instance.PurchaseItem("coinpack2_activeprice", GoogleIAB.PurchaseType.Consumable);
				}
				else
				{
					MessagePopupManager.Instance.ShowMessage("Internet connection required!", "Sorry but you need an internet connection to purchase money packs! Please try again later!");
				}
			break;
			
			// Full Pack
			case ButtonHandler.ButtonType.CoinPack3:
			// Analytics tracking
			switch(ScreenManager.Instance.GetTopmostScreen())
			{
				case ScreenManager.ScreenType.OutOfHealth:
					GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Coin Pack 3", "Death Screen");
				break;
                
				case ScreenManager.ScreenType.OutOfFuel:
					GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Coin Pack 3", "Out of Fuel Screen");
				break;
                
				default:
					GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Coin Pack 3", "Get Coins Screen");
				break;
			}
				
				// See if billing is ready
				if(IAB_Manager.Instance.IsBillingReady())
				{
					IAB_Manager.Instance.PurchaseItem("coinpack3_activeprice", GoogleIAB.PurchaseType.Consumable);
				}
				else
				{
					MessagePopupManager.Instance.ShowMessage("Internet connection required!", "Sorry but you need an internet connection to purchase money packs! Please try again later!");
				}
			break;
			
			// Jumbo Pack
			case ButtonHandler.ButtonType.CoinPack4:
			// Analytics tracking
			switch(ScreenManager.Instance.GetTopmostScreen())
			{
				case ScreenManager.ScreenType.OutOfHealth:
					GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Coin Pack 4", "Death Screen");
				break;
                
				case ScreenManager.ScreenType.OutOfFuel:
					GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Coin Pack 4", "Out of Fuel Screen");
				break;
                
				default:
					GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Coin Pack 4", "Get Coins Screen");
				break;
			}
			
            
				// See if billing is ready
				if(IAB_Manager.Instance.IsBillingReady())
				{
					IAB_Manager.Instance.PurchaseItem("coinpack4_activeprice", GoogleIAB.PurchaseType.Consumable);
				}
				else
				{
					MessagePopupManager.Instance.ShowMessage("Internet connection required!", "Sorry but you need an internet connection to purchase money packs! Please try again later!");
				}
			break;
			
			case ButtonHandler.ButtonType.CoinScreenClose:
				// After the money screen is hidden, play resumes only if weapon selection is not
				// open, so the game stays paused while that screen is still shown.
				ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.MoreCoins);
				
				if(!ScreenManager.Instance.IsWeaponSelectionActive)
				{
					GameManager.Instance.SetPausedState(false);
				}
			break;
			
			case ButtonHandler.ButtonType.CoinScreenOpen:
				GameManager.Instance.ShowMoneyPacks();
			break;
			
			case ButtonHandler.ButtonType.AboutMoney:
				// Confirming opens the money packs through GameManager.ShowMoneyPacks.
				MessagePopupManager.Instance.ShowMessage("About Money", "Money is earned from completing police jobs! Accept the jobs at the top of your screen when they appear and follow the instructions!", new MessagePopupManager.CallbackFunction(GameManager.Instance.ShowMoneyPacks), null, "Get More Money", "Close");
			break;
			
			case ButtonHandler.ButtonType.AboutJobs:
				MessagePopupManager.Instance.ShowMessage("About Jobs", "While playing you'll be prompted with jobs vis the police radio. Accept the job and follow the instructions! You'll receive money if you complete the job successfully!");
			break;
			
			case ButtonHandler.ButtonType.AboutStatusWarnings:
				MessagePopupManager.Instance.ShowMessage("About Status Warnings", "These are your vehicle status warnings. Showing engine overheating, low fuel, traction control and engine warnings!");
			break;
			
			
			// Debug buttons
			case ButtonHandler.ButtonType.DebugGetMoreMoney:
				MessagePopupManager.Instance.ShowMessage("Debug Get More Money", "You just pressed the debug get more money button and got +10,000 money!");
				// Grants a fixed 10000 through AdjustPlayerCash, the same amount the popup text
				// states.
				PlayerManager.Instance.AdjustPlayerCash(10000);
			break;
			
			case ButtonHandler.ButtonType.IngameVehicleRepair:
				VehicleStatusData VsRef = VehicleManager.Instance.GetActiveVehicleSaveData().VehicleDamage;

				// Offered only outside a mission and with Engine at or below 0.75; otherwise
				// nothing happens except haptics. Cost scales with damage: InverseLerp(1.0, -0.5,
				// Engine) maps 1.0 to 0 and -0.5 or lower to 1, clamped. With RepairCost 1200,
				// Engine 0.75 gives 0.1667 and a cost of 200, while Engine 0.25 gives 0.5 and a
				// cost of 600.
				if(!PoliceMissionManager.Instance.IsInMission && VsRef.Engine <= 0.75f)
				{
					int lRepairCost = VehicleManager.Instance.GetActiveVehicle().RepairCost;
					// Pausing happens before the affordability check, so both popups appear over a
					// paused game.
					GameManager.Instance.SetPausedState(true);
					lRepairCost = Mathf.RoundToInt(lRepairCost * Mathf.InverseLerp(1.0f, -0.50f, VsRef.Engine));
				
					if(PlayerManager.Instance.GetPlayerCash() >= lRepairCost)
					{
			// Ask to repair vehicle!
						MessagePopupManager.Instance.ShowMessage("Repair Vehicle?", "Would you like to repair this vehicle for [b]" + lRepairCost + " money[/b]?", new MessagePopupManager.CallbackFunction(VehicleManager.Instance.IngameRepairVehicle), new MessagePopupManager.CallbackFunction(GameManager.Instance.IngameRepairNoThanks), "Repair Vehicle", "Cancel", 0.5f);
					}
					else
					{
						MessagePopupManager.Instance.ShowMessage("Not Enough Money!", "Sorry but you don't have enough to repair your vehicle right now! (" + lRepairCost + " money needed!)", new MessagePopupManager.CallbackFunction(GameManager.Instance.IngameRepairGetMoreCoins), new MessagePopupManager.CallbackFunction(GameManager.Instance.IngameRepairNoThanks_NotEnoughMoney), "Get More Money!", "No Thanks");
					}
				
				}
			break;
			
			// The three stored purchases are consumed through the billing manager before any local
			// data is removed.
			case ButtonHandler.ButtonType.DebugNukeDataAndPurchases:
			// Consume!
				IAB_Manager.Instance.ConsumeItem("allvehicles_highprice");
				IAB_Manager.Instance.ConsumeItem("allvehicles_activeprice");
				IAB_Manager.Instance.ConsumeItem("removeads_activeprice");
                
				SaveDataManager.Instance.DeleteSaveData();
				
				// Save data and PlayerPrefs are cleared and then the app quits; the drive distance
				// in memory is zeroed too, so its quit save writes nothing back.
				VehicleManager.Instance.TotalDriveDistance = 0;
				PlayerPrefs.DeleteAll();
			
				Application.Quit();
				break;
			
			case ButtonHandler.ButtonType.DebugPromptMission:
				// A mission can be forced only when none is active.
				if(!PoliceMissionManager.Instance.IsInMission)
				{
					PoliceMissionManager.Instance.PromptMission();
				}
				else
				{
					MessagePopupManager.Instance.ShowMessage("Already in a mission!", "You can't force a mission prompt while already being in a mission! Return to the menu if you want to quit the mission early!");
				}
			break;
			
			case ButtonHandler.ButtonType.DebugCompleteMission:
				// Completion can be forced only inside an active mission.
				if(PoliceMissionManager.Instance.IsInMission)
				{
					PoliceMissionManager.Instance.MissionComplete();
				}
				else
				{
					MessagePopupManager.Instance.ShowMessage("Not in a mission!", "You need to be in a mission before you can complete it!");
				}
			break;
			
			
			// Reward ads
			case ButtonHandler.ButtonType.WatchRewardAdvert:
				// Daily cap: at 4 watched another ad is allowed, and at 5 or more the limit popup
				// shows. AdMob is tried first, Unity Ads only when no AdMob reward is ready, and
				// otherwise an unavailable popup is shown. Each outcome logs one analytics event.
				if(SaveDataManager.Instance.PlayerAnalytics.RewardAdsWatchedToday < 5)
				{
					// AdMob
					if(AdMob_Manager.Instance.RewardIsReady)
					{
						GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Reward Ads", "AdMob Ad Shown");
						AdMob_Manager.Instance.ShowReward();
					}
					// Unity Ads
					else if(UnityAdsManager.Instance.IsUnityAdReady())
					{
						GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Reward Ads", "Unity Ad Shown");
						UnityAdsManager.Instance.ShowUnityAd();	
					}
					else
					{
						MessagePopupManager.Instance.ShowMessage("Reward Ads Unavailable!", "We couldn't load any reward ads! Make sure you have a working internet connection or try again later!");
						
						GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Reward Ads", "Ads Unavailable");	
					}
				}
				else
				{
					MessagePopupManager.Instance.ShowMessage("Daily Reward Ad Limit Reached!", "Sorry but you've watched too many reward ads today! Come back tomorrow for more rewards!");
					
					GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Reward Ads", "Tried to watch more than 5");	
				}
			break;
			
			case ButtonHandler.ButtonType.WatchRewardAdvert_Ingame:
				if(SaveDataManager.Instance.PlayerAnalytics.RewardAdsWatchedToday < 5)
				{
					
					// AdMob
					if(AdMob_Manager.Instance.RewardIsReady)
					{
						// Same cap and provider order as WatchRewardAdvert; the analytics category
						// embeds the active button colour from SetButtonTweenColor.
						GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Reward Ads Ingame (" + SetButtonTweenColor.Instance.GetActiveButtonColor() + ")", "AdMob Ad Shown");
						AdMob_Manager.Instance.ShowReward();
					}
					// Unity Ads
					else if(UnityAdsManager.Instance.IsUnityAdReady())
					{
						GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Reward Ads Ingame (" + SetButtonTweenColor.Instance.GetActiveButtonColor() + ")", "Unity Ad Shown");
						UnityAdsManager.Instance.ShowUnityAd();	
					}
					else
					{
						MessagePopupManager.Instance.ShowMessage("Reward Ads Unavailable!", "We couldn't load any reward ads! Make sure you have a working internet connection or try again later!");
						
						GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Reward Ads Ingame (" + SetButtonTweenColor.Instance.GetActiveButtonColor() + ")", "Ads Unavailable");	
					}
				}
				else
				{
					MessagePopupManager.Instance.ShowMessage("Daily Reward Ad Limit Reached!", "Sorry but you've watched too many reward ads today! Come back tomorrow for more rewards!");
					
					GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Reward Ads Ingame (" + SetButtonTweenColor.Instance.GetActiveButtonColor() + ")", "Tried to watch more than 5");	
				}
			break;
			
			default:
				// Unhandled action types land here, including enum entries without a case, and
				// skip haptics.
				ShouldDoHaptic = false;
				Debug.Log("Unknown button action!");
			break;
		}
		
		if(ShouldDoHaptic)
		{
			if(DoHapticFeedback)
			{
				// The pulse fires only after a handled action and only when this button allows it.
				JarLoader.DoHapticFeedback(1);
			}
		}
	}
}
