/*
 * Caches a vehicle's EVP components, feeds them player input, and offers reset, flip, repair,
 * speed and angle helpers plus text ratings for a selection UI. Awake caches the components and
 * the spawn pose. Start resets the vehicle to that pose and deactivates the object, so something
 * else must activate it. Each LateUpdate passes steer, throttle and brake to the
 * VehicleController, but only while this is the active vehicle in vehicle mode. Each rating is a
 * string of five :bar: tokens, with the leading ones wrapped in color tags.
 */
using UnityEngine;
using EVP;

public class VehicleHandler : MonoBehaviour 
{

    public float MapSize = 4496.0f;  
    
    // Cached version of the Rigidbody for speed
    public Rigidbody SelfRigidbody { get; set; }
	public VehicleController SelfVehicleController { get; set; }
	public VehicleDamage SelfVehicleDamage { get; set; }
	public WaterCollisionHandler SelfWaterCollisionHandler { get; set; }
	public VehicleAudio SelfVehicleAudio { get; set; }
	public VehicleTireEffects SelfVehicleTireEffects { get; set; }
	public float CurrentSpeed { get; private set; }
	public ConfigurableJoint SelfJoint { get; set; }

	private Vector3 SpawnPosition;
	private Quaternion SpawnRotation;

	void Awake()
	{
		SelfRigidbody              = GetComponent<Rigidbody>();
		SelfVehicleController      = GetComponent<VehicleController>();
		SelfVehicleDamage          = GetComponent<VehicleDamage>();
		SelfWaterCollisionHandler  = GetComponent<WaterCollisionHandler>();
		SelfVehicleAudio           = GetComponent<VehicleAudio>();
		SelfVehicleTireEffects     = GetComponent<VehicleTireEffects>();
		SpawnPosition              = transform.position;
		SpawnRotation              = transform.rotation;
	    SelfJoint                  = GetComponent<ConfigurableJoint>();
	}

	void Start()
	{
		ResetVehicle();
		gameObject.SetActive(false);
	}

	void LateUpdate()
	{
		// The driven vehicle gets the touch and controller axes as EVP's input component would hand them over:
		// the brake pedal brakes while rolling forward and reverses once stopped. Any other
		// vehicle, or this one once the driver is out, gets none.
		bool IsDriven = GameManager.Instance.IsInVehicleMode && VehicleManager.Instance.GetActiveVehicle().CarScript == this;
		// Touch and controller axes are added together, so using both at once can give a magnitude
		// above 1.
		float Forward = IsDriven ? InputManager.Instance.GetAxis("Vertical_TouchInput") + InputManager.Instance.GetAxis("Vertical") : 0.0f;
		float Speed = SelfVehicleController.speed;
		SelfVehicleController.steerInput = IsDriven ? InputManager.Instance.GetAxis("Horizontal_TouchInput") + InputManager.Instance.GetAxis("Horizontal") : 0.0f;
		// Example: rolling forward at 5 m/s with Forward -1 gives throttle 0 and brake 1. Within
		// ±0.1 m/s the throttle gets Forward unchanged, so -1 reverses, and the brake is 0.
		// Rolling backward at -3 m/s with Forward 1 gives throttle 0 and brake 1.
		SelfVehicleController.throttleInput = (Speed > 0.1f) ? Mathf.Max(Forward, 0.0f) : (Speed < -0.1f) ? Mathf.Min(Forward, 0.0f) : Forward;
		SelfVehicleController.brakeInput = (Speed > 0.1f) ? Mathf.Max(-Forward, 0.0f) : (Speed < -0.1f) ? Mathf.Max(Forward, 0.0f) : 0.0f;
	}

	public void FlipVehicle()
	{
		if(SelfRigidbody != null)
		{
			// Motion is cleared before the rotation is set so the righted vehicle does not keep
			// tumbling.
			SelfRigidbody.velocity        = Vector3.zero;
			SelfRigidbody.angularVelocity = Vector3.zero;
		}
		// Only the heading is kept: yaw is mapped to the -180..180 range, and pitch and roll
		// become 0. The vehicle stands upright facing the same way, and its position is unchanged.
		float FixedAngle = GetFixedDegrees(transform.rotation.eulerAngles.y);
		transform.rotation = Quaternion.Euler(new Vector3(0.0f, FixedAngle, 0.0f));
	}

	public void ResetVehicle()
	{
		// Without a Rigidbody nothing is reset, not even the pose.
		if(SelfRigidbody != null)
		{
			SelfRigidbody.velocity        = Vector3.zero;
			SelfRigidbody.angularVelocity = Vector3.zero;
			transform.position            = SpawnPosition;
			transform.rotation            = SpawnRotation;
		}
	}

	public void RepairVehicle()
	{
		if(SelfVehicleDamage != null)
		{
			SelfVehicleDamage.Repair();
		}
	}

	//Speed is in Miles Per Hour. This is also only a utility to get speed. It is very likely not accurate.
	public float GetSpeed()
	{
		if(SelfVehicleController != null)
		{
			// The 2.23694 factor turns m/s into mph, and the extra 0.75 scales that down, so 40
			// m/s reads as about 67.1.
			return SelfVehicleController.speed * 2.23694f * 0.75f; //meters per second to miles per hour
		}
		return 0.0f;
	}

	//Max speed in Miles Per Hour. This is a utility function. It really has no use for the normal running of the game.
	public float GetMaxSpeed()
	{
		if(SelfVehicleController != null)
		{
			return SelfVehicleController.maxSpeedForward * 2.23694f * 0.75f; //meters per second to miles per hour
		}
		return 0.0f;		
	}

	//Raw speed in meters per second
	public float GetRawMaxSpeed()
	{
		if(SelfVehicleController != null)
		{
			return SelfVehicleController.maxSpeedForward;
		}
		return 0.0f;
	}

	public bool IsAnyDrivableWheelsGrounded()
    {
		// Returns true at the first wheel that has drive set and whose WheelCollider is grounded;
		// with no drive wheels it returns false. Unlike the other helpers, it does not check
		// SelfVehicleController for null.
		for(int i = 0; i < SelfVehicleController.wheels.Length; i++ )
		{
			if(SelfVehicleController.wheels[i].drive && SelfVehicleController.wheels[i].wheelCollider.isGrounded)
			{
				return true;
			}
		}
		return false;
	}

	public string GetMaxSpeedRating()
	{
		if(SelfVehicleController != null)
		{
			// The thresholds are in the scaled mph of GetMaxSpeed. For example, maxSpeedForward 80
			// m/s gives about 134.2, which falls in the 150 band and lights two bars.
			float CurrentMaxSpeed = GetMaxSpeed();
			//Not perfect but should work as a decent estimation for ratings
			if(CurrentMaxSpeed <= 100.0f)
			{
				return ":bar::bar::bar::bar::bar:";
			}
			else if(CurrentMaxSpeed <= 130.0f)
			{
				return "[FFFF00]:bar:[-]:bar::bar::bar::bar:";
			}
			else if(CurrentMaxSpeed <= 150.0f)
			{
				return "[FFFF00]:bar::bar:[-]:bar::bar::bar:";
			}
			else if(CurrentMaxSpeed <= 160.0f)
			{
				return "[FFFF00]:bar::bar::bar:[-]:bar::bar:";
			}
			else if(CurrentMaxSpeed <= 190.0f)
			{
				return "[FFFF00]:bar::bar::bar::bar:[-]:bar:";
			}
			else
			{
				return "[FFFF00]:bar::bar::bar::bar::bar:[-]";
			}
		}
		return "Unknown";
	}

	public string GetAccelerationRating()
	{
		if(SelfVehicleController != null)
		{
			float forceCurveShape = SelfVehicleController.forceCurveShape;
			int NumDriveWheels          = 0; 
			for(int i = 0; i < SelfVehicleController.wheels.Length; i++ )
			{
				if(SelfVehicleController.wheels[i].drive)
				{
					NumDriveWheels++;
				}
			}
			// Four or more drive wheels multiply the curve shape by 1.75. For example, 0.3 (one
			// pale bar) becomes 0.525 (two bright bars).
			if(NumDriveWheels >= 4)
			{
				forceCurveShape *= 1.75f;
			}
			if(forceCurveShape <= 0.2f)
			{
				return ":bar::bar::bar::bar::bar:";
			}
			else if(forceCurveShape <= 0.3f)
			{
				return "[FFFFAA]:bar:[-]:bar::bar::bar::bar:";
			}
			else if(forceCurveShape <= 0.4f)
			{
				return "[FFFF00]:bar:[-]:bar::bar::bar::bar:";
			}
			else if(forceCurveShape <= 0.5f)
			{
				return "[FFFF00]:bar:[-][FFFFAA]:bar:[-]:bar::bar::bar:";
			}
			else if(forceCurveShape <= 0.6f)
			{
				return "[FFFF00]:bar::bar:[-]:bar::bar::bar:";
			}
			else if(forceCurveShape <= 0.7f)
			{
				return "[FFFF00]:bar::bar:[-][FFFFAA]:bar:[-]:bar::bar:";
			}
			else if(forceCurveShape <= 0.75f)
			{
				return "[FFFF00]:bar::bar::bar:[-]:bar::bar:";
			}
			else if(forceCurveShape <= 0.8f)
			{
				return "[FFFF00]:bar::bar::bar:[-][FFFFAA]:bar:[-]:bar:";
			}
			else if(forceCurveShape <= 0.85f)
			{
				return "[FFFF00]:bar::bar::bar::bar:[-]:bar:";
			}
			else if(forceCurveShape <= 0.9f)
			{
				return "[FFFF00]:bar::bar::bar::bar:[-][FFFFAA]:bar:[-]";
			}
			else
			{
				return "[FFFF00]:bar::bar::bar::bar::bar:[-]";
			}
		}
		return "Unknown";
	}

	public string GetHandlingRating()
	{
		if(SelfVehicleController != null)
		{
			float CurrentFriction = SelfVehicleController.tireFriction;
			// Handling peaks in the middle of the friction range because each band is tested from
			// both ends. Friction at or below 1.0 or above 2.35 gives no lit bars, and only values
			// above 1.75 up to 1.9 light all five.
			if(CurrentFriction <= 1.0f || CurrentFriction > 2.35f)
			{
				return ":bar::bar::bar::bar::bar:";
			}
			else if(CurrentFriction <= 1.15f || CurrentFriction > 2.25f)
			{
				return "[FFFF00]:bar:[-]:bar::bar::bar::bar:";
			}
			else if(CurrentFriction <= 1.4f || CurrentFriction > 2.2f)
			{
				return "[FFFF00]:bar::bar:[-]:bar::bar::bar:";
			}
			else if(CurrentFriction <= 1.6f || CurrentFriction > 2.05f)
			{
				return "[FFFF00]:bar::bar::bar:[-]:bar::bar:";
			}
			else if(CurrentFriction <= 1.75f || CurrentFriction > 1.9f)
			{
				return "[FFFF00]:bar::bar::bar::bar:[-]:bar:";
			}
			else if(CurrentFriction <= 1.9f)
			{
				return "[FFFF00]:bar::bar::bar::bar::bar:[-]";
			}
		}
		return "Unknown";
	}

	public string GetStrengthRating()
	{
		// Unlike the other ratings, this one reads the Strength of the vehicle currently selected
		// in BikeSelectionHandler from VehicleManager's list, not anything on this vehicle. It has
		// no Unknown case.
		float CurrentStrength = VehicleManager.Instance.Vehicles[BikeSelectionHandler.Instance.ActiveSelectedID].Strength;
		if(CurrentStrength <= 0.8f)
		{
			return ":bar::bar::bar::bar::bar:";
		}
		else if(CurrentStrength <= 1.0f)
		{
			return "[FFFF00]:bar:[-]:bar::bar::bar::bar:";
		}
		else if(CurrentStrength <= 1.2f)
		{
			return "[FFFF00]:bar::bar:[-]:bar::bar::bar:";
		}
		else if(CurrentStrength <= 2.0f)
		{
			return "[FFFF00]:bar::bar::bar:[-]:bar::bar:";
		}
		else if(CurrentStrength <= 2.5f)
		{
			return "[FFFF00]:bar::bar::bar::bar:[-]:bar:";
		}
		else
		{
			return "[FFFF00]:bar::bar::bar::bar::bar:[-]";
		}
	}

	public float GetRollDegrees()
	{
		if(SelfRigidbody != null)
		{
			// Local Euler angles come back in 0..360, so GetFixedDegrees turns, for example, 350
			// into -10 to give a signed roll or pitch.
			return GetFixedDegrees(SelfRigidbody.transform.localEulerAngles.z);
		}
		return 0.0f;
	}

	public float GetPitchDegrees()
	{
		if(SelfRigidbody != null)
		{
			return GetFixedDegrees(SelfRigidbody.transform.localEulerAngles.x);
		}
		return 0.0f;
	}

	public float GetFixedDegrees(float Angle)
	{
		// Wraps the angle into 0..360, then shifts the upper half down by 360, giving a result
		// above -180 and up to 180. For example, -190 becomes 170 and 540 becomes 180.
		while(Angle < 0.0f){ Angle += 360.0f; }
		while (Angle > 360.0f){ Angle -= 360.0f; }
		if(Angle > 180.0f)
		{
			Angle -= 360.0f;
		}
		return Angle;
	}

}

/// <summary>
/// Serializable so that the grouped sprite and tween references can be shown and assigned in the
/// Unity Inspector wherever a field of this type is exposed. The class holds references only.
/// </summary>
[System.Serializable]
public class VehicleStatusUIParts
{
	//Bars that show vehicle damage state
	public UISprite FrontBumper;
	public UISprite Radiator;
	public UISprite Engine;
	public UISprite FLWheel;
	public UISprite FRWheel;
	public UISprite LeftDoor;
	public UISprite RightDoor;
	public UISprite RLWheel;
	public UISprite RRWheel;
	public UISprite LeftBumper;
	public UISprite RightBumper;
	public UISprite FuelTank;
	public UISprite Exhaust;

	//Warning icons over vehicle part icons for when they fail
	//Or near to failure
	public UISprite TemperatureWarning;
	public UISprite FuelWarning;
	public UISprite TractionControlWarning;
	public UISprite EngineWarning;

	//Tween components on UISprites. Obviously...
	public UITweener TemperatureWarningTween;
	public UITweener FuelWarningTween;
	public UITweener TractionControlWarningTween;
	public UITweener EngineWarningTween;
}
