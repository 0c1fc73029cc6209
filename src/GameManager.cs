/*
 * Central singleton that runs the game's session flow: it enters and leaves levels, switches
 * between driving and walking, pauses and mutes, and reacts to in-app purchases and reward-ad
 * events. Start reads saved settings, applies them, and sets off SpawnStartupObjects, which
 * instantiates startup prefabs and then fills the map with AI traffic. EnterGame and
 * RespawnAtHospital both run LevelEnterCoroutine, which may show an interstitial, spawns the
 * active vehicle and then calls SetVehicleMode. CleanupLevel undoes that work when leaving a
 * level. Update drives the elapsed-time counters, the one-off prompts, the back button and
 * controller shortcuts. SetPausedState is the single place that changes timeScale and mute
 * together, and almost every flow goes through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake only if no instance is stored yet, so the first GameManager to wake wins.
    /// Nearly every method here reaches the singleton through this field rather than through this.
    /// </summary>
    public static GameManager Instance;

    public List<GameObject> MapObjects = new List<GameObject>();
    public List<SpawnTransforms> SpawnPositions = new List<SpawnTransforms>();
    public AudioMixer MainAudioMixer;
    public List<GameObject> ControllerInputDisableObjects = new List<GameObject>();
    public List<GameObject> ControllerInputEnableObjects = new List<GameObject>();
    public ControlMethods SelectedControlMethod;
    public bool UseAimAssist;
    public float TimeSincePaused { get; set; }
    /// <summary>
    /// Seconds of unscaled time that must pass between interstitials. LevelEnterCoroutine compares
    /// it with TimeSinceLastInterstitial, which Update advances even while paused.
    /// </summary>
    public float MinTimeBetweenInterstitials = 120;
    public float TimeSinceLastInterstitial { get; set; }
    public bool InterstitialWanted { get; set; }
    public int ActiveMapID { get; set; }
    public float TimeSinceLevelEnter { get; set; }
    public float TimeSinceMission { get; set; }

    public List<GameObject> VehicleModeUI = new List<GameObject>();
    public List<GameObject> WalkingModeUI = new List<GameObject>();

    public bool IsInVehicleMode { get; set; }
    public float TimeSinceSwitchedVehicleMode { get; set; }

    public float RotationSensitivity = 2f;

    public bool IsPaused { get; set; }
    /// <summary>
    /// Captured by SetPausedState when pausing, so unpausing restores whatever time scale was
    /// active before, not always 1.
    /// </summary>
    private float TimescaleBeforePause;
    public bool IsMuted { get; set; }
    /// <summary>
    /// Mute state captured on pause, so unpausing does not unmute a player who had muted
    /// themselves.
    /// </summary>
    private bool MutedStateBeforePause;
    public float TimeSinceUnderwaterSplash { get; set; }
    public bool IsBackscreenOpen { get; set; }
    public bool WasPausedBeforeBackscreen { get; set; }
    /// <summary>
    /// Unix epoch in UTC. Purchase and reward-ad timestamps are stored as whole seconds elapsed
    /// since this moment, cast to int.
    /// </summary>
    public DateTime EpochStart { get; set; }

    public GraphicsTier ActiveGraphicsTier { get; set; }
    public List<GameObject> GameStartInstantiatedPrefabs = new List<GameObject>();
    public List<GameObject> DebugButtons = new List<GameObject>();

    /// <summary>
    /// Read by EnterGame and passed to LevelEnterCoroutine, which clears it straight away, so a
    /// hospital respawn applies to only one level entry.
    /// </summary>
    public bool RespawnHospitalNextPlay { get; set; }
    public GameObject ButtonPressControlsContainer;
    public GameObject ButtonSteerControlsContainer;
    public GameObject TiltControlsContainer;

    /// <summary>
    /// Used only by LevelEnterCoroutine when AlwaysAskControlSelection is false: it shows the
    /// control selection screen until the saved HasSelectedControls flag is set.
    /// </summary>
    public bool AskControlSelectionFirstLaunch = false;

    /// <summary>
    /// When true, LevelEnterCoroutine shows control selection on every entry unless a controller is
    /// active.
    /// </summary>
    public bool AlwaysAskControlSelection = false;
    public bool AlwaysAskVehicleSelection = false;
    public bool IsAndroidTVBuild = false;
    public bool IsPremiumBuild = false;

    public UIRoot NGUIUIRoot;
    public Camera NGUIUICamera;
    public string MoreGamesURL = "https://play.google.com/store/apps/developer?id=Example+Studio";
    /// <summary>
    /// Upper bound, in unscaled seconds, that LevelEnterCoroutine waits for an interstitial to
    /// finish loading before continuing.
    /// </summary>
    public float MaxInterstitialWaitTime = 3f;
    public PlayerHandler Player;

    public GameObject FiremanMenuModel;

    /// <summary>
    /// Shows or hides every debug button to match the saved DebugMode flag. Start calls it once,
    /// and it must be called again after that flag changes.
    /// </summary>
    public void OnDebugModeChanged() {
        bool WantEnabled = SaveDataManager.Instance.PlayerAnalytics.DebugMode;
        foreach (var DebugButton in DebugButtons) {
            DebugButton.SetActive(WantEnabled);
        }
    }

    /// <summary>
    /// Restores touch UI by reversing SetControllerUIMode, then re-applies the saved control method
    /// so the right touch control container comes back.
    /// </summary>
    public void SetTouchUIMode() {
        if (ControllerInputDisableObjects.Count > 0) {
            foreach (var DisableObject in ControllerInputDisableObjects) {
                DisableObject.SetActive(true);
            }
        }

        if (ControllerInputEnableObjects.Count > 0) {
            foreach (var EnableObject in ControllerInputEnableObjects) {
                EnableObject.SetActive(false);
            }
        }

        this.SetControlMethod(SaveDataManager.Instance.PlayerSettings.ControlMethod);
    }

    /// <summary>
    /// Swaps to controller UI. The touch control containers are left untouched here, and
    /// SetControlMethod also skips them while a controller is active.
    /// </summary>
    public void SetControllerUIMode() {
        if (ControllerInputDisableObjects.Count > 0) {
            foreach (var DisableObject in ControllerInputDisableObjects) {
                DisableObject.SetActive(false);
            }
        }

        if (ControllerInputEnableObjects.Count > 0) {
            foreach (var EnableObject in ControllerInputEnableObjects) {
                EnableObject.SetActive(true);
            }
        }
    }

    public void ForceHideViewmodel() {
        Player.gameObject.SetActive(false);
    }

    /// <summary>
    /// Switches between driving and walking. Touch inputs are cleared first, then the request is
    /// refused for a destroyed vehicle. Walking is only allowed if the exit point has room. After
    /// that the UI, camera, player object, sounds and traffic tracking are all updated to the new
    /// mode. ForcePosition replaces the vehicle's exit point when leaving the vehicle, and it also
    /// skips the room check. LevelEnterCoroutine passes the hospital spawn point through it.
    /// </summary>
    public void SetVehicleMode(bool WantVehicleMode, Transform ForcePosition = null) {
        //Note that we HAVE to deal with acceleration buttons at the top of the stack as otherwise it'll lock them into place
        VehicleAccelButtonManager.Instance.SetButtonState(VehicleAccelButtonManager.Type.Accelerator, false);
        VehicleAccelButtonManager.Instance.SetButtonState(VehicleAccelButtonManager.Type.Break, false);
        VehicleAccelButtonManager.Instance.SetButtonState(VehicleAccelButtonManager.Type.LeftTurn, false);
        VehicleAccelButtonManager.Instance.SetButtonState(VehicleAccelButtonManager.Type.RightTurn, false);

        // Zeroes the touch axes so a held steering or throttle value does not carry over into the
        // new mode.
        InputManager.Instance.SetAxis("Vertical_TouchInput", 0);
        InputManager.Instance.SetAxis("Horizontal_TouchInput", 0);
        InputManager.Instance.SetAxis("Lean_TouchInput", 0);
        InputManager.Instance.SetAxis("Acceleration", 0);

        //Don't allow entering a destroyed bike
        bool IsActiveVehicleDestroyed = VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed;
        // Blocks two cases when the active vehicle is destroyed: entering it, and any unforced
        // switch while already in vehicle mode. A forced exit, such as a hospital respawn, still
        // goes through.
        if ((IsInVehicleMode && IsActiveVehicleDestroyed && ForcePosition == null) || (WantVehicleMode && IsActiveVehicleDestroyed)) {
            return;
        }

        //Fix Exit transform
        Transform ExitTransform = VehicleManager.Instance.GetActiveVehicle().ExitTransform;
        // The forced position only overrides the exit point when walking. When entering the
        // vehicle, it is ignored.
        if (!WantVehicleMode && ForcePosition != null) {
            ExitTransform = ForcePosition;
        }

        //Only allow changing walking state if there's gonna be room to spawn the player
        if (WantVehicleMode || ForcePosition != null || ExitTransform == null || PlayerManager.Instance.CanSpawnAtPosition(ExitTransform.position)) {
            IsInVehicleMode = WantVehicleMode;
            // Resetting this counter starts the 3-second delay that the gun-purchase prompt in
            // Update waits for.
            TimeSinceSwitchedVehicleMode = 0;
            foreach (var VehicleUi in VehicleModeUI) {
                VehicleUi.SetActive(WantVehicleMode);
            }

            foreach (var WalkingUi in WalkingModeUI) {
                WalkingUi.SetActive(!WantVehicleMode);
            }

            // Each mode has its own camera mode. CameraManager handles the transition.
            CameraManager.Instance.SetCameraMode(WantVehicleMode ? CameraManager.CameraMode.IngameDriving : CameraManager.CameraMode.IngameWalking);
            if (ExitTransform != null) {
                // The walking player is always placed at the exit point, even when entering the
                // vehicle. That way, a later exit starts from the right place.
                Player.SetSpawnPosition(ExitTransform.position, ExitTransform.forward);
            } else {
                Debug.LogError("Exit Transform for this vehicle has not been set in the inspector of VehicleManager.cs!");
            }

            Player.gameObject.SetActive(!WantVehicleMode);

            // The driver model inside the vehicle is only shown on graphics tiers above Tier1 and
            // when fast graphics mode is off. Otherwise it is left as it was.
            if (ActiveGraphicsTier != GraphicsTier.Tier1 && !SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode) {
                if (VehicleManager.Instance.GetActiveVehicle().PlayerModelContainer != null) {
                    VehicleManager.Instance.GetActiveVehicle().PlayerModelContainer.SetActive(WantVehicleMode);
                }
            }

            if (WantVehicleMode) {
                SoundManager.Instance.PlaySound(SoundManager.SoundList.EnterVehicle, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
                // While driving, the traffic system stops tracking the on-foot camera. It is added
                // back on exit.
                TrafficLaneManager.Instance.RemoveMonitoredTransform(Instance.Player.CameraTransform);
                VehicleManager.Instance.UpdateAllVehicleDamageUI();
            } else {
                SoundManager.Instance.PlaySound(SoundManager.SoundList.ExitVehicle, Player.CameraTransform.position);
                TrafficLaneManager.Instance.AddMonitoredTransform(Instance.Player.CameraTransform);

                float ActiveVehicleSpeed = VehicleManager.Instance.GetSpeed();

                // Jumping out at speed 12.5 or more hurts the player by speed / 20. For example,
                // speed 20 gives 1 damage, while speed 12 gives none.
                if (ActiveVehicleSpeed >= 12.5f) {
                    PlayerManager.Instance.DamagePlayer(ActiveVehicleSpeed / 20f, false, FuelManager.DamageReasons.JumpedOutVehicle);
                }
            }
        } else {
            // Reached only when exiting normally and CanSpawnAtPosition reports no room. Vehicle
            // mode stays as it was.
            IngameMessageManager.Instance.ShowMessage("Driver door blocked! Cannot get out of vehicle here.");
        }
    }

    private void Awake() {
        // Keeps the existing instance if there is one. A second GameManager does not replace it
        // and is not destroyed here.
        Instance = Instance == null ? this : Instance;

        // Keeps the screen awake, keeps running when unfocused and caps frame rate at 60 for the
        // whole app.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;
        Application.targetFrameRate = 60;

        EpochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Cached once at startup. It picks graphics-dependent branches in SetVehicleMode, Start
        // and SpawnAITraffic.
        ActiveGraphicsTier = Graphics.activeTier;

        // Starting the counter at the minimum means the first level entry after the initial one is
        // already allowed an interstitial without waiting.
        TimeSinceLastInterstitial = MinTimeBetweenInterstitials;
    }

    /// <summary>
    /// Purchase events are subscribed while enabled and removed in OnDisable, so a disabled manager
    /// gets no billing callbacks.
    /// </summary>
    private void OnEnable() {
        GoogleIABAgent.OnPurchaseCompleted += OnPurchaseCompleted;
        GoogleIABAgent.OnPurchaseFailed += OnPurchaseFailed;
        GoogleIABAgent.OnPurchaseCancelled += OnPurchaseCancelled;
        GoogleIABAgent.OnOwnedItemReported += OnOwnedItemReported;
    }

    private void OnDisable() {
        GoogleIABAgent.OnPurchaseCompleted -= OnPurchaseCompleted;
        GoogleIABAgent.OnPurchaseFailed -= OnPurchaseFailed;
        GoogleIABAgent.OnPurchaseCancelled -= OnPurchaseCancelled;
        GoogleIABAgent.OnOwnedItemReported -= OnOwnedItemReported;
    }

    /// <summary>
    /// Called for items the store reports as already owned, such as on reinstall or restore. An
    /// unlock-everything SKU sets the unlock flag. Every reported SKU, including ad removal and
    /// unknown ones, then disables ads and marks the player as having purchased something.
    /// </summary>
    public void OnOwnedItemReported(string sku) {
        switch (sku) {
            case "allvehicles_highprice":
            case "allvehicles_activeprice":
                // The guard keeps the first unlock timestamp and does not overwrite it on each
                // report.
                if (!SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything) {
                    SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything = true;
                    SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverythingTimestamp = (int)(DateTime.UtcNow - EpochStart).TotalSeconds;
                }
                break;

            case "removeads_activeprice":
            case "removeads_highprice":
            default:
                break;
        }

        DisableAds();

        // Must be read before HasPurchasedAnything is set just below. Otherwise it would always be
        // false, and the UI refresh would never run.
        bool WasFirstPurchase = !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything;

        SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything = true;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        if (WasFirstPurchase) {
            // Refreshes camera-managed UI only on the first purchase, since later purchases leave
            // the purchased state unchanged.
            CameraManager.Instance.ForceUpdateUI();
        }
    }

    /// <summary>
    /// Handles a fresh purchase receipt by SKU. It grants the unlock or money, hides the more-coins
    /// screen, refreshes weapon and vehicle selection so newly affordable items show, and shows a
    /// thank-you popup. Afterwards it disables ads and records the first purchase, in the same way
    /// as OnOwnedItemReported.
    /// </summary>
    public void OnPurchaseCompleted(GoogleIABReceipt Receipt) {
        IABInventory Item = IAB_Manager.Instance.GetItem(Receipt.sku);

        //If we have this item then reward it!
        switch (Receipt.sku) {
            case "allvehicles_highprice":
            case "allvehicles_activeprice":
                ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.MoreCoins);
                // Always overwrites the timestamp, unlike OnOwnedItemReported, which keeps the
                // first one.
                SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything = true;
                SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverythingTimestamp = (int)(DateTime.UtcNow - EpochStart).TotalSeconds;
                PlayerManager.Instance.UpdateWeaponSelection();
                BikeSelectionHandler.Instance.ForceUpdateVehicleSelection();
                MessagePopupManager.Instance.ShowMessage("Purchase Complete!", "Thanks for your purchase! All weapons & vehicles are now unlocked, third party ads are disabled and all vehicles now have unlimited fuel!");
                break;

            // Only the active-price ad removal SKU is listed. The ads themselves are turned off by
            // DisableAds after the switch.
            case "removeads_activeprice":
                MessagePopupManager.Instance.ShowMessage("Purchase Complete!", "Thanks for your purchase! Third party ads are now disabled and all vehicles have unlimited fuel!", 0.5f);
                break;

            case "coinpack1_highprice":
            case "coinpack1_activeprice":
                // Each coin pack adds a fixed amount of money: 12,500, 30,000, 75,000 or 250,000.
                // Both price variants of a pack give the same amount.
                PlayerManager.Instance.AdjustPlayerCash(12500);
                ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.MoreCoins);
                PlayerManager.Instance.UpdateWeaponSelection();
                BikeSelectionHandler.Instance.ForceUpdateVehicleSelection();
                MessagePopupManager.Instance.ShowMessage("Purchase Complete!", "Thanks for your purchase! You now have an additional [b]12,500 money[/b] to use!", 0.5f);
                break;

            case "coinpack2_highprice":
            case "coinpack2_activeprice":
                PlayerManager.Instance.AdjustPlayerCash(30000);
                ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.MoreCoins);
                PlayerManager.Instance.UpdateWeaponSelection();
                BikeSelectionHandler.Instance.ForceUpdateVehicleSelection();
                MessagePopupManager.Instance.ShowMessage("Purchase Complete!", "Thanks for your purchase! You now have an additional [b]30,000 money[/b] to use!", 0.5f);
                break;

            case "coinpack3_highprice":
            case "coinpack3_activeprice":
                PlayerManager.Instance.AdjustPlayerCash(75000);
                ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.MoreCoins);
                PlayerManager.Instance.UpdateWeaponSelection();
                BikeSelectionHandler.Instance.ForceUpdateVehicleSelection();
                MessagePopupManager.Instance.ShowMessage("Purchase Complete!", "Thanks for your purchase! You now have an additional [b]75,000 money[/b] to use!", 0.5f);
                break;

            case "coinpack4_highprice":
            case "coinpack4_activeprice":
                PlayerManager.Instance.AdjustPlayerCash(250000);
                ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.MoreCoins);
                PlayerManager.Instance.UpdateWeaponSelection();
                BikeSelectionHandler.Instance.ForceUpdateVehicleSelection();
                MessagePopupManager.Instance.ShowMessage("Purchase Complete!", "Thanks for your purchase! You now have an additional [b]250,000 money[/b] to use!", 0.5f);
                break;

            // Unknown SKUs show an error and log the SKU to analytics. Execution then still
            // continues to DisableAds and the first-purchase bookkeeping below.
            default:
                MessagePopupManager.Instance.ShowMessage("Invalid Purchase!", "Something went wrong and the item you purchased does not exist! Please request a refund via Google Play!", 0.5f);
                SoundManager.Instance.PlaySound(SoundManager.SoundList.ErrorSelect);
                GoogleAnalytics.Instance.LogEvent("Purchases", "Error (charged)", "Item does not exist [" + Receipt.sku + "]", 0);
                break;
        }

        DisableAds();

        bool WasFirstPurchase = !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything;

        //If we don't have the first purchase achievement then give it to the player
        SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything = true;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        if (WasFirstPurchase) {
            CameraManager.Instance.ForceUpdateUI();
        }
    }

    /// <summary>
    /// Removes banner and interstitial ads and turns AdMob off through AdMob_Manager. It also hides
    /// the fuel UI, because purchasers get unlimited fuel, as the purchase messages say.
    /// </summary>
    public void DisableAds() {
        AdMob_Manager.Instance.HideBanner();
        AdMob_Manager.Instance.DestroyBanner();
        AdMob_Manager.Instance.CancelInterstitial();
        AdMob_Manager.Instance.EnableAdMob = false;
        FuelManager.Instance.FuelContainer.SetActive(false);
    }

    /// <summary>
    /// Swaps two known billing error codes for readable text, and shows any other error string
    /// unchanged. The final text is both displayed and logged.
    /// </summary>
    public void OnPurchaseFailed(string ProductId, string Error) {
        if (Error == "-9001") {
            Error = "Sorry but this item is unavailable for purchase. Please try again later! [FFFF00](Error code -9001)[-]";
        }

        if (Error == "-1003") {
            Error = "The app is misconfigured for billing and returned a signature verification failed error! Check the play store for updates! [FFFF00](Error code -1003)[-]";
        }

        MessagePopupManager.Instance.ShowMessage("Purchase Failed!", Error);
        GoogleAnalytics.Instance.LogEvent("Purchases", "Error (not charged)", Error, 0);
    }

    public void OnPurchaseCancelled(string ProductId) {
        MessagePopupManager.Instance.ShowMessage("Purchase Cancelled!", "You cancelled the purchase!");
        GoogleAnalytics.Instance.LogEvent("Purchases", "Cancelled", ProductId, 0);
    }

    /// <summary>
    /// Applies saved settings at startup. Handedness is applied without a label check, and aim
    /// assist is applied without re-saving. It also starts push notifications, disables ads for
    /// purchasers and special builds, loads map 0, queues the startup prefab spawn, and resets the
    /// reward-ad daily count once its window has expired.
    /// </summary>
    private void Start() {
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Menu, true);
        SetControlMethod(SaveDataManager.Instance.PlayerSettings.ControlMethod);
        SetHandedMode(SaveDataManager.Instance.PlayerSettings.IsRightHanded);
        // Passing false applies the saved aim assist value without writing it back to the settings
        // file.
        SetAimAssist(SaveDataManager.Instance.PlayerSettings.UseAimAssist, false);

        float SensValue = SaveDataManager.Instance.PlayerSettings.RotationSensitivity;
        // Saved sensitivities outside 10–30 fall back to 17. For example, a saved 5 becomes 17,
        // while 25 is kept.
        this.RotationSensitivity = SensValue < 10f || SensValue > 30f ? 17 : SensValue;

        // Push notification setup registers analytics callbacks for opened and received
        // notifications.
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID").HandleNotificationOpened(HandleNotificationOpened)
                                                                                       .HandleNotificationReceived(HandleNotificationReceived) // register callback
                                                                                       .EndInit();

        // Notifications that arrive while the app is in focus are not shown on screen. The
        // received callback still fires.
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.None;

        // The single bar means all three flags are evaluated. Any one being true disables ads for
        // the session.
        if (SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything | IsAndroidTVBuild | IsPremiumBuild) {
            DisableAds();
        }

        //Set the first level to load from (We don't need to check if it's enabled as only the selected map is)
        Instance.SetMap(0);

        // Runs over many frames, so traffic and startup prefabs appear some time after Start
        // returns.
        StartCoroutine(SpawnStartupObjects());

        if (ActiveGraphicsTier == GraphicsTier.Tier1) {
            JarLoader.DisplayToastMessage("Playing on a low spec device! Graphics have been reduced to improve performance!");
        } else {
            if (SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode) {
                JarLoader.DisplayToastMessage("Fast graphics mode enabled! Reducing quality to improve performance, it can be disabled from the options!");
            }
        }

        OnDebugModeChanged();

        // Reward-ad callbacks only set and read WasLastRewardCompleted. The payout happens when
        // the ad closes, not when the reward fires.
        AdMob_Manager.Instance.RewardBasedVideo.OnAdRewarded += OnRewardAdCompleted;
        AdMob_Manager.Instance.RewardBasedVideo.OnAdClosed += OnRewardAdClosed;

        //Check if the player has watched ads in the last 12 hours. If not then reset
        if (SaveDataManager.Instance.PlayerAnalytics.RewardAdsWatchedToday > 0) {
            // A window starts with the first rewarded ad. Once 43200 seconds have passed since
            // then, the count resets to zero and the timestamp to -1, so the next reward starts a
            // new window with full payout.
            if (SaveDataManager.Instance.PlayerAnalytics.FirstRewardAdWatchedTodayTimestamp + 43200 <= (int)(DateTime.UtcNow - EpochStart).TotalSeconds) {
                SaveDataManager.Instance.PlayerAnalytics.RewardAdsWatchedToday = 0;
                SaveDataManager.Instance.PlayerAnalytics.FirstRewardAdWatchedTodayTimestamp = -1;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            }
        }
    }

    /// <summary>
    /// Base payout for the next reward. It is replaced by the ad network's reward amount when a
    /// reward event arrives.
    /// </summary>
    private float RewardAmount = 1000;
    /// <summary>
    /// Set when a reward event fires and cleared when the ad closes. Closing without a reward
    /// therefore counts as cancelled.
    /// </summary>
    private bool WasLastRewardCompleted = false;
    public void OnRewardAdCompleted(object Sender, Reward Args) {
        OnRewardAdCompleted((float)Args.Amount);
    }

    /// <summary>
    /// Records the reward without paying it out. RewardAdClosed pays later, so the money arrives
    /// after the ad is dismissed.
    /// </summary>
    public void OnRewardAdCompleted(float CoinReward) {
        RewardAmount = CoinReward;
        WasLastRewardCompleted = true;
    }

    public void OnRewardAdClosed(object Sender, EventArgs Args) {
        OnRewardAdClosed();
    }

    /// <summary>
    /// Decides between payout and the cancelled message based on whether a reward event came in
    /// while the ad was open. It then clears the flag for the next ad.
    /// </summary>
    public void OnRewardAdClosed() {
        if (WasLastRewardCompleted) {
            RewardAdCompleted();
        } else {
            RewardAdCancelled();
        }

        WasLastRewardCompleted = false;
    }

    /// <summary>
    /// Pays the stored reward, reduced by 25% for each ad already watched in the current window.
    /// With a base of 1000, the first ad pays 1000, the second 750, and the fourth 1000×0.75³ =
    /// 421.875, which rounds to 422.
    /// </summary>
    public void RewardAdCompleted() {
        //Determine reward amount
        float RewardCalc = RewardAmount;
        for (int I = 0; I < SaveDataManager.Instance.PlayerAnalytics.RewardAdsWatchedToday; I++) {
            RewardCalc = RewardCalc * 0.75f;
        }

        //If this is the first ad we've watched then took the timestamp on it
        if (SaveDataManager.Instance.PlayerAnalytics.RewardAdsWatchedToday <= 0) {
            // Starts the 12-hour window that Start checks on a later launch.
            SaveDataManager.Instance.PlayerAnalytics.FirstRewardAdWatchedTodayTimestamp = (int)(DateTime.UtcNow - EpochStart).TotalSeconds;
        }

        // Counted and saved before the money is added, so the next ad in the window is already
        // discounted.
        SaveDataManager.Instance.PlayerAnalytics.RewardAdsWatchedToday++;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        int ActualReward = Mathf.RoundToInt(RewardCalc);
        PlayerManager.Instance.AdjustPlayerCash(ActualReward);
        MessagePopupManager.Instance.ShowMessage("Money Rewarded!", "You've just been rewarded [FFFF00]+" + ActualReward + "[-] for watching a reward advert!", 0.5f);
    }

    public void RewardAdCancelled() {
        MessagePopupManager.Instance.ShowMessage("Reward Advert Cancelled..", "Sorry but you must watch the full advert to receieve a reward! No money has been rewarded..");
    }

    /// <summary>
    /// Coroutine started from Start. It waits 15 frames, then instantiates each startup prefab with
    /// a frame between steps. After that it shows the frozen physics props, waits one more frame,
    /// and finally spawns traffic.
    /// </summary>
    private IEnumerator SpawnStartupObjects() {
        //Wait a number of frames to allow the app to smooth out the lag spike of initial loading
        for (int i = 0; i < 15; i++) {
            yield return null;
        }

        foreach (var Prefab in GameStartInstantiatedPrefabs) {
            GameObject NewGameObject = Instantiate(Prefab);

            //We need to wait 1 frame to ensure it's allowed Awake() and the like to run
            yield return null;

            // Prefabs tagged InstantiateStatic are static-batched after their first frame, so
            // their children are merged for rendering and should not move afterwards.
            if (NewGameObject.CompareTag("InstantiateStatic")) {
                StaticBatchingUtility.Combine(NewGameObject);
            }

            yield return null;
        }

        // Props are shown only after every startup prefab exists.
        UnfreezeManager.Instance.ShowAllPhysicalObjects();

        //Wait another frame to allow it to spawn & iterate over a few objects etc. THEN spawn traffic
        yield return null;

        SpawnAITraffic();
    }

    /// <summary>
    /// Fills the map with AI vehicles up to a count chosen by graphics tier and fast mode: 50 or 75
    /// on Tier1, and 100 or 175 otherwise. The loop ends only when TrafficLaneManager's
    /// TotalAIVehicles reaches that target, so each spawn call must eventually add a vehicle.
    /// </summary>
    public void SpawnAITraffic() {
        int Target;
        if (ActiveGraphicsTier == GraphicsTier.Tier1) {
            Target = SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode ? 50 : 75;
        } else {
            Target = SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode ? 100 : 175;
        }

        int Loops = 0;
        while (TrafficLaneManager.Instance.TotalAIVehicles < Target) {
            TrafficLaneManager.Instance.SpawnRandomTrafficVehicle();
            Loops++;
        }
    }

    //Analytics
    public bool IsTrackingNextBikeSelectActions { get; set; }

    /// <summary>
    /// Counters reported and reset by CloseBikeSelectAction and OnVehicleSelected. The "Prompted"
    /// or "General" analytics category depends on IsTrackingNextBikeSelectActions.
    /// </summary>
    public int TotalBrowsedBikes { get; set; }
    public int TotalBikePurchaseAttempts { get; set; }
    public int TotalBikesPurchased { get; set; }

    /// <summary>
    /// "Yes" callback of the vehicle prompt shown from Update. It marks the visit as prompted and
    /// opens vehicle selection paused, with shop music. ReturnToGameFromBikeSelect is set so
    /// closing the screen goes back into the level.
    /// </summary>
    public void GoBikeSelectAfterAsked() {
        GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Vehicle Select Prompt", "Yes Selected", 0);
        IsTrackingNextBikeSelectActions = true;

        Instance.ReturnToGameFromBikeSelect = true;

        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect, true);
        Instance.SetPausedState(true);
        SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MenuMusic);
        SoundManager.Instance.FadeInAudio(SoundManager.SoundList.ShopMusic, 1, 1f);
    }

    /// <summary>
    /// "No" callback of the vehicle prompt. Update paused the game before showing the prompt, so
    /// this unpauses.
    /// </summary>
    public void NoBikeSelectAfterAsked() {
        GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Vehicle Select Prompt", "No Selected", 0);
        Instance.SetPausedState(false);
    }

    /// <summary>
    /// Opens the weapon menu and leaves the game paused. Unpausing is left to that menu.
    /// </summary>
    public void GoWeaponMenuAfterAsked() {
        GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Weapon Select Prompt", "Yes Selected", 0);
        ScreenManager.Instance.ShowWeaponSelection();
    }

    public void NoWeaponMenuAfterAsked() {
        GoogleAnalytics.Instance.LogEvent("Tracked Buttons", "Weapon Select Prompt", "No Selected", 0);
        Instance.SetPausedState(false);
    }

    /// <summary>
    /// Notification callbacks can arrive before analytics exists, hence the null checks.
    /// </summary>
    private void HandleNotificationOpened(OSNotificationOpenedResult Result) {
        if (GoogleAnalytics.Instance != null) {
            GoogleAnalytics.Instance.LogEvent("Notification Events", "Opened Notification", Result.notification.payload.title, 0);
        }
    }

    private void HandleNotificationReceived(OSNotification Notification) {
        if (GoogleAnalytics.Instance != null) {
            GoogleAnalytics.Instance.LogEvent("Notification Events", "Received Notification", Notification.payload.title);
        }
    }

    /// <summary>
    /// Touch layouts. SetControlMethod activates exactly one matching container.
    /// </summary>
    public enum ControlMethods {
        Button,
        Steering,
        Tilt
    }

    /// <summary>
    /// Stores the chosen method and, when no controller is active, shows only its touch container.
    /// It always hides the advanced control selection screen, so it also works as that screen's
    /// confirm action.
    /// </summary>
    public void SetControlMethod(ControlMethods InMethod) {
        SelectedControlMethod = InMethod;

        //If not currently using a controller then set the control method as well
        if (!InputManager.Instance.IsControllerActive) {
            switch (SelectedControlMethod) {
                // Unknown enum values fall through to the button layout.
                default:
                case ControlMethods.Button:
                    ButtonPressControlsContainer.SetActive(true);
                    ButtonSteerControlsContainer.SetActive(false);
                    TiltControlsContainer.SetActive(false);
                    break;

                case ControlMethods.Steering:
                    ButtonPressControlsContainer.SetActive(false);
                    ButtonSteerControlsContainer.SetActive(true);
                    TiltControlsContainer.SetActive(false);
                    break;

                case ControlMethods.Tilt:
                    ButtonPressControlsContainer.SetActive(false);
                    ButtonSteerControlsContainer.SetActive(false);
                    TiltControlsContainer.SetActive(true);
                    break;
            }
        }

        ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.ControlSelectAdvanced);
    }

    /// <summary>
    /// Starts right-handed. Start replaces it with the saved setting.
    /// </summary>
    private bool IsRightHandedMode = true;

    public List<GameObject> RightHandedObjects = new List<GameObject>();
    public List<GameObject> LeftHandedObjects = new List<GameObject>();

    public void ToggleHandedMode() {
        SetHandedMode(!IsRightHandedMode);
    }

    /// <summary>
    /// Shows the objects for the chosen hand and hides the others, then updates the toggle label to
    /// offer the opposite hand. The choice is saved only when IsUserAction is true. HandedModeLabel
    /// must be assigned before this runs.
    /// </summary>
    public void SetHandedMode(bool WantRightHandedMode, bool IsUserAction = true) {
        IsRightHandedMode = WantRightHandedMode;

        foreach (var RightPositionObject in RightHandedObjects) {
            RightPositionObject.SetActive(IsRightHandedMode);
        }

        foreach (var LeftPositionObject in LeftHandedObjects) {
            LeftPositionObject.SetActive(!IsRightHandedMode);
        }

        // The label names the hand the player would switch to. For example, in right-handed mode
        // it reads "Switch to left handed mode".
        HandedModeLabel.text = "Switch to " + (IsRightHandedMode ? "left" : "right") + " handed mode";

        if (IsUserAction) {
            SaveDataManager.Instance.PlayerSettings.IsRightHanded = WantRightHandedMode;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
        }
    }

    /// <summary>
    /// The IsUserAction flag works as in SetHandedMode: true saves the setting, false only applies
    /// it.
    /// </summary>
    public void SetAimAssist(bool WantEnabled, bool IsUserAction = true) {
        UseAimAssist = WantEnabled;

        if (IsUserAction) {
            SaveDataManager.Instance.PlayerSettings.UseAimAssist = WantEnabled;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
        }
    }

    public void SetNotifcationsEnabled(bool WantEnabled) {
        OneSignal.SetSubscription(WantEnabled);
    }

    /// <summary>
    /// Reads the current push subscription state from OneSignal and does not cache it.
    /// </summary>
    public bool IsNotificationsEnabled() {
        return OneSignal.GetPermissionSubscriptionState().subscriptionStatus.subscribed;
    }

    /// <summary>
    /// While set, Update ignores the back key. Other screens set it to claim the back button
    /// themselves.
    /// </summary>
    public bool IsBackButtonBusy { get; set; }

    public UITweener BikeSelectFlash;

    /// <summary>
    /// Rate-prompt return tracking. It is true when the player chose to rate in this session and
    /// has not yet been logged as returning.
    /// </summary>
    private bool TrackReturningRatePromptPlaySameSession = false;
    private bool HasEnteredLevelFirstTime = false;
    /// <summary>
    /// Starts true so that a rating flag saved in an earlier session is logged as a new-session
    /// return on the first frame. LeaveRatingYesClick clears it, and losing focus sets it again.
    /// </summary>
    private bool HasPlayerLeftForRate = true;

    /// <summary>
    /// Per-frame driver. It logs rating returns and advances the time counters. On in-game screens
    /// it also checks the three one-off prompts. Then it handles the back key and controller
    /// buttons. The prompts pause the game before showing, so the counters that use scaled time
    /// stop while they are open.
    /// </summary>
    private void Update() {
        // Logs at most once per rating visit, because the saved flag is cleared and saved straight
        // after logging.
        if (HasPlayerLeftForRate) {
            if (SaveDataManager.Instance.PlayerAnalytics.TrackReturningRatePromptPlay) {
                if (TrackReturningRatePromptPlaySameSession) {
                    GoogleAnalytics.Instance.LogEvent("Rating Popup", "Returning Players", "Returned Same Session", 0);
                } else {
                    GoogleAnalytics.Instance.LogEvent("Rating Popup", "Returning Players", "Returned New Session", 0);
                }

                TrackReturningRatePromptPlaySameSession = false;
                SaveDataManager.Instance.PlayerAnalytics.TrackReturningRatePromptPlay = false;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            }
        }

        //Total game time (Unscaled) events, regardless of paused state etc
        float DeltaTimeUnscaled = Time.unscaledDeltaTime;
        // Total play time and the pause and interstitial timers use unscaled time, so they keep
        // counting while timeScale is 0.
        SaveDataManager.Instance.PlayerAnalytics.TotalPlayTime += DeltaTimeUnscaled;
        TimeSincePaused += DeltaTimeUnscaled;

        //Total game time, regardless of paused state etc
        TimeSinceLastInterstitial += DeltaTimeUnscaled;

        if (ScreenManager.Instance.IsIngame()) {
            //Total playable time events & sounds etc, not customized cutscenes etc
            float DeltaTimeScaled = Time.deltaTime;
            // These counters use scaled time, so they stop during pause, and they only advance on
            // in-game screens.
            TimeSinceLevelEnter += DeltaTimeScaled;
            TimeSinceUnderwaterSplash += DeltaTimeScaled;
            TimeSinceSwitchedVehicleMode += DeltaTimeScaled;

            // TimeSinceMission stays at 0 throughout a mission. The prompts below that need a few
            // seconds after a mission therefore never fire during one.
            if (!PoliceMissionManager.Instance.IsInMission) {
                TimeSinceMission += DeltaTimeScaled;
            } else {
                TimeSinceMission = 0;
            }

            // Unscaled time is used here, so pausing while in game still adds to in-game play
            // time. The vehicle prompt fires once this total reaches 720 seconds.
            SaveDataManager.Instance.PlayerAnalytics.TotalIngamePlayTime += DeltaTimeUnscaled;

            //Show the new bike notification
            if (!SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect && PlayerManager.Instance.GetPlayerCash() >= 5000 && !PoliceMissionManager.Instance.IsInMission &&
                !SaveDataManager.Instance.PlayerAnalytics.HasEverOpenedBikeSelect && SaveDataManager.Instance.PlayerAnalytics.TotalIngamePlayTime >= 720) {
                // Vehicle prompt: shown once, to a player with at least 5000 money and 720 seconds
                // of in-game play, who has never opened vehicle selection and is not in a mission.
                Instance.SetPausedState(true);
                MessagePopupManager.Instance.ShowMessage("There's more vehicles to try!", "Better vehicles take less damage from crashes and are faster!\n[FFFF00]Want to go to the vehicle selection now?[-]",
                    GoBikeSelectAfterAsked, NoBikeSelectAfterAsked, "Yes show vehicles!", "No thanks");

                // Saving the flag right away makes the prompt one-time across sessions.
                SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect = true;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            }

            //Show the gun upgrade notification
            if (!SaveDataManager.Instance.PlayerAnalytics.HasHadGunPurchasePopup && !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedGun &&
                PlayerManager.Instance.GetPlayerCash() >= 2300 && !IsInVehicleMode && TimeSinceSwitchedVehicleMode >= 3 && !MessagePopupManager.Instance.Container.activeSelf && TimeSinceMission >= 2) {
                // Gun prompt: shown once to a player on foot with at least 2300 money and no gun
                // bought. It waits 3 seconds after the last mode switch and 2 seconds after a
                // mission, and only when no other popup is open.
                Instance.SetPausedState(true);
                MessagePopupManager.Instance.ShowMessage("Ready for a new gun?", "You have enough money for a new gun!\n\n[FFFF00]Want to open the weapon menu and view the weapons now?[-]",
                    GoWeaponMenuAfterAsked, NoWeaponMenuAfterAsked, "Yes show weapons", "No thanks");

                SaveDataManager.Instance.PlayerAnalytics.HasHadGunPurchasePopup = true;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            }

            //Show the rate notification
            if (!SaveDataManager.Instance.PlayerAnalytics.HasHadRatePopup && SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted >= 2 &&
                TimeSinceLevelEnter >= 10 && TimeSincePaused >= 10 && TimeSinceLastInterstitial >= 20 && TimeSinceMission >= 10 && !PoliceMissionManager.Instance.IsInMission && !MessagePopupManager.Instance.Container.activeSelf) {
                // Rating prompt: shown once after two completed jobs. It needs at least 10 seconds
                // since entering the level, since the last unpause and since the last mission, and
                // at least 20 seconds since the last interstitial. No mission or other popup may
                // be active.
                Instance.SetPausedState(true);
                MessagePopupManager.Instance.ShowMessage("Enjoying the game?", "We hope you're having fun! Are you enjoying the game so far?", IsFunYesClick, IsFunNoClick, "Yes!", "No..");
                SaveDataManager.Instance.PlayerAnalytics.HasHadRatePopup = true;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            }
        }

        //Backscreen
        if (!IsBackButtonBusy) {
            // Back key priority: on an unpaused in-game screen it opens the pause screen.
            // Otherwise it closes vehicle selection, returns from the unlock screen to vehicle
            // selection, or toggles the backscreen.
            if (InputManager.Instance.GetBackscreenKey()) {
                JarLoader.DoHapticFeedback(1);

                if (ScreenManager.Instance.IsIngame() && !IsPaused) {
                    ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Pause, true);
                    SetPausedState(true);
                } else if (ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.BikeSelect)) {
                    CloseBikeSelectAction();
                } else if (ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.UnlockEverything)) {
                    ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect, true);
                } else {
                    ToggleBackscreen();
                }
            }
        }

        //Perform controller checks
        if (InputManager.Instance.IsControllerActive) {
            // Controller shortcuts only apply on in-game screens: left changes camera angle, top
            // toggles vehicle mode, and right toggles the siren.
            if (ScreenManager.Instance.IsIngame()) {
                if (InputManager.Instance.GetLeftButton()) {
                    CameraManager.Instance.NextCameraAngle();
                }

                if (InputManager.Instance.GetTopButton()) {
                    // Goes through the same checks as touch input, so a blocked door or destroyed
                    // vehicle can still refuse the switch.
                    Instance.SetVehicleMode(!Instance.IsInVehicleMode);
                }

                // The siren toggle only applies in a vehicle. A vehicle without a siren gets its
                // siren set to None and a popup saying so.
                if (InputManager.Instance.GetRightButton()) {
                    if (IsInVehicleMode) {
                        if (VehicleManager.Instance.HasActiveVehicleGotSiren()) {
                            if (!VehicleManager.Instance.IsActiveVehicleSirenOn()) {
                                VehicleManager.Instance.ChangeSirenType(VehicleManager.SirenTypes.Stinger, true);
                            } else {
                                VehicleManager.Instance.ChangeSirenType(VehicleManager.SirenTypes.None, true);
                            }
                        } else {
                            VehicleManager.Instance.ChangeSirenType(VehicleManager.SirenTypes.None, true);
                            MessagePopupManager.Instance.ShowMessage("Vehicle does not have a siren attached!", "This vehicle does not have a siren!");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stays paused and chains a second popup asking about the store page. Its answers unpause.
    /// </summary>
    public void IsFunYesClick() {
        MessagePopupManager.Instance.ShowMessage("Give us a rating?", "Want to [FFFF00]visit the play store to leave a rating?[-] Let us know what you enjoyed and give us ideas for new features too!", LeaveRatingYesClick, LeaveRatingNoClick, "Yes (Open Play Store)", "No Thanks", 0);
        GoogleAnalytics.Instance.LogEvent("Rating Popup", "Is Fun Response", "Yes", 0);
    }

    /// <summary>
    /// Only unpauses and logs. The rating flag was already saved when the prompt was shown, so it
    /// will not reappear.
    /// </summary>
    public void IsFunNoClick() {
        Instance.SetPausedState(false);
        GoogleAnalytics.Instance.LogEvent("Rating Popup", "Is Fun Response", "No", 0);
    }

    /// <summary>
    /// Unpauses, marks the player as having left to rate, and opens the store. The tracking flags
    /// set here make Update log whether the player returns in the same session.
    /// </summary>
    public void LeaveRatingYesClick() {
        SetPausedState(false);
        // Clearing this stops Update from logging at once. OnApplicationFocus sets it again when
        // the app loses focus for the store.
        HasPlayerLeftForRate = false;
        SaveDataManager.Instance.PlayerAnalytics.TrackReturningRatePromptPlay = true;
        TrackReturningRatePromptPlaySameSession = true;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        GoogleAnalytics.Instance.LogEvent("Rating Popup", "Leave Rating Response", "Yes", 0);
        OpenRateLink();
    }

    public void LeaveRatingNoClick() {
        SetPausedState(false);
        GoogleAnalytics.Instance.LogEvent("Rating Popup", "Leave Rating Response", "No", 0);
    }

    /// <summary>
    /// Wraps an angle into the range -180 to 180, then moves it 180 degrees. Values from 0 to 180
    /// become -180 to 0, and values from -180 to 0 become 0 to 180. For example, 90 returns -90,
    /// 270 first wraps to -90 and then returns 90, and 0 returns -180.
    /// </summary>
    public float FixDegrees(float Input) {
        float Result = Input;
        while (Result < 0) {
            Result += 360;
        }

        while (Result > 360) {
            Result -= 360;
        }

        while (Result > 180) {
            Result -= 360;
        }

        if (Result < 0) {
            Result = Result + 180;
        } else {
            Result = Result - 180;
        }

        return Result;
    }

    /// <summary>
    /// Armor costs 1000, growing by 10% per previous purchase and rounded at the end. For example,
    /// 2 purchases give 1000×1.1×1.1 = 1210, and 3 give 1331.
    /// </summary>
    public int GetArmorPrice() {
        float ReturnAmount = 1000;
        for (int I = 0; I < SaveDataManager.Instance.PlayerAnalytics.TotalArmorPurchases; I++) {
            ReturnAmount = ReturnAmount + (ReturnAmount * 0.1f);
        }

        return Mathf.RoundToInt(ReturnAmount);
    }

    /// <summary>
    /// Buys armor only if the player can afford the current price. The purchase count goes up after
    /// paying, so the next price is already 10% higher. Otherwise it shows the more-money screen
    /// with the shortfall.
    /// </summary>
    public void PurchaseArmor() {
        int ArmorPrice = GetArmorPrice();
        if (PlayerManager.Instance.GetPlayerCash() >= ArmorPrice) {
            PlayerManager.Instance.AdjustPlayerCash(-ArmorPrice);
            SaveDataManager.Instance.PlayerAnalytics.TotalArmorPurchases++;
            FuelManager.Instance.SetArmor(1, true);
        } else {
            // The shortfall is formatted with thousands separators. For example, a price of 1210
            // with 500 money shows "NEED 710 MORE".
            MoreCoinsScreenManager.Instance.ShowMessage("[b]NOT ENOUGH MONEY TO PURCHASE[/b]\nBODY ARMOR [b][FFAA00](NEED " + (ArmorPrice - PlayerManager.Instance.GetPlayerCash()).ToString("N0") + " MORE)[-][/b]");
        }
    }

    public UILabel HandedModeLabel;

    /// <summary>
    /// Leaves the level for the main menu. Clearing ReturnToGameFromBikeSelect means a later close
    /// of vehicle selection goes back to the menu, not into a level.
    /// </summary>
    public void GoMainMenu() {
        Instance.ReturnToGameFromBikeSelect = false;
        IAS_Manager.RefreshBanners();
        GameManager.Instance.CleanupLevel(CleanupReason.QuitToMenu);
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Menu, true);
    }

    public bool ReturnToGameFromBikeSelect { get; set; }

    /// <summary>
    /// Leaves the level for vehicle selection. The flag set here makes CloseBikeSelectAction
    /// re-enter the game if the active vehicle is usable.
    /// </summary>
    public void IngameShowBikeSelectAction() {
        Instance.ReturnToGameFromBikeSelect = true;
        ForceHideViewmodel();

        // Cleaning up with this reason fails any running mission as quit-to-vehicle-select.
        Instance.CleanupLevel(CleanupReason.QuitToVehicleSelect);

        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect, true);
    }

    /// <summary>
    /// Closes vehicle selection. It returns to the level with the current vehicle when the screen
    /// was opened from the game and that vehicle is not destroyed, and to the menu otherwise. It
    /// then logs and resets the browsing counters with no vehicle equipped.
    /// </summary>
    public void CloseBikeSelectAction() {
        SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.ShopMusic);

        // Indexes saved vehicle data by ActiveVehicleId, which must be a valid index into
        // PlayerVehicleData.
        if (ReturnToGameFromBikeSelect && !SaveDataManager.Instance.PlayerVehicleData[VehicleManager.Instance.ActiveVehicleId].IsDestroyed) {
            // Re-selects the current vehicle, so any vehicle only browsed on the screen does not
            // replace it.
            BikeSelectionHandler.Instance.SetActiveSelected(VehicleManager.Instance.ActiveVehicleId);
            Instance.EnterGame();
        } else {
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Menu, true);
            SoundManager.Instance.FadeInAudio(SoundManager.SoundList.MenuMusic, 1, 1f);
        }

        SoundManager.Instance.PlaySound(SoundManager.SoundList.CancelSelect, 1f, 0.75f);

        if (Instance.IsTrackingNextBikeSelectActions) {
            GoogleAnalytics.Instance.LogEvent("Vehicle Selection Prompted", "BROWSED[" + Instance.TotalBrowsedBikes + "] EQUIPPED_ID[NONE] PURCHASE_ATTEMPTS[" + Instance.TotalBikePurchaseAttempts + "] SUCCESSFUL_PURCHASES[" + Instance.TotalBikesPurchased + "]", "");
        } else {
            GoogleAnalytics.Instance.LogEvent("Vehicle Selection General", "BROWSED[" + Instance.TotalBrowsedBikes + "] EQUIPPED_ID[NONE] PURCHASE_ATTEMPTS[" + Instance.TotalBikePurchaseAttempts + "] SUCCESSFUL_PURCHASES[" + Instance.TotalBikesPurchased + "]", "");
        }

        // The counters are reset after logging, so each visit to vehicle selection is reported
        // separately.
        Instance.IsTrackingNextBikeSelectActions = false;
        Instance.TotalBrowsedBikes = 0;
        Instance.TotalBikePurchaseAttempts = 0;
        Instance.TotalBikesPurchased = 0;
    }

    /// <summary>
    /// Activates only the map at MapID and tells traffic to use it. An index outside MapObjects
    /// throws, leaving the ID stored and all maps hidden.
    /// </summary>
    public void SetMap(int MapID) {
        ActiveMapID = MapID;

        foreach (var Map in MapObjects) {
            Map.SetActive(false);
        }

        MapObjects[MapID].SetActive(true);

        // At startup, traffic may not exist yet when Start calls this, so traffic is only updated
        // when its manager is present.
        if (TrafficLaneManager.Instance != null) {
            TrafficLaneManager.Instance.SetActiveMap(MapID);
        }
    }

    /// <summary>
    /// Entering normally still respects a pending hospital respawn flag. RespawnAtHospital always
    /// forces it.
    /// </summary>
    public void EnterGame() {
        StartCoroutine(LevelEnterCoroutine(RespawnHospitalNextPlay));
    }

    public void RespawnAtHospital() {
        StartCoroutine(LevelEnterCoroutine(true));
    }

    //Ad Analytics
    public int AnalyticsTotalRefuels { get; set; }
    public int AnalyticsTotalHealthRefills { get; set; }
    public int AnalyticsTotalInterstitialImpressions { get; set; }
    public int AnalyticsTotalBannerImpressions { get; set; }

    /// <summary>
    /// Logs session ad impressions bucketed by whole minutes, rounded up. For example, 130 seconds
    /// becomes 3 minutes and is logged as "Less than 180s".
    /// </summary>
    private void OnApplicationQuit() {
        int PlayTimeMins = Mathf.CeilToInt(Time.timeSinceLevelLoad / 60);

        GoogleAnalytics.Instance.LogEvent("Session Exit Stats", "Less than " + PlayTimeMins * 60 + "s", AnalyticsTotalInterstitialImpressions + " Interstitial Impressions");
        GoogleAnalytics.Instance.LogEvent("Session Exit Stats", "Less than " + PlayTimeMins * 60 + "s", AnalyticsTotalBannerImpressions + " Banner Impressions");
    }

    /// <summary>
    /// Level entry sequence. It hides vehicles behind the loading screen, may show an interstitial,
    /// waits for the level to settle, spawns the active vehicle at the main or hospital spawn, sets
    /// driving or walking mode, and then opens the in-game or control selection screen. Realtime
    /// waits are used because the game may still be paused.
    /// </summary>
    private IEnumerator LevelEnterCoroutine(bool SpawnAtHospital = false) {
        // Cleared first so only this entry uses the hospital spawn.
        RespawnHospitalNextPlay = false;
        VehicleManager.Instance.HideAllVehicles();
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Loading, true);
        IAS_Manager.RefreshBanners();
        // Waits in real time, so it still proceeds while timeScale is 0.
        yield return new WaitForSecondsRealtime(0.5f);

        //Show an interstitial if we're allowed & have enough time passed
        if (HasEnteredLevelFirstTime && TimeSinceLastInterstitial >= MinTimeBetweenInterstitials && InterstitialWanted && !IsAndroidTVBuild) { //We show one at app boot
            // Requests an interstitial and then polls until it is ready, stops loading, or
            // MaxInterstitialWaitTime passes. With the default of 3, a slow ad is given up after
            // about 3 seconds.
            AdMob_Manager.Instance.LoadInterstitial(true);

            float TotalWaitTime = 0;
            while (!AdMob_Manager.Instance.IntIsReady && AdMob_Manager.Instance.IntIsLoading && TotalWaitTime <= MaxInterstitialWaitTime) {
                TotalWaitTime += Time.unscaledDeltaTime;
                yield return null;
            }

            //If we get this far then we're in one of the following situations:
            //1. We have an interstatial loaded and ready to go
            //2. We don't want to load an add
            //3. The ad failed to load
            //4. The add took too too long to load
            if (AdMob_Manager.Instance.IntIsReady || !AdMob_Manager.Instance.IntWantedVisible || !AdMob_Manager.Instance.IntIsLoading) {
                //Wait for the end of the frame then wait another half a second to avoid burning rewards
                yield return new WaitForEndOfFrame();
                yield return new WaitForSecondsRealtime(0.5f);
                // SetMinFuel runs only on this interstitial path, after the ad is ready, failed or
                // unwanted. A timed-out load skips it.
                FuelManager.Instance.SetMinFuel();
            }
        } else {
            // Keeps the loading screen timing close to the interstitial path when no ad is
            // attempted.
            yield return new WaitForSecondsRealtime(0.5f);
        }

        // Set after the first pass, so only the very first entry of a session skips the
        // interstitial check.
        HasEnteredLevelFirstTime = true;

        yield return new WaitForSecondsRealtime(2f);

        //Clean up the interstitial ad now we're done with it, to save on memory usage
        AdMob_Manager.Instance.CancelInterstitial();

        //Wait 10 frames for the level to load
        for (int i = 0; i < 10; i++) {
            // The level is given ten end-of-frame waits and one more frame before the vehicle is
            // spawned into it.
            yield return new WaitForEndOfFrame();
        }

        yield return null;

        // Reset here, so the rating prompt's 10-second delay counts from the moment the vehicle
        // appears.
        TimeSinceLevelEnter = 0;

        //Spawn in the active vehicle and show it to the player
        VehicleManager.Instance.OnVehicleChanged(BikeSelectionHandler.Instance.ActiveSelectedID, true, true);
        // One frame lets the newly chosen vehicle initialise before GetActiveVehicle reads it.
        yield return null;

        VehicleData Vehicle = VehicleManager.Instance.GetActiveVehicle();

        // Zero knockback resets any knockback left on the on-foot player from before.
        if (PlayerHandler.Instance != null) {
            PlayerHandler.Instance.PlayerKnockback(Vector3.zero);
        }

        // A destroyed vehicle is not spawned. The player then walks from the hospital point
        // through SetVehicleMode below.
        if (!VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed) {
            if (!SpawnAtHospital) {
                VehicleManager.Instance.SpawnVehicle(Vehicle, SpawnPositions[ActiveMapID].MainSpawnTransform.position, SpawnPositions[ActiveMapID].MainSpawnTransform.rotation);
            } else {
                VehicleManager.Instance.SpawnVehicle(Vehicle, SpawnPositions[ActiveMapID].HospitalVehicleSpawnTransform.position, SpawnPositions[ActiveMapID].HospitalVehicleSpawnTransform.rotation);
            }
        }


        // Bullet collision is turned on for the spawned vehicle here, and CleanupLevel turns it
        // off again.
        VehicleManager.Instance.SetBulletCollider(true);

        VehicleManager.Instance.SaveDriveDistance(true);

        AccelerometerManager.Instance.SetCalibrationAngle();
        yield return null;

        // Drives only when spawning normally with a working vehicle. Otherwise it forces a walk at
        // the map's hospital player spawn, which bypasses the destroyed-vehicle guard.
        if (!SpawnAtHospital && !VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed) {
            Instance.SetVehicleMode(true);
        } else {
            Instance.SetVehicleMode(false, SpawnPositions[ActiveMapID].HospitalPlayerSpawnTransform);
        }

        // Re-applies the current camera angle with false as its second argument, to force a camera
        // update after spawning.
        CameraManager.Instance.SetCameraAngle(CameraManager.Instance.CameraAngle, false); //Force camera update
        CameraManager.Instance.SetInitialCamera(Vehicle.Camera3rdPersonTransform);

        // The control selection screen leaves the game paused. Only the in-game branches unpause
        // here.
        if (!AlwaysAskControlSelection) {
            if (AskControlSelectionFirstLaunch && !SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls) {
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.ControlSelectAdvanced, true);
            } else {
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame, true);
                Instance.SetPausedState(false);
            }
        } else {
            if (!InputManager.Instance.IsControllerActive) {
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.ControlSelectAdvanced, true);
            } else {
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame, true);
                Instance.SetPausedState(false);
            }
        }

        yield return null;

        // The menu character is hidden only at the very end of entry.
        FiremanMenuModel.SetActive(false);
    }

    public bool HasBeenStuck { get; set; }

    /// <summary>
    /// Starts the vehicle select button's tween, or stops it and resets the widget to white so it
    /// does not stay mid-flash.
    /// </summary>
    public void SetIngameBikeSelectFlashState(bool IsFlashing) {
        if (IsFlashing) {
            BikeSelectFlash.PlayForward();
        } else {
            BikeSelectFlash.ResetToBeginning();
            BikeSelectFlash.enabled = false;
            BikeSelectFlash.GetComponent<UIWidget>().color = Color.white;
        }
    }

    /// <summary>
    /// Confirms the vehicle chosen in selection. It logs the equipped ID along with the browsing
    /// stats, resets those stats, and enters the game with that vehicle.
    /// </summary>
    public void OnVehicleSelected() {
        SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.ShopMusic);
        SoundManager.Instance.PlaySound(SoundManager.SoundList.ConfirmSelect, 1, 0.75f);
        GoogleAnalytics.Instance.LogEvent("Equipped Vehicle", "ID: " + BikeSelectionHandler.Instance.ActiveSelectedID, string.Empty, 0);

        if (Instance.IsTrackingNextBikeSelectActions) {
            GoogleAnalytics.Instance.LogEvent("Vehicle Selection Prompted", "BROWSED[" + Instance.TotalBrowsedBikes + "] EQUIPPED_ID[" + BikeSelectionHandler.Instance.ActiveSelectedID + "] PURCHASE_ATTEMPTS[" + Instance.TotalBikePurchaseAttempts + "] SUCCESSFUL_PURCHASES[" + Instance.TotalBikesPurchased + "]", "");
        } else {
            GoogleAnalytics.Instance.LogEvent("Vehicle Selection General", "BROWSED[" + Instance.TotalBrowsedBikes + "] EQUIPPED_ID[" + BikeSelectionHandler.Instance.ActiveSelectedID + "] PURCHASE_ATTEMPTS[" + Instance.TotalBikePurchaseAttempts + "] SUCCESSFUL_PURCHASES[" + Instance.TotalBikesPurchased + "]", "");
        }

        Instance.IsTrackingNextBikeSelectActions = false;
        Instance.TotalBrowsedBikes = 0;
        Instance.TotalBikePurchaseAttempts = 0;
        Instance.TotalBikesPurchased = 0;
        Instance.EnterGame();
    }

    /// <summary>
    /// Repair shortfall path. It opens the more-money screen and does not unpause, since that
    /// screen takes over.
    /// </summary>
    public void IngameRepairGetMoreCoins() {
        GoogleAnalytics.Instance.LogEvent("Not Enough Money Prompts", "Ingame Repair Button", "Get more coins", 0);
        MoreCoinsScreenManager.Instance.ShowMessage("[b]GET MORE MONEY![/b]\nNOT ENOUGH MONEY TO REPAIR VEHICLE");
    }

    /// <summary>
    /// Variant of IngameRepairNoThanks that also logs the cancel in analytics.
    /// </summary>
    public void IngameRepairNoThanks_NotEnoughMoney() {
        GoogleAnalytics.Instance.LogEvent("Not Enough Money Prompts", "Ingame Repair Button", "Cancel", 0);
        Instance.SetPausedState(false);
    }

    public void IngameRepairNoThanks() {
        Instance.SetPausedState(false);
    }

    /// <summary>
    /// Why a level is being cleaned up. CleanupLevel maps each value to a mission fail reason.
    /// </summary>
    public enum CleanupReason {
        QuitToMenu,
        FlipVehicle,
        QuitToVehicleSelect
    }

    /// <summary>
    /// Tears down the running level. It unpauses, forces vehicle mode, switches to the menu camera,
    /// and resets and hides every vehicle. It also fails any active mission with the matching
    /// reason, clears input, and refreshes the cameras one frame later.
    /// </summary>
    public void CleanupLevel(CleanupReason Reason) {
        SetPausedState(false);
        // Forcing vehicle mode hides the on-foot player and its UI. The destroyed-vehicle guard
        // can still refuse this switch.
        Instance.SetVehicleMode(true);
        CameraManager.Instance.SetCameraMode(CameraManager.CameraMode.Menu);
        CameraManager.Instance.MainCameraWaterDetectionHandler.SetUnderwaterMode(false);

        //Reset all instances
        for (int I = 0; I < VehicleManager.Instance.Vehicles.Count; I++) {
            // All vehicles stop and return to zero drag before being hidden, so none keeps moving
            // when reused.
            Rigidbody CarRigidbody = VehicleManager.Instance.Vehicles[I].SelfRigidbody;
            CarRigidbody.velocity = Vector3.zero;
            CarRigidbody.angularVelocity = Vector3.zero;
            CarRigidbody.drag = 0;

            if (VehicleManager.Instance.Vehicles[I].CarScript != null) {
                VehicleManager.Instance.Vehicles[I].CarScript.ResetVehicle();
            }

            VehicleManager.Instance.Vehicles[I].Container.SetActive(false);
        }

        VehicleManager.Instance.SetBulletCollider(false);

        // Both branches call Cleanup. A running mission is first marked failed, with the reason
        // matching how the level was left.
        if (PoliceMissionManager.Instance.IsInMission) {
            switch (Reason) {
                case CleanupReason.QuitToMenu:
                    PoliceMissionManager.Instance.MissionFailed(PoliceMissionManager.FailReason.QuitToMenu, true);
                    break;

                case CleanupReason.QuitToVehicleSelect:
                    PoliceMissionManager.Instance.MissionFailed(PoliceMissionManager.FailReason.QuitToVehicleSelect, true);
                    break;

                case CleanupReason.FlipVehicle:
                    PoliceMissionManager.Instance.MissionFailed(PoliceMissionManager.FailReason.RespawnedVehicle, true);
                    break;
            }

            PoliceMissionManager.Instance.Cleanup();
        } else {
            PoliceMissionManager.Instance.Cleanup();
        }

        // Clears the joystick and touch axes, so no input stays held into the next level.
        if (Joystick_NGUI.Instance != null) {
            Joystick_NGUI.Instance.ResetPosition();
        }

        if (InputManager.Instance != null) {
            InputManager.Instance.SetAxis("Vertical_TouchInput", 0);
            InputManager.Instance.SetAxis("Lean_TouchInput", 0);
            InputManager.Instance.SetAxis("Horizontal_TouchInput", 0);
            InputManager.Instance.SetAxis("Acceleration", 0);
        }

        // The cameras are refreshed one frame later, in a coroutine.
        StartCoroutine(CameraCleanup());
    }

    /// <summary>
    /// Clears all command buffers on both cameras, then turns them off for a single frame and back
    /// on.
    /// </summary>
    private IEnumerator CameraCleanup() {
        CameraManager.Instance.MainCamera.RemoveAllCommandBuffers();
        CameraManager.Instance.MainUICamera.RemoveAllCommandBuffers();

        CameraManager.Instance.MainCamera.enabled = false;
        CameraManager.Instance.MainUICamera.enabled = false;
        yield return null;
        CameraManager.Instance.MainCamera.enabled = true;
        CameraManager.Instance.MainUICamera.enabled = true;
    }

    /// <summary>
    /// Clears held touch input on any focus change, since touches released while unfocused may
    /// never be reported.
    /// </summary>
    private void OnApplicationFocus(bool IsFocused) {
        if (Joystick_NGUI.Instance != null) {
            Joystick_NGUI.Instance.ResetPosition();
        }

        if (InputManager.Instance != null) {
            InputManager.Instance.SetAxis("Vertical_TouchInput", 0);
            InputManager.Instance.SetAxis("Lean_TouchInput", 0);
            InputManager.Instance.SetAxis("Horizontal_TouchInput", 0);
            InputManager.Instance.SetAxis("Acceleration", 0);
        }

        // Losing focus after choosing to rate marks the player as away. Update then logs the
        // return on the next frame.
        if (!IsFocused) {
            if (SaveDataManager.Instance.PlayerAnalytics.TrackReturningRatePromptPlay) {
                HasPlayerLeftForRate = true;
            }
        }
    }

    /// <summary>
    /// A destroyed car is handled by flipping it through VehicleManager.
    /// </summary>
    public void CarDestroyed() {
        VehicleManager.Instance.FlipVehicle();
    }

    /// <summary>
    /// Moves the active vehicle and camera by an offset without losing momentum. The vehicle is
    /// made kinematic, dropped onto the ground below the target, and given back its saved
    /// velocities. The camera then moves by the offset actually applied.
    /// </summary>
    public void SeamlessTeleport(Vector3 MovementAmount) {
        VehicleData ActiveVehicle = VehicleManager.Instance.GetActiveVehicle();

        if (ActiveVehicle.CarScript != null) {
            // Velocities are saved before the move, because switching to kinematic and moving
            // would otherwise lose them.
            Vector3 TempVelocity = ActiveVehicle.CarScript.SelfRigidbody.velocity;
            Vector3 TempAngularVelocity = ActiveVehicle.CarScript.SelfRigidbody.angularVelocity;
            ActiveVehicle.CarScript.SelfRigidbody.angularVelocity = Vector3.zero;

            ActiveVehicle.CarScript.SelfRigidbody.isKinematic = true;
            Vector3 DesiredPosition = ActiveVehicle.CarScript.transform.position + MovementAmount;
            RaycastHit Downhit;
            // Casts down from 10 units above the target and snaps to the first hit. If nothing is
            // hit, the raw offset is kept.
            if (Physics.Raycast(DesiredPosition + Vector3.up * 10, Vector3.down, out Downhit)) {
                DesiredPosition = Downhit.point;
                // After snapping, the offset is recomputed so the camera moves by exactly as much
                // as the vehicle did.
                MovementAmount = DesiredPosition - ActiveVehicle.CarScript.transform.position;
            }

            ActiveVehicle.CarScript.SelfRigidbody.position = DesiredPosition;
            ActiveVehicle.CarScript.transform.position = DesiredPosition; //Apparently needed to "fix" bikes
            ActiveVehicle.CarScript.SelfRigidbody.isKinematic = false;

            ActiveVehicle.CarScript.SelfRigidbody.velocity = TempVelocity;
            ActiveVehicle.CarScript.SelfRigidbody.angularVelocity = TempAngularVelocity;
        }

        // The camera is always moved, even when the vehicle has no car script and stays where it
        // is.
        CameraManager.Instance.SeamlessTeleport(MovementAmount);
    }

    public void ToggleBackscreen() {
        SetBackscreenState(!IsBackscreenOpen);
    }

    /// <summary>
    /// Opening the backscreen remembers whether the game was already paused and then pauses.
    /// Closing restores that earlier state. Calls that do not change the state return at once.
    /// </summary>
    public void SetBackscreenState(bool BackscreenState) {
        if (IsBackscreenOpen == BackscreenState) {
            return;
        }

        IsBackscreenOpen = BackscreenState;

        if (IsBackscreenOpen) {
            // Must be read before SetPausedState(true) below. Otherwise it would always be true,
            // and closing would leave the game paused.
            WasPausedBeforeBackscreen = IsPaused;
            SetPausedState(true);
            IAS_Manager.RefreshBanners();
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Backscreen, false);
        } else {
            SetPausedState(WasPausedBeforeBackscreen);
            IAS_Manager.RefreshBanners();
            ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.Backscreen);
        }
    }

    public void TogglePausedState() {
        SetPausedState(!IsPaused);
    }

    /// <summary>
    /// Starts an explosion spread over several frames. The flags choose which groups it damages.
    /// Damage falls off linearly from the centre to Radius.
    /// </summary>
    public void DoExplosionAtPosition(Vector3 Pos, GameObject ExplosionObject, float Radius = 15, float Damage = 5, bool DamagePlayerVehicle = true, bool DamageEnemies = true, bool DamagePlayer = true, bool DamageProps = true, bool DamageAIVehicles = true) {
        StartCoroutine(DoExplosionAtPositionAsync(Pos, ExplosionObject, Radius, Damage, DamagePlayerVehicle, DamageEnemies, DamagePlayer, DamageProps, DamageAIVehicles));
    }

    /// <summary>
    /// Activates the effect, then handles enemies, the on-foot player, the player's vehicle, props
    /// and AI traffic, each in its own frame. Props and traffic also pause every 30 items. Anything
    /// moved out of range between frames is judged by its position when its group is checked.
    /// </summary>
    public IEnumerator DoExplosionAtPositionAsync(Vector3 Pos, GameObject ExplosionObject, float Radius, float Damage, bool DamagePlayerVehicle, bool DamageEnemies, bool DamagePlayer, bool DamageProps, bool DamageAIVehicles) {
        ExplosionObject.SetActive(true);
        yield return null;

        // Enemies are only checked during a mission, and they take the rounded base damage with no
        // distance falloff.
        if (DamageEnemies) {
            if (PoliceMissionManager.Instance.IsInMission) {
                List<GameObject> EnemyInstances = EnemyCharacterManager.Instance.CurrentActiveEnemies;
                for (int I = 0; I < EnemyInstances.Count; I++) {
                    if (Vector3.Distance(EnemyInstances[I].transform.position, Pos) <= Radius) {
                        EnemyInstances[I].GetComponent<EnemyCharacterHandler>().HitEnemy(Mathf.RoundToInt(Damage));
                    }
                }
            }
        }

        yield return null;

        if (DamagePlayer) {
            if (!IsInVehicleMode) {
                Vector3 Position = PlayerHandler.Instance.GetPosition();
                float Distance = Vector3.Distance(Position, Pos);
                if (Distance <= Radius) {
                    // Falloff is 1 - distance/Radius. For example, at distance 6 with radius 15
                    // and damage 5, the multiplier is 0.6 and the player takes 0.6×15×5 = 45.
                    float Multiplier = 1f - (Distance / Radius);
                    PlayerManager.Instance.DamagePlayer(Multiplier * 15f * Damage, false, FuelManager.DamageReasons.Explosion);

                    // Knockback points away from the blast, scaled by the same multiplier.
                    PlayerHandler.Instance.PlayerKnockback((Position - Pos).normalized * Multiplier);
                }
            }
        }

        yield return null;

        if (DamagePlayerVehicle) {
            if (!VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed) {
                Vector3 Position = VehicleManager.Instance.GetActiveVehicle().Container.transform.position;
                float Distance = Vector3.Distance(Position, Pos);
                if (Distance <= Radius) {
                    float Multiplier = 1f - (Distance / Radius);

                    //Calculate damge direction
                    Transform VehicleTransform = VehicleManager.Instance.GetActiveVehicle().Container.transform;
                    // The blast position is converted into the vehicle's local space to find where
                    // the hit came from. Vector3.Angle gives only 0–180.
                    Vector3 HitPoint = VehicleTransform.InverseTransformPoint(Pos);
                    float HitAngle = Vector3.Angle(Vector3.forward, HitPoint);
                    // For hits on the left, the angle is mirrored to 360 minus it, so the result
                    // runs 0–360. For example, a hit from straight left, at 90 degrees, becomes
                    // 270.
                    if (HitPoint.x < 0) {
                        HitAngle -= 360;
                        HitAngle = Mathf.Abs(HitAngle);
                    }

                    VehicleManager.Instance.DamageVehicle(HitAngle, Multiplier, false);
                    // Vehicle damage uses the falloff multiplier. The push is AddExplosionForce
                    // with 100000 × Damage, where Unity applies its own falloff over Radius.
                    VehicleManager.Instance.GetActiveVehicle().SelfRigidbody.AddExplosionForce(100000 * Damage, Pos, Radius);
                }
            }
        }

        yield return null;

        if (DamageProps) {
            // Every prop within Radius receives OnWeaponAttack with a force of 5000 × Damage.
            for (int I = 0; I < UnfreezeManager.Instance.UnfreezeRigidbodies.Length; I++) {
                UnfreezeOnCollision CurObject = UnfreezeManager.Instance.UnfreezeRigidbodies[I];
                float ObjectDistanceFromExplosion = Vector3.Distance(CurObject.transform.position, Pos);

                if (ObjectDistanceFromExplosion <= Radius) {
                    float Multiplier = 1f - (ObjectDistanceFromExplosion / Radius);
                    CurObject.OnWeaponAttack(Pos, 5000 * Damage, Radius);
                }

                // Yields after every 30th prop, at indices 30, 60 and so on, to spread the cost
                // over frames.
                if (I % 30 == 0 && I != 0) {
                    yield return null;
                }
            }
        }

        yield return null;

        if (DamageAIVehicles) {
            List<VehicleTrafficData> AITrafficCarData = TrafficLaneManager.Instance.GetCarData();
            // AI cars take falloff damage × Damage × 2 and an explosion force of 70000 × Damage.
            // The list is read once, so cars added during the yields are not checked.
            for (int I = 0; I < AITrafficCarData.Count; I++) {
                AICarHandler CurCar = AITrafficCarData[I].CarHandler;

                float CarDistFromExplosion = Vector3.Distance(AITrafficCarData[I].CarHandler.transform.position, Pos);
                if (CarDistFromExplosion <= Radius) {
                    float Multiplier = 1f - (CarDistFromExplosion / Radius);
                    CurCar.OnWeaponAttack(Multiplier * Damage * 2);
                    CurCar.SelfRigidbody.AddExplosionForce(70000 * Damage, Pos, Radius);
                }

                if (I % 30 == 0 && I != 0) {
                    yield return null;
                }
            }
        }
    }

    public void ShowMoneyPacks() {
        MoreCoinsScreenManager.Instance.ShowMessage("[b]GET MORE MONEY![/b]\nUSED TO PURCHASE VEHICLES & WEAPONS");
    }

    /// <summary>
    /// The only place that pauses. It stores the current mute state and time scale, mutes, freezes
    /// time and hides the mission prompt. Unpausing restores both stored values and restarts
    /// TimeSincePaused. Repeated calls with the same state are ignored, so the stored values are
    /// never overwritten by paused ones.
    /// </summary>
    public void SetPausedState(bool PauseState) {
        if (IsPaused == PauseState) {
            return;
        }

        IsPaused = PauseState;

        if (PauseState) {
            MutedStateBeforePause = IsMuted;
            TimescaleBeforePause = Time.timeScale;
            SetMutedState(true);
            Time.timeScale = 0;
            PoliceMissionManager.Instance.TempHidePrompt();
        } else {
            SetMutedState(MutedStateBeforePause);
            Time.timeScale = TimescaleBeforePause;
            // Restarting this counter delays the rating prompt for 10 seconds after any unpause.
            TimeSincePaused = 0;
            PoliceMissionManager.Instance.TempUnhidePrompt();
        }
    }

    /// <summary>
    /// Mutes by setting the mixer's exposed MasterVolume parameter to -80 dB, and unmutes by
    /// setting it back to 0 dB. Calls that do not change the state return early.
    /// </summary>
    public void SetMutedState(bool MutedState) {
        if (IsMuted == MutedState) {
            return;
        }

        IsMuted = MutedState;
        MainAudioMixer.SetFloat("MasterVolume", MutedState ? -80f : 0f);
    }

    public void OpenMoreGamesLink() {
        Application.OpenURL(MoreGamesURL);
    }

    /// <summary>
    /// Opens the store page for this app's own package identifier.
    /// </summary>
    public void OpenRateLink() {
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
    }
}
