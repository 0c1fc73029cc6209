using UnityEngine;

/// <summary>
/// The screen area behind the in-game HUD, taking the drags that reach no button. In the vehicle a
/// sideways drag orbits the camera, an up-down drag raises or lowers it, the mouse wheel zooms and
/// a double tap puts the camera back; on foot a drag turns the player and tilts the eye.
/// </summary>
public class LookDragHandler : MonoBehaviour
{
	#region Functions
	private void OnDrag(Vector2 Delta)
	{
		if (!GameManager.Instance.IsInVehicleMode)
		{
			PlayerHandler.Instance.Look(Delta);
			return;
		}
		// A drag the height of the screen is worth CameraDragScale to the camera's manual movement
		if (Delta.x != 0f)
		{
			CameraManager.Instance.MoveAngleDelta(Delta.x * CameraDragScale / Screen.height);
		}
		if (Delta.y != 0f)
		{
			CameraManager.Instance.MoveHeightDelta(Delta.y * CameraDragScale / Screen.height);
		}
	}

	private void OnScroll(float Delta)
	{
		// Scrolling up brings the camera closer
		if (GameManager.Instance.IsInVehicleMode)
		{
			CameraManager.Instance.MoveZoomDelta(-Delta * ScrollZoomScale);
		}
	}

	private void OnDoubleClick()
	{
		CameraManager.Instance.ResetManualCameraMovement(true);
	}
	#endregion

	#region Vars
	public float CameraDragScale = 2f;
	public float ScrollZoomScale = 5f;
	#endregion
}
