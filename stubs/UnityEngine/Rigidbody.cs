// Stand-in for the engine's Rigidbody: holds the body's values. Forces change the velocity at once
// (impulse / mass, force * fixedDeltaTime / mass); nothing integrates it into motion.
using System;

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
		public Vector3 centerOfMass;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		public void Sleep()
		{
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		Vector3 Change(Vector3 amount, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return amount * Time.fixedDeltaTime / mass;
				case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
				case ForceMode.Impulse: return amount / mass;
				default: return amount;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic) velocity += Change(force, mode);
		}

		// Pushes away from the explosion, full strength at its centre and none at the radius (radius 0: no fall-off).
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 From = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 Offset = worldCenterOfMass - From;
			float Distance = Vector3.Distance(worldCenterOfMass, explosionPosition);
			if (explosionRadius > 0f && Distance > explosionRadius) return;
			float Scale = explosionRadius > 0f ? 1f - Distance / explosionRadius : 1f;
			Vector3 Dir = Offset.sqrMagnitude > 0f ? Offset.normalized : Vector3.up;
			AddForce(Dir * explosionForce * Scale, mode);
		}
	}
}
