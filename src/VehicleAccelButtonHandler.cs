using UnityEngine;

/// <summary>
/// A pedal or turn button of the driving controls: holds its Type down in VehicleAccelButtonManager
/// while pressed, as PlayerMovementButtonHandler does for walking.
/// </summary>
public class VehicleAccelButtonHandler : MonoBehaviour
{
	public VehicleAccelButtonManager.Type ButtonType;

	private void OnPress(bool IsDown)
	{
		VehicleAccelButtonManager.Instance.SetButtonState(ButtonType, IsDown);
	}
}
