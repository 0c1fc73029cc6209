using UnityEngine;

/// <summary>
/// The on-screen joystick. ResetPosition puts its thumb back in the centre.
/// </summary>
public class Joystick_NGUI : MonoBehaviour
{
	#region Functions
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	public void ResetPosition()
	{
		Thumb.localPosition = Vector3.zero;
	}
	#endregion

	#region Vars
	public Transform Thumb;

	public static Joystick_NGUI Instance;
	#endregion
}
