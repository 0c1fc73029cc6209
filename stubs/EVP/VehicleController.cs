// Stand-in for the EVP vehicle physics package's VehicleController: holds the values set on it; nothing is simulated.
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
		public Wheel[] wheels = new Wheel[0];
		public float speed;
		public float maxSpeedForward = 27.78f;
		public float forceCurveShape = 0.5f;
		public float tireFriction = 1f;
		public float steerInput;
		public float throttleInput;
		public float brakeInput;
	}
}
