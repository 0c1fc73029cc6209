// Stand-in for the engine's Rigidbody: holds the body's values; forces are not simulated.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;
		public RigidbodyConstraints constraints;
		public int solverIterations = 6;
		public int solverVelocityIterations = 1;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void Sleep()
		{
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		// No physics simulation here.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
		/// <summary>
		/// This is ignored too. In Unity it pushes the body away from explosionPosition when the
		/// body is within explosionRadius, but here velocity stays unchanged.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force) { }
	}
}
