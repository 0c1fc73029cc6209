// Stand-in for the engine's colliders: shapes placed by their transform, giving world bounds and the ray and
// distance tests Physics uses. Boxes are oriented boxes, spheres and capsule distances are exact; a mesh meets rays
// as its own box turned with it; capsule and wheel rays use the world bounds.
using System;

namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material;

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal virtual bool RayEnter(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			Bounds B = bounds;
			return Physics.RayBox(origin, dir, B.min, B.max, out t, out normal);
		}

		internal virtual float DistanceTo(Vector3 point) { return Vector3.Distance(point, bounds.ClosestPoint(point)); }

		internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 S = Vector3.Scale(size, t.lossyScale) * 0.5f;
			Quaternion R = t.rotation;
			Vector3 X = R * Vector3.right, Y = R * Vector3.up, Z = R * Vector3.forward;
			Vector3 E = new Vector3(
				Math.Abs(X.x * S.x) + Math.Abs(Y.x * S.y) + Math.Abs(Z.x * S.z),
				Math.Abs(X.y * S.x) + Math.Abs(Y.y * S.y) + Math.Abs(Z.y * S.z),
				Math.Abs(X.z * S.x) + Math.Abs(Y.z * S.y) + Math.Abs(Z.z * S.z));
			return new Bounds(t.TransformPoint(center), E * 2f);
		}

		internal static float MaxScale(Vector3 s) { return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return BoxBounds(transform, center, size); } }

		internal override bool RayEnter(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			Vector3 O = transform.InverseTransformPoint(origin);
			Vector3 D = transform.InverseTransformPoint(origin + dir) - O;
			Vector3 H = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
			if (!Physics.RayBox(O, D, center - H, center + H, out t, out normal)) return false;
			normal = (transform.rotation * normal).normalized;
			return true;
		}

		internal override float DistanceTo(Vector3 point)
		{
			Vector3 H = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
			Vector3 Local = Vector3.Min(Vector3.Max(transform.InverseTransformPoint(point), center - H), center + H);
			return Vector3.Distance(point, transform.TransformPoint(Local));
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		float WorldRadius { get { return Math.Abs(radius) * MaxScale(transform.lossyScale); } }

		public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * WorldRadius * 2f); } }

		internal override bool RayEnter(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			Vector3 C = WorldCenter, L = origin - C;
			float R = WorldRadius, B = Vector3.Dot(L, dir), Cc = L.sqrMagnitude - R * R;
			if (Cc <= 0f) return false;
			float Disc = B * B - Cc;
			if (Disc < 0f) return false;
			t = -B - (float)Math.Sqrt(Disc);
			if (t < 0f) return false;
			normal = (origin + dir * t - C).normalized;
			return true;
		}

		internal override float DistanceTo(Vector3 point) { return Math.Max(0f, Vector3.Distance(point, WorldCenter) - WorldRadius); }
	}

	/// <summary>
	/// Physics.Raycast meets this capsule as its world bounds box, unlike Unity, which tests the
	/// rounded capsule itself. A ray passing near a box corner can therefore report a hit that
	/// Unity would miss, and the returned normal is a box face normal.
	/// </summary>
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		void Segment(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 S = transform.lossyScale;
			S = new Vector3(Math.Abs(S.x), Math.Abs(S.y), Math.Abs(S.z));
			Vector3 Axis = Vector3.zero;
			Axis[direction] = 1f;
			r = Math.Abs(radius) * Math.Max(S[(direction + 1) % 3], S[(direction + 2) % 3]);
			float Half = Math.Max(Math.Abs(height) * S[direction] * 0.5f - r, 0f);
			Vector3 C = transform.TransformPoint(center), W = transform.rotation * Axis;
			a = C - W * Half;
			b = C + W * Half;
		}

		public override Bounds bounds
		{
			get
			{
				Vector3 A, B;
				float R;
				Segment(out A, out B, out R);
				Bounds Result = new Bounds();
				Result.SetMinMax(Vector3.Min(A, B) - Vector3.one * R, Vector3.Max(A, B) + Vector3.one * R);
				return Result;
			}
		}

		internal override float DistanceTo(Vector3 point)
		{
			Vector3 A, B;
			float R;
			Segment(out A, out B, out R);
			Vector3 AB = B - A;
			float T = AB.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(point - A, AB) / AB.sqrMagnitude) : 0f;
			return Math.Max(0f, Vector3.Distance(point, A + AB * T) - R);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		public override Bounds bounds
		{
			get
			{
				if (sharedMesh == null) return base.bounds;
				Bounds Local = sharedMesh.bounds;
				Bounds Result = new Bounds(transform.TransformPoint(Local.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 Corner = Local.center + Vector3.Scale(Local.extents, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f));
					Result.Encapsulate(transform.TransformPoint(Corner));
				}
				return Result;
			}
		}

		// The ray meets the mesh's own box, turned and placed with the object, so it passes beside a turned car.
		internal override bool RayEnter(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			if (sharedMesh == null) return base.RayEnter(origin, dir, out t, out normal);
			Vector3 O = transform.InverseTransformPoint(origin);
			Vector3 D = transform.InverseTransformPoint(origin + dir) - O;
			if (!Physics.RayBox(O, D, sharedMesh.bounds.min, sharedMesh.bounds.max, out t, out normal)) return false;
			normal = (transform.rotation * normal).normalized;
			return true;
		}
	}

	// Nothing is simulated: isGrounded is what the scene or a test sets.
	public class WheelCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float mass = 20f;
		public bool isGrounded;

		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * Math.Abs(radius) * MaxScale(transform.lossyScale) * 2f); } }
	}
}
