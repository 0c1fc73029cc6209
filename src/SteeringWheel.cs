/*
 * Turns touch drags into rotation of an on-screen steering wheel, keeping the total turn within
 * plus or minus MaxAcumAngle degrees. When released, the wheel eases back to centre over
 * TotalLerpTime seconds. In steering mode, each frame writes the negated angle divided by
 * MaxAcumAngle to the touch axis, so 360 degrees gives -0.5.
 */
using UnityEngine;

public class SteeringWheel : MonoBehaviour
{
	#region Functions
	private void OnEnable()
	{
		WantedWheelRotation = 0;
	}
	
	private void OnDrag(Vector2 Delta)
	{
		// This keeps a drag on the wheel from also counting as a click.
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;

		Vector2 TouchPoint	= UICamera.currentCamera.ScreenPointToRay(UICamera.lastEventPosition).origin;
		// The signs are flipped by which side of the wheel's centre the touch is on, so a circular
		// drag turns the wheel in the same direction all the way round.
		if (TouchPoint.x < transform.position.x)
		{
			Delta.y		= -Delta.y;
		}
		if (TouchPoint.y > transform.position.y)
		{
			Delta.x		= -Delta.x;
		}

		float Angle = (Delta.x * Speed + Delta.y * Speed);

		// A drag step that would take the total past the limit is dropped whole, not trimmed.
		if (Mathf.Abs(WantedWheelRotation + Angle) < MaxAcumAngle)
		{
			this.transform.localRotation = Quaternion.Euler(0, 0, Angle) * this.transform.localRotation;
			// Update the wanted angle of the wheel
			WantedWheelRotation += Angle;
		}

		// Any easing in progress restarts from the current angle after the next release.
		LerpToZero		= false;
		TimeToLerp		= 0;
		LerpStartAcum	= WantedWheelRotation;
	}

	private void OnPress(bool isPressed)
	{
		if (!isPressed)
		{
			LerpToZero		= true;
		}

		IsPressed			= isPressed;
	}

	private void Update()
	{
		if (GameManager.Instance.SelectedControlMethod != GameManager.ControlMethods.Steering)
		{
			return;
		}

		// TimeToLerp runs from 0 to 1; with TotalLerpTime at 0.5, each second adds 2.
		if (!IsPressed && LerpToZero && TimeToLerp <= 1)
		{
			TimeToLerp += Time.deltaTime / TotalLerpTime;
			WantedWheelRotation = Mathf.Lerp(LerpStartAcum, 0, TimeToLerp);
			this.transform.localRotation = Quaternion.Euler(0, 0, WantedWheelRotation);
			WantedWheelRotation = Mathf.Lerp(LerpStartAcum, 0, TimeToLerp);
		}

		InputManager.Instance.SetAxis("Horizontal_TouchInput", -WantedWheelRotation / MaxAcumAngle);
	}
	#endregion
	
	#region Vars
	
	public float Speed			= 0.25f;
	public float TimeToStartLerp	= 0.1f;
	// total time used to rotate steering wheel back to center
	public float TotalLerpTime	= 0.5f;
	// maximum number of degrees allowed to rotate the steering wheel, from straight right to straight left
	public float MaxAcumAngle	= 720;

	private bool IsPressed		= false;
	private bool LerpToZero		= false;
	private float TimeToLerp		= 0;
	public float TimeToResetAngle = 0;

	public float WantedWheelRotation	= 0;
	private float LerpStartAcum		= 0;
	
	#endregion
}
