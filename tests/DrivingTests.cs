/*
 * Exercises driving, fuel, damage, repair, siren and vehicle loss. Tests push state directly, by
 * setting fuel, calling DamageVehicle or sending OnTriggerEnter and OnTriggerExit messages. They
 * then check labels, screens and saved data. Almost every test begins with EnterGame, and several
 * read values back from S.Save after Restart to check that they were kept. SmashFront and
 * DestroyByCrashes build on each other. Car and Damage read the active vehicle on every use, so
 * they follow a vehicle switch.
 */
using EVP;
using UnityEngine;
using Xunit;

public class DrivingTests : GameTest
{
	/// <summary>
	/// Read fresh on each use, so it always gives the vehicle that is active at that moment.
	/// </summary>
	private VehicleData Car
	{
		get { return S.Vehicles.GetActiveVehicle(); }
	}

	/// <summary>
	/// The damage record in the active vehicle's save data, read fresh on each use.
	/// </summary>
	private VehicleStatusData Damage
	{
		get { return S.Vehicles.GetActiveVehicleSaveData().VehicleDamage; }
	}

	/// <summary>
	/// Joins title and body with a bar so that one assert checks both parts of the popup.
	/// </summary>
	private static string Popup()
	{
		return Label("PopupTitle") + "|" + Label("PopupBody");
	}

	// Bumper off, radiator off, then the engine at 1 - 1/1.75.
	private void SmashFront()
	{
		// Each call is a head-on hit (angle 0) of 1.5. After the third, the engine is at about
		// 0.43, which is why later tests assert Engine < 0.5.
		S.Vehicles.DamageVehicle(0f, 1.5f);
		S.Vehicles.DamageVehicle(0f, 1.5f);
		S.Vehicles.DamageVehicle(0f, 1.5f);
	}

	/// <summary>
	/// A further hit of 3 on top of SmashFront destroys the vehicle. One frame runs before callers
	/// check IsDestroyed or wait for the selection screen.
	/// </summary>
	private void DestroyByCrashes()
	{
		SmashFront();
		S.Vehicles.DamageVehicle(0f, 3f);
		S.Frames(1);
	}

	[Fact]
	public void ExitVehiclePutsPlayerAtDoorAndEnterVehicleTakesHimBack()
	{
		EnterGame();
		S.Tap("ExitVehicle");
		Assert.False(S.Game.IsInVehicleMode);
		Assert.True(S.Walker.gameObject.activeSelf);
		Assert.True(S.WalkingUI.activeSelf);
		Assert.False(S.DrivingUI.activeSelf);
		// The walker must stand within 0.01 of the door's ExitTransform, and a stopped car costs
		// no health.
		Assert.True(Vector3.Distance(Car.ExitTransform.position, S.Walker.GetPosition()) < 0.01f);
		Assert.Equal(1f, S.Fuel.RemainingHealth);
		S.Tap("EnterVehicle");
		Assert.True(S.Game.IsInVehicleMode);
		Assert.False(S.Walker.gameObject.activeSelf);
		Assert.True(S.DrivingUI.activeSelf);
	}

	[Fact]
	public void ExitVehicleIsRefusedAtBlockedDoorAndJumpingOutFromSpeedHurts()
	{
		EnterGame();
		// A box collider placed at the exit point must refuse the exit and show the blocked-door
		// message.
		GameObject Wall = new GameObject("Wall");
		Wall.transform.position = Car.ExitTransform.position;
		Wall.AddComponent<BoxCollider>();
		S.Tap("ExitVehicle");
		Assert.True(S.Game.IsInVehicleMode);
		Assert.Equal("Driver door blocked! Cannot get out of vehicle here.", Label("IngameMessage"));

		// Destroy is followed by one frame, so the wall is gone before the next exit attempt.
		Object.Destroy(Wall);
		S.Frames(1);
		S.Press("Accelerator", true);
		S.Wait(0.5f);
		S.Press("Accelerator", false);
		// After half a second of throttle the speed is 5 to 12.5, and getting out at that speed
		// costs no health.
		Assert.InRange(S.Vehicles.GetSpeed(), 5f, 12.5f);
		S.Tap("ExitVehicle");
		Assert.False(S.Game.IsInVehicleMode);
		Assert.Equal(1f, S.Fuel.RemainingHealth);

		S.Tap("EnterVehicle");
		S.Press("Accelerator", true);
		S.Wait(3f);
		S.Press("Accelerator", false);
		float Mph = S.Vehicles.GetSpeed();
		Assert.True(Mph > 30f);
		S.Tap("ExitVehicle");
		// Health after jumping out is 1 - Mph/2000; at 40 mph that gives 0.98. The same value must
		// come back from saved analytics after Restart.
		Assert.Equal(1f - Mph / 2000f, S.Fuel.RemainingHealth, 3);
		Restart();
		Assert.Equal(1f - Mph / 2000f, S.Save.PlayerAnalytics.PlayerHealth, 3);
	}

	[Fact]
	public void BulletColliderTakesTheBodyOfAVehicleSwitchedToWhileItWasOff()
	{
		EnterGame();
		// Vehicle 1 is switched to and the bullet collider is turned off, then on. The collider
		// must then carry vehicle 1's body mesh.
		S.Vehicles.OnVehicleChanged(1, false, false);
		S.Vehicles.SetBulletCollider(false);
		S.Vehicles.SetBulletCollider(true);
		Assert.Same(S.Vehicles.Vehicles[1].VehicleBodyRenderer.GetComponent<MeshFilter>().sharedMesh, S.Vehicles.VehicleBulletCollider.sharedMesh);
		// Guards against Assert.Same passing only because both meshes are null.
		Assert.NotNull(S.Vehicles.VehicleBulletCollider.sharedMesh);
	}

	[Fact]
	public void VehicleDestroyedWhileOnFootCannotBeEntered()
	{
		EnterGame();
		S.Tap("ExitVehicle");
		DestroyByCrashes();
		Assert.True(S.Save.PlayerVehicleData[0].IsDestroyed);
		// With the vehicle destroyed, the return button hides, the selection button shows, and
		// SetVehicleMode(true) is refused.
		Assert.False(S.Vehicles.WalkingReturnToVehicleButton.activeSelf);
		Assert.True(S.Vehicles.WalkingReturnToVehicleSelectionButton.activeInHierarchy);
		S.Game.SetVehicleMode(true);
		Assert.False(S.Game.IsInVehicleMode);
		S.Wait(6.5f);
		Assert.True(S.Screens.IsIngame());
	}

	[Fact]
	public void AcceleratorDrivesTheCarUpToTopSpeedCountingMilesAndFuelAndItRollsToAStopWhenLetGo()
	{
		EnterGame();
		S.Press("Accelerator", true);
		S.Wait(8f);
		// After 8 seconds of throttle the speed is at top, the distance shows 0.10mi, and the fuel
		// is just below full.
		Assert.Equal("75 mph", Label("Speedometer"));
		Assert.Equal("0.10mi", Label("DriveDistance"));
		Assert.InRange(S.Fuel.RemainingFuel, 0.985f, 0.995f);
		S.Press("Accelerator", false);
		S.Wait(15f);
		Assert.Equal("0 mph", Label("Speedometer"));
		// Coasting 15 seconds must bring the car to 0 mph beyond z 400.
		Assert.True(Car.Container.transform.position.z > 400f);
		float Miles = S.Vehicles.TotalDriveDistance;
		Restart();
		// After Restart the miles belong to vehicle 0 only, and vehicle 1 stays at 0.
		Assert.Equal(Miles, S.Save.PlayerVehicleData[0].MilesDriven, 3);
		Assert.Equal(0f, S.Save.PlayerVehicleData[1].MilesDriven);
		Assert.Equal(Miles, S.Vehicles.TotalDriveDistance, 3);
	}

	[Fact]
	public void FuelDrainsWhileDrivingAndEmptyTankStopsTheGameUntilRefuelled()
	{
		EnterGame();
		S.Press("Accelerator", true);
		S.Wait(3f);
		Assert.InRange(S.Fuel.RemainingFuel, 0.99f, 0.999f);
		// Starting from 0.002, fuel must reach exactly 0 within 2 seconds and then hold there. The
		// out-of-fuel screen replaces the in-game screen, and play pauses.
		S.Fuel.RemainingFuel = 0.002f;
		S.Wait(2f);
		Assert.Equal(0f, S.Fuel.RemainingFuel);
		Assert.True(S.Screens.IsScreenActive(ScreenManager.ScreenType.OutOfFuel));
		Assert.False(S.Screens.IsScreenActive(ScreenManager.ScreenType.Ingame));
		Assert.True(S.Game.IsPaused);

		// Refuel fills to exactly 1, unpauses and returns to the in-game screen.
		S.Tap("DoRefuel");
		Assert.True(S.Screens.IsIngame());
		Assert.False(S.Game.IsPaused);
		Assert.Equal(1f, S.Fuel.RemainingFuel);
		Assert.Equal("Your vehicle has been refueled!", Label("IngameMessage"));
	}

	[Fact]
	public void FuelGaugeShowsTheFuelLeftAndTheRefill()
	{
		EnterGame();
		Assert.Equal("100%", Label("FuelLevel"));
		S.Fuel.RemainingFuel = 0.25f;
		// One frame must pass before the gauge shows a value set directly. The refuel tap updates
		// the gauge with no frame in between.
		S.Frames(1);
		Assert.Equal("25%", Label("FuelLevel"));
		S.Tap("DoRefuel");
		Assert.Equal("100%", Label("FuelLevel"));
	}

	[Fact]
	public void FuelDoesNotDrainOnceAnythingWasBought()
	{
		EnterGame();
		// After a completed purchase and its popup, 3 seconds of driving must cover distance while
		// the fuel stays at exactly 1.
		IAB_Manager.CompletePurchaseForTest("coinpack1_activeprice");
		S.Tap("PopupMessageYesButton");
		Assert.False(S.Game.IsPaused);
		S.Press("Accelerator", true);
		S.Wait(3f);
		Assert.True(S.Vehicles.TotalDriveDistance > 0.01f);
		Assert.Equal(1f, S.Fuel.RemainingFuel);
	}

	[Fact]
	public void RefuelIsRefusedAtNinetyFivePercentAndOnFootWhileFuelPickupRefuels()
	{
		EnterGame();
		S.Fuel.RemainingFuel = 0.95f;
		// At 0.95 the refuel is refused and the level stays unchanged.
		S.Tap("DoRefuel");
		Assert.Equal("Your vehicle's fuel is already full!", Label("IngameMessage"));
		Assert.Equal(0.95f, S.Fuel.RemainingFuel);

		S.Fuel.RemainingFuel = 0.5f;
		// A wheel collider entering the fuel trigger refuels fully; the walker's collider is
		// refused.
		Scene.Find("Fuel").SendMessage("OnTriggerEnter", Car.Container.GetComponentInChildren<WheelCollider>());
		Assert.Equal(1f, S.Fuel.RemainingFuel);
		Assert.Equal("Your vehicle has been refueled!", Label("IngameMessage"));

		S.Tap("ExitVehicle");
		S.Fuel.RemainingFuel = 0.5f;
		Scene.Find("Fuel").SendMessage("OnTriggerEnter", S.Walker.GetComponent<Collider>());
		Assert.Equal("You must be in your vehicle to refuel!", Label("IngameMessage"));
		Assert.Equal(0.5f, S.Fuel.RemainingFuel);
	}

	[Fact]
	public void CollisionDamageIsSplitByAngleIgnoresRepeatsForASecondAndIsSaved()
	{
		EnterGame();
		S.Press("Accelerator", true);
		S.Wait(1f);
		// Two hits of 0.3 inside one second count once, so the bumper drops only to 0.8. The hit
		// after 1.1 seconds takes it to 0.6, and the engine stays untouched.
		S.Vehicles.DamageVehicle(0f, 0.3f, true);
		S.Vehicles.DamageVehicle(0f, 0.3f, true);
		Assert.Equal(0.8f, Damage.FrontBumper, 3);
		S.Wait(1.1f);
		S.Vehicles.DamageVehicle(0f, 0.3f, true);
		Assert.Equal(0.6f, Damage.FrontBumper, 3);
		Assert.Equal(1f, Damage.Engine);
		// The bumper icon's green channel follows the bumper value (0.6), and its blue channel is
		// 0.
		Color Icon = S.Vehicles.VehicleStatusUI.FrontBumper.color;
		Assert.Equal(0.6f, Icon.g, 3);
		Assert.Equal(0f, Icon.b, 3);

		// A hit at -90 damages only the left door.
		S.Vehicles.DamageVehicle(-90f, 0.3f);
		Assert.Equal(0.8f, Damage.LeftDoor, 3);
		Assert.Equal(1f, Damage.RightDoor);
		Restart();
		// Both values must come back unchanged from saved data after Restart.
		VehicleStatusData Saved = S.Save.PlayerVehicleData[0].VehicleDamage;
		Assert.Equal(0.6f, Saved.FrontBumper, 3);
		Assert.Equal(0.8f, Saved.LeftDoor, 3);
	}

	[Fact]
	public void AvoidHittingCarsAlertShowsAtMostOnceInTwentySeconds()
	{
		EnterGame();
		// The first collision shows the alert, which is hidden again by 5.5 seconds. A collision
		// at 15.5 seconds shows nothing, and one at 26 seconds shows it again, so the gap lies
		// between those two times.
		S.Vehicles.PlayerCollisionRegistered();
		Assert.True(S.Vehicles.AngryComment.activeSelf);
		Assert.Equal("[b]Alert![/b]\n[sup][c]Avoid hitting cars![/c][/sup]", Label("AngryCommentLabel"));
		S.Wait(5.5f);
		Assert.False(S.Vehicles.AngryComment.activeSelf);
		S.Wait(10f);
		S.Vehicles.PlayerCollisionRegistered();
		Assert.False(S.Vehicles.AngryComment.activeSelf);
		S.Wait(10.5f);
		S.Vehicles.PlayerCollisionRegistered();
		Assert.True(S.Vehicles.AngryComment.activeSelf);
	}

	[Fact]
	public void OverheatingEngineWithBrokenRadiatorShowsTipAndLosesHealth()
	{
		EnterGame();
		// SmashFront breaks the radiator. After 25 seconds of throttle the engine reaches 100
		// degrees, the tip and warning tween appear, the engine loses health and the hint flag is
		// saved.
		SmashFront();
		float EngineBefore = Damage.Engine;
		S.Press("Accelerator", true);
		S.Wait(25f);
		Assert.True(Damage.EngineTemperature >= 100f);
		Assert.StartsWith("Tip: [c]The engine is overheating![/c]", Label("IngameMessage"));
		Assert.True(S.Vehicles.VehicleStatusUI.TemperatureWarningTween.enabled);
		Assert.True(Damage.Engine < EngineBefore);
		Assert.True(S.Save.PlayerAnalytics.HasHadEngineTemperatureHint);

		S.Press("Accelerator", false);
		// Braking 4 seconds then idling 5 seconds must cool the engine enough to stop the warning
		// tween.
		S.Press("Brake", true);
		S.Wait(4f);
		S.Press("Brake", false);
		S.Wait(5f);
		Assert.False(S.Vehicles.VehicleStatusUI.TemperatureWarningTween.enabled);
	}

	[Fact]
	public void BurningEngineExplodesIsSavedDestroyedAndVehicleSelectionOpensSixSecondsLater()
	{
		EnterGame();
		SmashFront();
		// A fourth hit of 1.5 sets the engine burning after two frames, but the vehicle is not yet
		// marked destroyed.
		S.Vehicles.DamageVehicle(0f, 1.5f);
		S.Frames(2);
		Assert.True(Car.CarScript.SelfVehicleAudio.BurningSound.isPlaying);
		Assert.False(S.Save.PlayerVehicleData[0].IsDestroyed);
		S.Wait(11f);
		Assert.True(S.Save.PlayerVehicleData[0].IsDestroyed);
		Assert.Equal("Burnt", Car.VehicleBodyRenderer.materials[0].name);
		Assert.Equal("Tip: Different vehicles have different armor ratings allowing them to take more damage!", Label("IngameMessage"));
		// The selection screen is absent 5 seconds after the destroy check and present 1 second
		// later, with play paused.
		S.Wait(5f);
		Assert.False(S.Screens.IsScreenActive(ScreenManager.ScreenType.BikeSelect));
		S.Wait(1f);
		Assert.True(S.Screens.IsScreenActive(ScreenManager.ScreenType.BikeSelect));
		Assert.True(S.Game.IsPaused);
		Restart();
		Assert.True(S.Save.PlayerVehicleData[0].IsDestroyed);
	}

	[Fact]
	public void WaterHydrolocksTheEngineWhichRecoversOnlyIfLeftInTime()
	{
		EnterGame();
		GameObject Lake = new GameObject("Lake");
		// A trigger box on the Water layer stands for a lake, entered and left through sent
		// messages.
		Lake.layer = LayerMask.NameToLayer("Water");
		BoxCollider Water = Lake.AddComponent<BoxCollider>();
		Water.isTrigger = true;
		Car.Container.SendMessage("OnTriggerEnter", Water);
		S.Wait(1f);
		Assert.Equal("Vehicle hydrolocking! (25%)\n[c]Exit the water immediately![/c]", Label("IngameMessage"));
		// Leaving after 1 second must bring Hyrolock back to 0 within 1.5 seconds.
		Car.Container.SendMessage("OnTriggerExit", Water);
		S.Wait(1.5f);
		Assert.Equal(0f, Damage.Hyrolock);

		// Staying in for 4.5 seconds destroys the engine, and the selection screen follows within
		// 6 seconds.
		Car.Container.SendMessage("OnTriggerEnter", Water);
		S.Wait(4.5f);
		Assert.Equal("Vehicle hydrolocked!\n[c]Engine destroyed by water![/c]", Label("IngameMessage"));
		Assert.True(S.Save.PlayerVehicleData[0].IsDestroyed);
		S.Wait(6f);
		Assert.True(S.Screens.IsScreenActive(ScreenManager.ScreenType.BikeSelect));
	}

	[Fact]
	public void SirenButtonCyclesStingerWailYelpOff()
	{
		EnterGame();
		VehicleAudio Audio = Car.CarScript.SelfVehicleAudio;
		UIWidget Button = Scene.Find("ToggleSiren").GetComponent<UIWidget>();
		// Each tap steps stinger, wail, yelp, off. Only the current siren plays. SirenBlue exists
		// while any mode is on, and the button's alpha is 1 while on and 0.75 when off.
		S.Tap("ToggleSiren");
		Assert.Equal("Siren set to stinger mode", Label("IngameMessage"));
		Assert.True(Audio.StingerSiren.isPlaying);
		Assert.NotNull(Scene.Find("SirenBlue"));
		Assert.Equal(1f, Button.alpha);
		S.Tap("ToggleSiren");
		Assert.Equal("Siren set to wail mode", Label("IngameMessage"));
		Assert.True(Audio.WailSiren.isPlaying);
		Assert.False(Audio.StingerSiren.isPlaying);
		S.Tap("ToggleSiren");
		Assert.Equal("Siren set to yelp mode", Label("IngameMessage"));
		Assert.True(Audio.YelpSiren.isPlaying);
		Assert.False(Audio.WailSiren.isPlaying);
		S.Tap("ToggleSiren");
		Assert.Equal("Police siren disabled", Label("IngameMessage"));
		Assert.False(Audio.YelpSiren.isPlaying);
		Assert.Null(Scene.Find("SirenBlue"));
		Assert.Equal(0.75f, Button.alpha);
	}

	[Fact]
	public void SirenButtonOnVehicleWithoutSirenSaysSo()
	{
		EnterGame();
		// With no stinger clip the tap gives the no-siren popup, the siren stays off and the
		// button keeps alpha 0.75.
		Car.CarScript.SelfVehicleAudio.StingerSiren = null;
		S.Tap("ToggleSiren");
		Assert.Equal("Vehicle does not have a siren attached!|This vehicle does not have a siren!", Popup());
		Assert.False(S.Vehicles.IsActiveVehicleSirenOn());
		Assert.Equal(0.75f, Scene.Find("ToggleSiren").GetComponent<UIWidget>().alpha);
	}

	[Fact]
	public void RepairButtonChargesByEngineDamageAndResetsTheVehicle()
	{
		EnterGame();
		// The repair button is absent until there is damage and appears after one frame.
		Assert.Null(Scene.Find("IngameVehicleRepair"));
		SmashFront();
		S.Frames(1);
		S.Tap("IngameVehicleRepair");
		Assert.True(S.Game.IsPaused);
		Assert.Equal("Repair Vehicle?|Would you like to repair this vehicle for [b]190 money[/b]?", Popup());
		S.Tap("PopupMessageYesButton");
		// Cash 500 less the 190 repair gives 310, and the bumper, engine and saved radiator all
		// return to 1.
		Assert.Equal(310, S.Player.GetPlayerCash());
		Assert.False(S.Game.IsPaused);
		Assert.Equal(1f, Damage.Engine);
		Assert.Equal(1f, Damage.FrontBumper);
		Assert.Null(Scene.Find("IngameVehicleRepair"));
		Restart();
		Assert.Equal(1f, S.Save.PlayerVehicleData[0].VehicleDamage.Radiator);
	}

	[Fact]
	public void RepairButtonTooPoorOffersMoreMoneyAndRepairsNothing()
	{
		EnterGame();
		// Cash 500 - 400 = 100 is under the 190 cost, so Yes leads to the coins screen with
		// nothing charged or repaired.
		S.Player.AdjustPlayerCash(-400);
		SmashFront();
		S.Frames(1);
		S.Tap("IngameVehicleRepair");
		Assert.Equal("Not Enough Money!|Sorry but you don't have enough to repair your vehicle right now! (190 money needed!)", Popup());
		S.Tap("PopupMessageYesButton");
		Assert.True(S.Screens.IsScreenActive(ScreenManager.ScreenType.MoreCoins));
		Assert.Equal(100, S.Player.GetPlayerCash());
		Assert.True(Damage.Engine < 0.5f);
	}

	[Fact]
	public void WrenchPickupsRepairFreeOrForPayOnlyInTheVehicle()
	{
		EnterGame();
		Collider Wheel = Car.Container.GetComponentInChildren<WheelCollider>();
		S.Player.AdjustPlayerCash(-400);
		SmashFront();
		// The paid wrench refuses at 100 cash; after +400 it charges 190, leaving 310.
		Scene.Find("Wrench_paid").SendMessage("OnTriggerEnter", Wheel);
		Assert.Equal("You don't have enough money to repair your vehicle!\nYou need [FFFF00]190 money[-] to repair the current damage!", Label("IngameMessage"));
		Assert.True(Damage.Engine < 0.5f);
		S.Player.AdjustPlayerCash(400);
		Scene.Find("Wrench_paid").SendMessage("OnTriggerEnter", Wheel);
		Assert.Equal("Vehicle repaired!\nYou were charged [FFFF00]190 money[-] for the repair.", Label("IngameMessage"));
		Assert.Equal(310, S.Player.GetPlayerCash());
		Assert.Equal(1f, Damage.Engine);

		SmashFront();
		// The free wrench repairs without charging.
		Scene.Find("Wrench_free").SendMessage("OnTriggerEnter", Wheel);
		Assert.Equal("Vehicle repaired!\n(Repairs at the station are free)", Label("IngameMessage"));
		Assert.Equal(310, S.Player.GetPlayerCash());
		Assert.Equal(1f, Damage.Engine);

		SmashFront();
		S.Tap("ExitVehicle");
		// On foot, the free wrench refuses and the damage stays.
		Scene.Find("Wrench_free").SendMessage("OnTriggerEnter", S.Walker.GetComponent<Collider>());
		Assert.Equal("You must be in your vehicle to have it repaired!", Label("IngameMessage"));
		Assert.True(Damage.Engine < 0.5f);
	}

	[Fact]
	public void DestroyedVehicleEnteredStraightFromTheMenuLeavesThePlayerWalkingAtTheHospital()
	{
		EnterGame();
		DestroyByCrashes();
		S.Wait(6.5f);
		S.Tap("CloseBikeSelect");
		// The loop runs twice with Restart at its end, so the walking-at-hospital start is checked
		// both before and after a reload.
		for (int Run = 0; Run < 2; Run++)
		{
			S.Tap("StartGameMap2");
			S.Wait(6f);
			Assert.True(S.Screens.IsIngame());
			Assert.False(S.Game.IsInVehicleMode);
			Assert.True(S.WalkingUI.activeSelf && S.Walker.gameObject.activeSelf && !S.DrivingUI.activeSelf);
			Assert.Equal(CameraManager.CameraMode.IngameWalking, S.Cameras.CurrentCameraMode);
			Assert.True(Vector3.Distance(S.Game.SpawnPositions[0].HospitalPlayerSpawnTransform.position, S.Walker.GetPosition()) < 0.01f);
			Restart();
		}
	}

	[Fact]
	public void SelectingDestroyedVehicleRepairsItForItsCostAndPlaysFromHospital()
	{
		EnterGame();
		DestroyByCrashes();
		S.Wait(6.5f);
		S.Tap("SelectBike");
		// The repair costs 500, taking cash from 500 to 0. Play then starts on foot while the
		// car's container stays active.
		Assert.Equal("Vehicle Destroyed!|Would you like to repair this vehicle for [b]500 money[/b]?", Popup());
		S.Tap("PopupMessageYesButton");
		Assert.False(S.Save.PlayerVehicleData[0].IsDestroyed);
		Assert.Equal(0, S.Player.GetPlayerCash());
		S.Wait(6f);
		Assert.True(S.Screens.IsIngame());
		Assert.False(S.Game.IsPaused);
		Assert.False(S.Game.IsInVehicleMode);
		Assert.True(Car.Container.activeSelf);
	}

	[Fact]
	public void SelectingDestroyedVehicleAfterARestartWhenTooPoorRepairsItFree()
	{
		EnterGame();
		S.Player.AdjustPlayerCash(-400);
		DestroyByCrashes();
		Restart();
		S.Tap("StartGameMap1");
		S.Tap("SelectBike");
		// After Restart with 100 cash, selecting the destroyed vehicle repairs it free and leaves
		// the cash at 100.
		Assert.Equal("Vehicle Destroyed!|Looks like you're low on money so we've repaired your vehicle free of charge!", Popup());
		S.Tap("PopupMessageYesButton");
		Assert.False(S.Save.PlayerVehicleData[0].IsDestroyed);
		Assert.Equal(100, S.Player.GetPlayerCash());
		S.Wait(6f);
		Assert.True(S.Screens.IsIngame());
	}

	[Fact]
	public void RespawnVehicleAsksFirstThenPutsTheVehicleBackAtTheStation()
	{
		EnterGame();
		Vector3 Station = Car.Container.transform.position;
		Car.Container.transform.position = new Vector3(120f, 3f, 40f);
		S.Tap("FlipVehicle");
		Assert.Equal("Respawn Vehicle?|Are you sure you want to respawn your vehicle? You will be taken back to the police station.", Popup());
		// The vehicle must not move until the popup is answered.
		Assert.Equal(new Vector3(120f, 3f, 40f), Car.Container.transform.position);
		S.Tap("PopupMessageYesButton");
		S.Wait(6f);
		Assert.True(S.Screens.IsIngame());
		Assert.True(S.Game.IsInVehicleMode);
		// After Yes and 6 seconds the car is back at its recorded station position, with the
		// player driving.
		Assert.Equal(Station, Car.Container.transform.position);
	}

	[Fact]
	public void StuckHintShowsOnceAfterThreeSecondsWithNoDriveWheelGrounded()
	{
		EnterGame();
		Wheel[] Wheels = Car.CarScript.SelfVehicleController.wheels;
		foreach (Wheel W in Wheels)
		{
			// Only the drive wheels are grounded, and 3.5 seconds of this must not count as stuck.
			W.wheelCollider.isGrounded = W.drive;
		}
		S.Wait(3.5f);
		Assert.False(S.Tweens.IsTweenGroupActive("ResetVehicle"));

		foreach (Wheel W in Wheels)
		{
			W.wheelCollider.isGrounded = false;
		}
		// With no wheel grounded there is no hint at 2.5 seconds and a hint by 3.5 seconds, and
		// the hint flag is saved.
		S.Wait(2.5f);
		Assert.False(S.Tweens.IsTweenGroupActive("ResetVehicle"));
		S.Wait(1f);
		Assert.True(S.Tweens.IsTweenGroupActive("ResetVehicle"));
		Assert.Equal("Stuck? Tap the reset vehicle button to respawn!\n[c]Resetting will fail any active jobs!", Label("IngameMessage"));
		Assert.True(S.Save.PlayerAnalytics.HasHadResetVehicleHint);

		foreach (Wheel W in Wheels)
		{
			W.wheelCollider.isGrounded = true;
		}
		S.Wait(5f);
		// Grounding all wheels for 5 seconds ends the tween.
		Assert.False(S.Tweens.IsTweenGroupActive("ResetVehicle"));
		foreach (Wheel W in Wheels)
		{
			W.wheelCollider.isGrounded = false;
		}
		S.Wait(3.5f);
		// Getting stuck again restarts the tween but shows no message, since the hint is given
		// only once.
		Assert.True(S.Tweens.IsTweenGroupActive("ResetVehicle"));
		Assert.Null(Scene.Find("IngameMessage"));
	}
}
