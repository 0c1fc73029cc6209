using UnityEngine;

/// <summary>
/// Tilt steering. SetCalibrationAngle takes the way the device is held now as level; while the Tilt
/// controls are in use in the vehicle, the tilt from there sets the steering axis.
/// </summary>
public class AccelerometerManager : MonoBehaviour
{
	#region Functions
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	public void SetCalibrationAngle()
	{
		CalibrationAngle = Input.acceleration;
	}

	private void Update()
	{
		if (!GameManager.Instance.IsInVehicleMode || GameManager.Instance.SelectedControlMethod != GameManager.ControlMethods.Tilt)
		{
			return;
		}
		// The sideways tilt from the calibrated pose steers, right for right. At the default
		// sensitivity of 17 a tilt of 0.59 g (about 36 degrees) is full lock; at 30, 0.33 g.
		float Tilt = Input.acceleration.x - CalibrationAngle.x;
		InputManager.Instance.SetAxis("Horizontal_TouchInput", Mathf.Clamp(Tilt * GameManager.Instance.RotationSensitivity * TiltSteerScale, -1f, 1f));
	}
	#endregion

	#region Vars
	public Vector3 CalibrationAngle { get; private set; }
	public float TiltSteerScale = 0.1f;

	public static AccelerometerManager Instance;
	#endregion
}
