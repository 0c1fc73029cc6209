using UnityEngine;

/// <summary>
/// Tilt steering. SetCalibrationAngle takes the way the device is held now as level.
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
	#endregion

	#region Vars
	public Vector3 CalibrationAngle { get; private set; }

	public static AccelerometerManager Instance;
	#endregion
}
