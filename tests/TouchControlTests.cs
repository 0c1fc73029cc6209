/*
 * Drives the game's touch controls through the scene the way a player would, with taps, presses,
 * drags and tilts, and checks what reaches the vehicle controller, the walker, the camera and the
 * input axes. Each test starts from the menu on a fresh save, gets into the car or out on foot,
 * then reads state from the scene after waits or frames. The expected numbers follow simple rules
 * the tests share: a look drag turns by pixels times sensitivity over 100, and tilt steers by the
 * offset from calibration times sensitivity over 10.
 */
using EVP;
using UnityEngine;
using Xunit;
using ST = ScreenManager.ScreenType;

/// <summary>
/// The touch controls that reach the game through the screen: pedals and turn buttons, the attack
/// button held down, drags on the screen, and tilt steering.
/// </summary>
public class TouchControlTests : GameTest
{
	/// <summary>
	/// Input is read at the active vehicle's controller, so these checks cover the whole path from
	/// button to vehicle.
	/// </summary>
	private VehicleController Car()
	{
		return S.Vehicles.GetActiveVehicle().CarScript.SelfVehicleController;
	}

	[Fact]
	public void PedalsAndTurnButtonsReachTheVehicleControllerAsThrottleBrakeAndSteer()
	{
		EnterGame();
		S.Press("Accelerator", true);
		Assert.Equal(1f, Car().throttleInput);
		Assert.Equal(0f, Car().brakeInput);
		S.Wait(1f);
		S.Press("Accelerator", false);
		Assert.Equal(0f, Car().throttleInput);

		// Rolling forward the brake pedal brakes; stopped, it reverses
		S.Press("Brake", true);
		Assert.Equal(1f, Car().brakeInput);
		Assert.Equal(0f, Car().throttleInput);
		// A second of braking brings the car to rest, after which the held brake becomes full
		// reverse throttle and the speed turns negative.
		S.Wait(1f);
		Assert.Equal(0f, Car().brakeInput);
		Assert.Equal(-1f, Car().throttleInput);
		Assert.True(Car().speed < 0f);
		S.Press("Brake", false);

		S.Press("LeftTurn", true);
		// The waits give the steer input time to reach full lock and to settle back to zero after
		// release.
		S.Wait(0.5f);
		Assert.Equal(-1f, Car().steerInput);
		S.Press("LeftTurn", false);
		S.Wait(0.3f);
		Assert.Equal(0f, Car().steerInput);

		// On foot the walking buttons use the same axes; the parked vehicle gets none of them
		S.Tap("ExitVehicle");
		S.Press("MoveForward", true);
		Assert.Equal(0f, Car().throttleInput);
	}

	/// <summary>
	/// On foot the weapon buttons and the ammo label are shown, which the attack tests rely on.
	/// </summary>
	private void GetOut()
	{
		EnterGame();
		S.Tap("ExitVehicle");
		Assert.False(S.Game.IsInVehicleMode);
	}

	private int Ammo()
	{
		// Throws if the label does not hold a plain integer.
		return int.Parse(Label("WeaponAmmo"));
	}

	[Fact]
	public void HoldingTheAttackButtonFiresAtTheCooldownUntilReleasedOrHidden()
	{
		GetOut();
		S.Press("WeaponAttack", true);
		S.Wait(2f);
		S.Press("WeaponAttack", false);
		// The pistol's cooldown is 0.3 s: about seven shots in two seconds
		Assert.InRange(Ammo(), 4, 6);
		int Left = Ammo();
		S.Wait(1f);
		Assert.Equal(Left, Ammo());

		// Getting into the car hides the button while it is held; it fires no more once out again
		S.Press("WeaponAttack", true);
		// Entering the car while the button is held hides it without any release event reaching
		// it.
		S.Tap("EnterVehicle");
		S.Tap("ExitVehicle");
		Left = Ammo();
		S.Wait(1f);
		Assert.Equal(Left, Ammo());
	}

	[Fact]
	public void AttackButtonLetGoUnderAPopupStopsFiring()
	{
		GetOut();
		S.Press("WeaponAttack", true);
		// Opens a popup over the held button.
		S.Tap("AboutStatusWarnings");
		// The release goes to the pressed button, as NGUI sends it, though the popup covers it
		S.Press("WeaponAttack", false);
		Yes();
		int Left = Ammo();
		S.Wait(1f);
		Assert.Equal(Left, Ammo());
	}

	private float CameraYaw()
	{
		// DeltaAngle maps the yaw into -180..180, so 350 degrees reads as -10.
		return Mathf.DeltaAngle(0f, S.Cameras.MainCamera.transform.eulerAngles.y);
	}

	[Fact]
	public void DragsInTheCarOrbitRaiseAndZoomTheCameraShowTheTipOnceAndADoubleTapResets()
	{
		EnterGame();
		S.Wait(6f);
		S.Drag("LookArea", 300f, 0f);
		Assert.Equal("Tip: You've manually rotated the camera, you can reset it by double tapping the screen!", Label("IngameMessage"));
		Assert.True(S.Save.PlayerAnalytics.HasHadCameraDoubleTapHint);
		S.Wait(1f);
		Assert.True(CameraYaw() < -20f);
		S.Drag("LookArea", 0f, 200f);
		Assert.True(S.Cameras.ManualHeightChange < 0f);
		Scene.Find("LookArea").SendMessage("OnScroll", 1f);
		Assert.True(S.Cameras.ManualZoomChange < 0f);

		// Once the tip has faded, the saved hint flag keeps it from showing again.
		S.Wait(6f);
		S.Drag("LookArea", 100f, 0f);
		Assert.Null(Scene.Find("IngameMessage"));

		// Two quick taps reset height and zoom at once; the yaw eases back over the next two
		// seconds.
		S.Tap("LookArea");
		S.Tap("LookArea");
		Assert.Equal(0f, S.Cameras.ManualHeightChange);
		Assert.Equal(0f, S.Cameras.ManualZoomChange);
		S.Wait(2f);
		Assert.InRange(CameraYaw(), -3f, 3f);
	}

	[Fact]
	public void DragOnFootTurnsThePlayerAndTiltsTheEyeSoShotsHitWhatIsNowInFront()
	{
		GetOut();
		Transform Eye = S.Cameras.MainCamera.transform;
		Transform Crate = Scene.Find("Crate0").transform;
		// 51 degrees to the left, away from the car: a drag of 300 pixels at the default sensitivity of 17
		Crate.position = Eye.position + Quaternion.Euler(0f, -51f, 0f) * Vector3.forward * 5f;
		// Fired straight ahead the shot misses, so the crate stays kinematic.
		S.Tap("WeaponAttack");
		Assert.True(Crate.GetComponent<Rigidbody>().isKinematic);

		S.Drag("LookArea", -300f, 0f);
		Assert.Equal(-51f, Mathf.DeltaAngle(0f, S.Walker.transform.eulerAngles.y), 1);
		S.Wait(0.5f);
		S.Tap("WeaponAttack");
		Assert.False(Crate.GetComponent<Rigidbody>().isKinematic);

		S.Drag("LookArea", 0f, 100f);
		// 100 pixels up pitches 100 × 17 / 100 = 17 degrees.
		Assert.Equal(-17f, Mathf.DeltaAngle(0f, Eye.eulerAngles.x), 1);
		S.Drag("LookArea", 0f, -2000f);
		// The 2000 pixel drag would pitch far past 80 degrees but is held at 80.
		Assert.Equal(80f, Mathf.DeltaAngle(0f, Eye.eulerAngles.x), 1);
		S.Tap("EnterVehicle");
		S.Tap("ExitVehicle");
		// Getting in and out again levels the eye.
		Assert.Equal(0f, Mathf.DeltaAngle(0f, S.Walker.CameraTransform.localEulerAngles.x), 1);
	}

	/// <summary>
	/// Switches controls mid-game through the pause menu; the choice must return to the game
	/// screen.
	/// </summary>
	private void ChooseControls(string Choice)
	{
		S.Tap("PauseGame");
		S.Tap("ChangeControls");
		S.Tap(Choice);
		Assert.True(Shown(ST.Ingame));
	}

	private float Steer()
	{
		return S.Inputs.GetAxis("Horizontal_TouchInput");
	}

	private void Tilt(float X)
	{
		// Only the x part of the device tilt varies; the two frames let the game read it.
		HostLoop.Tilt(new Vector3(X, -0.7f, -0.7f));
		S.Frames(2);
	}

	[Fact]
	public void TiltSteersFromTheCalibratedPoseInTheCarOnly()
	{
		EnterGame();
		// This pose, x = 0.1, becomes the calibrated one when tilt controls are chosen.
		HostLoop.Tilt(new Vector3(0.1f, -0.7f, -0.7f));
		ChooseControls("SelectTiltControls");
		Tilt(0.4f);
		// (0.4 − 0.1) × 17 / 10 = 0.51, and the vehicle gets the same value.
		Assert.Equal(0.51f, Steer(), 3);
		Assert.Equal(0.51f, Car().steerInput, 3);
		Tilt(-0.1f);
		// (−0.1 − 0.1) × 1.7 = −0.34; back at 0.1 it is zero and at 1 it is held at 1.
		Assert.Equal(-0.34f, Steer(), 3);
		Tilt(0.1f);
		Assert.Equal(0f, Steer(), 3);
		Tilt(1f);
		Assert.Equal(1f, Steer());

		S.Tap("ExitVehicle");
		Tilt(0.4f);
		Assert.Equal(0f, Steer());
	}

	[Fact]
	public void SensitivityBarScalesTheLookTurnAndTheTiltSteerAndIsSaved()
	{
		S.Tap("OptionsMenu");
		S.Drag("SensitivityBar", 400f, 0f);
		// The release ends the drag and stores the new sensitivity, which survives the restart.
		S.Press("SensitivityBar", false);
		Assert.Equal(30f, S.Game.RotationSensitivity);
		Restart();
		Assert.Equal(30f, S.Game.RotationSensitivity);

		EnterGame();
		Tilt(0f);
		ChooseControls("SelectTiltControls");
		Tilt(0.2f);
		// Calibrated at 0, (0.2 − 0) × 30 / 10 = 0.6.
		Assert.Equal(0.6f, Steer(), 3);
		S.Tap("ExitVehicle");
		S.Drag("LookArea", 300f, 0f);
		// 300 × 30 / 100 = 90 degrees.
		Assert.Equal(90f, S.Walker.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void AimAssistDrawsTheEyeToAnEnemyNearTheMiddleOfTheViewOnlyWhenOn()
	{
		GetOut();
		Transform Eye = S.Cameras.MainCamera.transform;
		S.Enemies.CreateEnemy(new MissionEnemySpawnData(), 0, 0, 0);
		GameObject Enemy = S.Enemies.CurrentActiveEnemies[0];
		Enemy.SetActive(true);
		// An offset of 8 degrees across and 5 up is about 9.4 degrees off centre, inside the cone.
		Enemy.transform.position = Eye.position + Quaternion.Euler(-5f, 8f, 0f) * Eye.forward * 20f;
		S.Wait(1f);
		Assert.True(Vector3.Angle(Eye.forward, Enemy.transform.position - Eye.position) < 0.5f);

		// Outside the 10 degree cone nothing draws the eye
		Quaternion Before = Eye.rotation;
		Enemy.transform.position = Eye.position + Quaternion.Euler(0f, 15f, 0f) * Eye.forward * 20f;
		S.Wait(1f);
		Assert.Equal(Before, Eye.rotation);

		S.Tap("PauseGame");
		S.Tap("OptionsMenu");
		S.Tap("ToggleAimAssist");
		S.Tap("OptionsBack");
		S.Tap("UnPauseGame");
		Assert.False(S.Game.UseAimAssist);
		// 5 degrees is inside the cone, so only the switched-off option keeps the eye still.
		Enemy.transform.position = Eye.position + Quaternion.Euler(0f, 5f, 0f) * Eye.forward * 20f;
		S.Wait(1f);
		Assert.Equal(Before, Eye.rotation);
	}
}
