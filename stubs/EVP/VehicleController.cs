// Stand-in for the EVP vehicle physics package's VehicleController: each physics step an active car's velocity along
// it rises with throttleInput up to maxSpeedForward (a negative throttle reverses, slower), falls with brakeInput or,
// with neither held, a rolling drag; the car turns with steerInput as fast as it rolls, and the transform moves by
// that velocity. The state is the Rigidbody's velocity, so whatever zeroes or restores it stops or restores the car;
// speed reads it. Flat ground at the car's height: no collisions, no suspension, a kinematic body stays still.
using UnityEngine;

namespace EVP
{
	[System.Serializable]
	public class Wheel
	{
		public WheelCollider wheelCollider;
		public bool drive;
	}

	public class VehicleController : MonoBehaviour
	{
		const float SecondsToTopSpeed = 6f;
		const float ReverseShare = 0.25f;     // top speed backwards, as a share of maxSpeedForward
		const float BrakeDeceleration = 12f;  // m/s² at a full brake
		const float RollingDrag = 4f;         // m/s² with no pedal held
		const float TurnPerMetre = 3f;        // degrees of heading per metre rolled at full steer

		public Wheel[] wheels = new Wheel[0];
		public float maxSpeedForward = 27.78f;
		public float forceCurveShape = 0.5f;
		public float tireFriction = 1f;
		public float steerInput;
		public float throttleInput;
		public float brakeInput;

		// m/s along the car, backwards negative
		public float speed
		{
			get { Rigidbody Body = GetComponent<Rigidbody>(); return Body == null ? 0f : Vector3.Dot(Body.velocity, transform.forward); }
		}

		void FixedUpdate()
		{
			Rigidbody Body = GetComponent<Rigidbody>();
			if (Body == null || Body.isKinematic) return;
			float Dt = Time.deltaTime;
			float V = speed;
			float Accel = maxSpeedForward / SecondsToTopSpeed;
			if (throttleInput > 0f) V = Mathf.Min(V + throttleInput * Accel * Dt, Mathf.Max(V, maxSpeedForward));
			else if (throttleInput < 0f) V = Mathf.Max(V + throttleInput * Accel * Dt, Mathf.Min(V, -maxSpeedForward * ReverseShare));
			if (brakeInput > 0f) V = Mathf.MoveTowards(V, 0f, brakeInput * BrakeDeceleration * Dt);
			else if (throttleInput == 0f) V = Mathf.MoveTowards(V, 0f, RollingDrag * Dt);

			transform.rotation = Quaternion.Euler(0f, steerInput * V * Dt * TurnPerMetre, 0f) * transform.rotation;
			Vector3 Forward = transform.forward;
			Forward.y = 0f;
			Body.velocity = Forward.normalized * V;
			transform.position += Body.velocity * Dt;
		}
	}
}
