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
		S.Press("Accelerator", false);
		Assert.Equal(0f, Car().throttleInput);

		// Rolling forward the brake pedal brakes; stopped, it reverses
		Car().speed = 10f;
		S.Press("Brake", true);
		Assert.Equal(1f, Car().brakeInput);
		Assert.Equal(0f, Car().throttleInput);
		Car().speed = 0f;
		S.Frames(1);
		Assert.Equal(0f, Car().brakeInput);
		Assert.Equal(-1f, Car().throttleInput);
		S.Press("Brake", false);

		S.Press("LeftTurn", true);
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
}
