/*
 * Follows the player from the menu into a level through vehicle selection, loading and the control
 * choice. It also checks the selection screen's browsing, buying and closing, interstitial timing,
 * the touch pedals and turn buttons, the steering wheel and camera angles. QuitToMenu, Drag and
 * Axis wrap repeated input steps: leaving through the pause menu, a one-step drag on the selection
 * area, and reading a touch axis. Tests check screen visibility through Shown and also read
 * labels, the save and PlayerPrefs, using Restart to see what persists.
 */
using UnityEngine;
using Xunit;
using ST = ScreenManager.ScreenType;

public class VehicleSelectTests : GameTest
{
	/// <summary>
	/// Pauses, picks the main menu and confirms the leave popup.
	/// </summary>
	private void QuitToMenu()
	{
		S.Tap("PauseGame");
		S.Tap("GoMainMenu");
		S.Tap("PopupMessageYesButton");
	}

	/// <summary>
	/// Camera of the selection scene; its x position follows the vehicle in view.
	/// </summary>
	private static Transform SelectCamera()
	{
		return BikeSelectionHandler.Instance.CameraTransform;
	}

	/// <summary>
	/// Starts a drag on the selection area and moves it once by DeltaX. The drag stays open until
	/// the caller sends OnDragEnd.
	/// </summary>
	private static void Drag(float DeltaX)
	{
		GameObject Area = Scene.Find("BikeSelectDragArea");
		Area.SendMessage("OnDragStart");
		Area.SendMessage("OnDrag", new Vector2(DeltaX, 0f));
	}

	private float Axis(string Name)
	{
		return S.Inputs.GetAxis(Name);
	}

	[Fact]
	public void EnterLevelGoesThroughSelectionAndLoadingToDrivingAtStation()
	{
		S.Tap("StartGameMap1");
		Assert.True(Shown(ST.BikeSelect));
		S.Tap("SelectBike");
		// Selecting shows loading. After 6 s the control choice appears before the game does.
		Assert.True(Shown(ST.Loading));
		Assert.False(Shown(ST.Ingame));
		S.Wait(6);
		Assert.False(Shown(ST.Loading));
		Assert.True(Shown(ST.ControlSelectAdvanced));
		Assert.False(Shown(ST.Ingame));
		S.Tap("SelectJoystickControls");
		Assert.True(Shown(ST.Ingame));
		Assert.False(Shown(ST.ControlSelectAdvanced));
		Assert.True(S.Save.PlayerAnalytics.HasSelectedControls);
		VehicleData Car = S.Vehicles.GetActiveVehicle();
		// The first vehicle is active and placed at the origin, and the player starts in it.
		Assert.Same(S.Vehicles.Vehicles[0], Car);
		Assert.True(Car.Container.activeSelf);
		Assert.Equal(Vector3.zero, Car.Container.transform.position);
		Assert.True(S.Game.IsInVehicleMode);
	}

	[Fact]
	public void EnterLevelShowsInterstitialOnlyAfterFirstEntryAndTwoMinutes()
	{
		S.Fuel.RemainingFuel = 0.05f;
		EnterGame();
		// The first entry shows no interstitial, so the low fuel is left as it was.
		Assert.Equal(0.05f, S.Fuel.RemainingFuel);

		// The second entry shows one, which tops the tank up to the minimum
		QuitToMenu();
		S.Tap("StartGameMap2");
		S.Wait(6);
		// The second entry shows one, counted once.
		Assert.Equal(S.Fuel.MinFuel, S.Fuel.RemainingFuel);
		Assert.Equal(1, S.Game.AnalyticsTotalInterstitialImpressions);

		S.Fuel.RemainingFuel = 0.05f;
		QuitToMenu();
		S.Tap("StartGameMap2");
		// Entering again straight away skips the selection screen and shows no advert, so fuel
		// stays at 0.05.
		Assert.True(Shown(ST.Loading));
		Assert.False(Shown(ST.BikeSelect));
		S.Wait(6);
		Assert.True(Shown(ST.Ingame));
		Assert.True(S.Vehicles.GetActiveVehicle().Container.activeSelf);
		Assert.Equal(0.05f, S.Fuel.RemainingFuel);

		QuitToMenu();
		// After two minutes in the menu the next entry shows one again and tops up fuel. Quitting
		// logs the total of 2.
		S.Wait(120);
		S.Tap("StartGameMap2");
		S.Wait(6);
		Assert.True(Shown(ST.Ingame));
		Assert.Equal(S.Fuel.MinFuel, S.Fuel.RemainingFuel);
		S.Quit();
		Assert.Contains(S.Analytics.Logged, Line => Line.Contains("2 Interstitial Impressions"));
	}

	[Fact]
	public void BrowseSelectionClampsButtonsAndDragsAtBothEnds()
	{
		S.Tap("StartGameMap1");
		S.Tap("BikeSelectLeft");
		// Left at the first vehicle does nothing.
		Assert.Equal(0, S.BikeSelection.ActiveSelectedID);
		Assert.StartsWith("Patrol Car", Label("BikeName"));

		// Dragging right overshoots to −0.25, and releasing springs back to 0 with the first
		// vehicle still selected.
		Drag(900f);
		S.Frames(60);
		Assert.Equal(-0.25f, SelectCamera().position.x, 3);
		Scene.Find("BikeSelectDragArea").SendMessage("OnDragEnd");
		S.Frames(60);
		Assert.Equal(0, S.BikeSelection.ActiveSelectedID);
		Assert.Equal(0f, SelectCamera().position.x, 3);

		// A 300-unit drag to the left is enough to move to vehicle 1, which is locked and priced
		// at 2,500.
		Drag(-300f);
		Scene.Find("BikeSelectDragArea").SendMessage("OnDragEnd");
		S.Frames(60);
		Assert.Equal(1, S.BikeSelection.ActiveSelectedID);
		Assert.StartsWith("Interceptor", Label("BikeName"));
		Assert.Equal("Unlock for [FFFF00]2,500[-] :money_icon:", Label("BikePrice"));

		// Right at the last vehicle does nothing. A long left drag overshoots to 1.25 and snaps
		// back to 1. The camera's x sits at the selected id, and overscroll reaches a quarter past
		// either end.
		S.Tap("BikeSelectRight");
		Assert.Equal(1, S.BikeSelection.ActiveSelectedID);
		Drag(-900f);
		S.Frames(60);
		Assert.Equal(1.25f, SelectCamera().position.x, 3);
		Scene.Find("BikeSelectDragArea").SendMessage("OnDragEnd");
		S.Frames(60);
		Assert.Equal(1, S.BikeSelection.ActiveSelectedID);
		Assert.Equal(1f, SelectCamera().position.x, 3);
	}

	[Fact]
	public void BrowseSelectionInGameAsksFirstAndCloseReturnsToGameOrMenu()
	{
		S.Tap("StartGameMap1");
		// Opened from the menu, closing returns to the menu.
		S.Tap("CloseBikeSelect");
		Assert.True(Shown(ST.Menu));
		Assert.False(Shown(ST.BikeSelect));

		EnterGame();
		// In game, the selection first asks for confirmation, warning of a respawn at the station,
		// and the game stays shown until Yes.
		S.Tap("ShowBikeSelect");
		Assert.Equal("Change Vehicle?", Label("PopupTitle"));
		Assert.Contains("You will respawn back at the police station.", Label("PopupBody"));
		Assert.True(Shown(ST.Ingame));
		S.Tap("PopupMessageYesButton");
		Assert.True(Shown(ST.BikeSelect));
		// Yes hides the car. Closing reloads into the game with the car shown again.
		Assert.False(S.Vehicles.GetActiveVehicle().Container.activeSelf);
		S.Tap("CloseBikeSelect");
		Assert.True(Shown(ST.Loading));
		S.Wait(6);
		Assert.True(Shown(ST.Ingame));
		Assert.True(S.Vehicles.GetActiveVehicle().Container.activeSelf);

		S.Tap("ShowBikeSelect");
		S.Tap("PopupMessageYesButton");
		// If the active vehicle is saved as destroyed, closing goes to the menu instead.
		S.Save.PlayerVehicleData[0].IsDestroyed = true;
		S.Tap("CloseBikeSelect");
		S.Wait(6);
		Assert.True(Shown(ST.Menu));
		Assert.False(Shown(ST.Ingame));
	}

	[Fact]
	public void MoreVehiclesHintIsNotShownOnceTheSelectionWasOpened()
	{
		// Opening the selection once before Restart is enough. After that, the 5000 cash and 720 s
		// of play that bring up the more-vehicles popup bring nothing.
		S.Tap("StartGameMap1");
		Restart();
		S.Tap("StartGameMap2");
		S.Wait(6);
		S.Player.AdjustPlayerCash(5000);
		S.Save.PlayerAnalytics.TotalIngamePlayTime = 720f;
		S.Wait(1);
		Assert.False(S.Popup.Container.activeSelf);
	}

	[Fact]
	public void BuyVehicleWithGameMoneyUnlocksItTakesCashAndIsSaved()
	{
		// 2000 more makes 2500, exactly the Interceptor's price, so buying leaves 0.
		S.Player.AdjustPlayerCash(2000);
		S.Tap("StartGameMap1");
		S.Tap("BikeSelectRight");
		S.Tap("SelectBike");
		Assert.Equal("Purchase vehicle?", Label("PopupTitle"));
		Assert.Equal("Do you want to purchase the [b]Interceptor[/b] for 2,500?", Label("PopupBody"));
		S.Tap("PopupMessageYesButton");
		Assert.Equal("Vehicle Purchase Successful!", Label("PopupTitle"));
		Assert.Equal(0, S.Player.GetPlayerCash());
		Assert.Equal("Play!", Label("BikePrice"));
		S.Tap("PopupMessageYesButton");

		Restart();
		Assert.Equal(0, S.Player.GetPlayerCash());
		// The purchase is saved, and the bought vehicle can then be selected and becomes the
		// active one in game.
		Assert.True(S.Save.PlayerVehicleData[1].VehiclePurchased);
		S.Tap("StartGameMap1");
		S.Tap("BikeSelectRight");
		Assert.Equal("Play!", Label("BikePrice"));
		S.Tap("SelectBike");
		S.Wait(6);
		S.Tap("SelectJoystickControls");
		Assert.True(Shown(ST.Ingame));
		Assert.Equal(1, S.Vehicles.ActiveVehicleId);
		Assert.True(S.Vehicles.Vehicles[1].Container.activeSelf);
	}

	[Fact]
	public void BuyVehicleIsCountedInTheSelectionAnalytics()
	{
		S.Player.AdjustPlayerCash(2000);
		S.Tap("StartGameMap1");
		S.Tap("BikeSelectRight");
		S.Tap("SelectBike");
		// The two Yes taps confirm the purchase and dismiss the success popup. Selecting then
		// equips the vehicle and logs one browse, one attempt and one success for id 1.
		Yes();
		Yes();
		S.Tap("SelectBike");
		Assert.Contains("Event: Vehicle Selection General | BROWSED[1] EQUIPPED_ID[1] PURCHASE_ATTEMPTS[1] SUCCESSFUL_PURCHASES[1] |  | 0", S.Analytics.Logged);
	}

	[Fact]
	public void BuyVehicleTooPoorOpensMoreMoneyAndCancelKeepsItLocked()
	{
		S.Tap("StartGameMap1");
		S.Tap("BikeSelectRight");
		// With 500 cash, the tap opens the more-money screen over the selection showing 2,000 more
		// needed, and no popup.
		S.Tap("SelectBike");
		Assert.True(Shown(ST.MoreCoins));
		Assert.True(Shown(ST.BikeSelect));
		Assert.Equal("[b]NOT ENOUGH MONEY TO PURCHASE[/b]\nINTERCEPTOR [b][FFAA00](NEED 2,000 MORE)[-][/b]", Label("MoreCoinsMessage"));
		Assert.False(S.Popup.Container.activeSelf);
		S.Tap("CoinScreenClose");

		S.Player.AdjustPlayerCash(2000);
		S.Tap("SelectBike");
		Assert.Equal("Purchase vehicle?", Label("PopupTitle"));
		// Declining keeps the cash, leaves the vehicle locked and keeps the selection open.
		S.Tap("PopupMessageNoButton");
		Assert.Equal(2500, S.Player.GetPlayerCash());
		Assert.False(S.Save.PlayerVehicleData[1].VehiclePurchased);
		Assert.False(S.Vehicles.CanUseVehicle(1));
		Assert.True(Shown(ST.BikeSelect));
		Assert.False(Shown(ST.Loading));
	}

	[Fact]
	public void TouchPedalsAndTurnButtonsDriveTheAxesAndPedalsAreIgnoredOnFoot()
	{
		EnterGame();
		// With both pedals down the accelerator wins (1). The brake alone gives −1, and neither
		// gives 0.
		S.Pedals.SetButtonState(VehicleAccelButtonManager.Type.Accelerator, true);
		S.Pedals.SetButtonState(VehicleAccelButtonManager.Type.Break, true);
		S.Frames(1);
		Assert.Equal(1f, Axis("Vertical_TouchInput"));
		S.Pedals.SetButtonState(VehicleAccelButtonManager.Type.Accelerator, false);
		S.Frames(1);
		Assert.Equal(-1f, Axis("Vertical_TouchInput"));
		S.Pedals.SetButtonState(VehicleAccelButtonManager.Type.Break, false);
		S.Frames(1);
		Assert.Equal(0f, Axis("Vertical_TouchInput"));

		S.Pedals.SetButtonState(VehicleAccelButtonManager.Type.RightTurn, true);
		// The turn button ramps the axis: about half after 0.25 s, full after 0.75 s, and back to
		// 0 within 0.3 s of release.
		S.Wait(0.25f);
		Assert.InRange(Axis("Horizontal_TouchInput"), 0.4f, 0.6f);
		S.Wait(0.5f);
		Assert.Equal(1f, Axis("Horizontal_TouchInput"));
		S.Pedals.SetButtonState(VehicleAccelButtonManager.Type.RightTurn, false);
		S.Wait(0.3f);
		Assert.Equal(0f, Axis("Horizontal_TouchInput"));

		S.Tap("ExitVehicle");
		Assert.False(S.Game.IsInVehicleMode);
		Vector3 Start = S.Walker.transform.position;
		// On foot the move buttons drive the same axes. One second forward covers more than 3
		// units along the walker's facing.
		S.Press("MoveForward", true);
		Assert.Equal(1f, Axis("Vertical_TouchInput"));
		S.Wait(1f);
		S.Press("MoveForward", false);
		Assert.Equal(0f, Axis("Vertical_TouchInput"));
		Vector3 Walked = S.Walker.transform.position - Start;
		Assert.True(Vector3.Dot(Walked, S.Walker.transform.forward) > 3f);
		S.Press("MoveLeft", true);
		Assert.Equal(-1f, Axis("Horizontal_TouchInput"));
		S.Press("MoveLeft", false);

		Vector3 Stood = S.Walker.transform.position;
		// The accelerator pedal is ignored on foot: the axis stays 0 and the walker does not move.
		S.Pedals.SetButtonState(VehicleAccelButtonManager.Type.Accelerator, true);
		S.Wait(0.5f);
		Assert.Equal(0f, Axis("Vertical_TouchInput"));
		Assert.Equal(Stood, S.Walker.transform.position);
	}

	[Fact]
	public void SteeringWheelDragTurnsUpToFullLockAndSpringsBack()
	{
		EnterGame();
		S.Tap("PauseGame");
		S.Tap("ChangeControls");
		S.Tap("SelectSteeringControls");
		Assert.True(Shown(ST.Ingame));
		GameObject Wheel = Scene.Find("SteeringWheel");
		Assert.NotNull(Wheel);

		// UICamera's current camera, touch and last event position are set, with the position in
		// the upper right of the screen. This gives the wheel's drag handling a touch to work
		// with.
		UICamera.currentCamera = S.Game.NGUIUICamera;
		UICamera.currentTouch = new UICamera.MouseOrTouch();
		UICamera.lastEventPosition = new Vector2(Screen.width * 0.75f, Screen.height * 0.75f);
		S.Press("SteeringWheel", true);
		Wheel.SendMessage("OnDrag", new Vector2(100f, 0f));
		S.Frames(1);
		// One 100-unit drag gives 25/720 on the axis. The drag also clears the touch's click
		// notification, so it is not taken as a tap.
		Assert.Equal(25f / 720f, Axis("Horizontal_TouchInput"), 4);
		Assert.Equal(UICamera.ClickNotification.None, UICamera.currentTouch.clickNotification);
		// Forty more drags would add up to 41 × 25 = 1025 over 720, so the 700/720 read next is
		// the wheel's full lock.
		for (int i = 0; i < 40; i++)
		{
			Wheel.SendMessage("OnDrag", new Vector2(100f, 0f));
		}
		S.Frames(1);
		Assert.Equal(700f / 720f, Axis("Horizontal_TouchInput"), 4);

		S.Press("SteeringWheel", false);
		// Once released, the wheel springs back to 0 within 0.6 s.
		S.Wait(0.6f);
		Assert.Equal(0f, Axis("Horizontal_TouchInput"), 4);
	}

	[Fact]
	public void NextCameraAngleCyclesChaseAndFirstPersonAndIsSaved()
	{
		// The grayscale effect is on in the menu and off in game, and it comes back on after
		// quitting.
		Assert.True(S.Cameras.CCTVGrayscale.enabled);
		EnterGame();
		Assert.False(S.Cameras.CCTVGrayscale.enabled);
		Assert.Equal(0, S.Cameras.CameraAngle);
		S.Cameras.SetCameraAngle(1);
		// SetCameraAngle writes the angle to PlayerPrefs under "CameraAngle".
		Assert.Equal(1, PlayerPrefs.GetInt("CameraAngle"));
		S.Cameras.SetCameraAngle(0);
		Assert.Equal(0, S.Cameras.CameraAngle);
		S.Tap("NextCameraAngle");
		Assert.Equal(1, S.Cameras.CameraAngle);
		Assert.Equal("1st Person Camera", Label("IngameMessage"));
		// Angle 1 puts the main camera at the vehicle's first-person point.
		Assert.Equal(S.Vehicles.GetActiveVehicle().Camera1stPersonTransform.position, S.Cameras.MainCamera.transform.position);
		S.Tap("NextCameraAngle");
		Assert.Equal(0, S.Cameras.CameraAngle);
		Assert.Equal("Full View Camera", Label("IngameMessage"));
		S.Tap("NextCameraAngle");
		// The cycle wraps 1 → 0 → 1, and the last angle is restored after Restart.
		Assert.Equal(1, PlayerPrefs.GetInt("CameraAngle"));

		QuitToMenu();
		Assert.True(S.Cameras.CCTVGrayscale.enabled);
		Restart();
		Assert.Equal(1, S.Cameras.CameraAngle);
	}

	[Fact]
	public void CameraManualOrbitClampsZoomAndHeightAndBadSavedAngleWrapsToChase()
	{
		EnterGame();
		// Zoom is clamped to −2..10 whatever the delta. The first manual move shows the camera tip
		// and saves its flag.
		S.Cameras.MoveZoomDelta(1000f);
		Assert.Equal(10f, S.Cameras.ManualZoomChange);
		Assert.StartsWith("Tip: You've manually rotated the camera", Label("IngameMessage"));
		S.Cameras.MoveZoomDelta(-1000f);
		Assert.Equal(-2f, S.Cameras.ManualZoomChange);
		// Height is clamped as well, with the sign reversed: a large negative delta gives the
		// upper limit 5, and a large positive one gives −2.
		S.Cameras.MoveHeightDelta(-1000f);
		Assert.Equal(5f, S.Cameras.ManualHeightChange);
		S.Cameras.MoveHeightDelta(1000f);
		Assert.Equal(-2f, S.Cameras.ManualHeightChange);
		Assert.True(S.Save.PlayerAnalytics.HasHadCameraDoubleTapHint);

		// A saved angle out of range comes back as 0, and 0 is written back to PlayerPrefs.
		PlayerPrefs.SetInt("CameraAngle", 5);
		Restart();
		EnterGame();
		Assert.Equal(0, S.Cameras.CameraAngle);
		Assert.Equal(0, PlayerPrefs.GetInt("CameraAngle"));
	}
}
