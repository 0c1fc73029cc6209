// Stand-in for the engine's physics queries: Raycast and CheckSphere test the enabled colliders of active objects
// (boxes as oriented boxes, spheres as spheres, the rest by their world bounds), honouring the layer mask.
// Nothing is moved. At each physics step a solid collider on any rigidbody (the walking player, the driven car,
// traffic) gets, with the trigger collider it comes to overlap or leaves by bounds, OnTriggerEnter or OnTriggerExit,
// as the engine sends them; and two solid colliders, one of them on a non-kinematic rigidbody (the driven car, traffic),
// that come to touch by bounds each get OnCollisionEnter naming the other, once per contact. There is no collision
// response: bodies go on through each other. Wheel colliders meet only the ground, as wheels do.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1 }

	public enum RigidbodyInterpolation { None, Interpolate }

	public enum CollisionDetectionMode { }

	public enum RigidbodyConstraints { }

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
		public Transform transform { get { Rigidbody Body = rigidbody; return Body != null ? Body.transform : collider == null ? null : collider.transform; } }
	}

	public class Collision
	{
		public Collider collider { get; set; }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
		public GameObject gameObject { get { Rigidbody Body = rigidbody; return Body != null ? Body.gameObject : collider == null ? null : collider.gameObject; } }
		public Transform transform { get { GameObject Go = gameObject; return Go == null ? null : Go.transform; } }
	}

	public struct LayerMask
	{
		static readonly string[] Names = new string[32];

		static LayerMask()
		{
			Names[0] = "Default"; Names[2] = "Ignore Raycast"; Names[4] = "Water"; Names[5] = "UI";
			Names[8] = "Player"; Names[9] = "WalkingPlayer"; Names[10] = "EnemyVehicle"; Names[11] = "Dynamic Props"; Names[12] = "Terrain";
		}

		int Mask;

		public int value { get { return Mask; } set { Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask M; M.Mask = intVal; return M; }

		public static int NameToLayer(string layerName) { return Array.IndexOf(Names, layerName); }
		public static int GetMask(params string[] layerNames)
		{
			int M = 0;
			foreach (string N in layerNames)
			{
				int L = NameToLayer(N);
				if (L >= 0) M |= 1 << L;
			}
			return M;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		internal static HashSet<(Collider, Collider)> Touching = new HashSet<(Collider, Collider)>(), Contacts = new HashSet<(Collider, Collider)>();

		// One pass sorts the colliders into movers (solid, on a rigidbody), triggers and solids, so the cost is movers
		// times triggers, and solids are met only by those beside them along x.
		internal static void SendTriggers()
		{
			Collider[] All = Object.FindObjectsOfType<Collider>();
			List<Collider> Movers = new List<Collider>(), Triggers = new List<Collider>();
			List<(Collider C, Rigidbody Body, Vector3 Min, Vector3 Max)> Solids = new List<(Collider C, Rigidbody Body, Vector3 Min, Vector3 Max)>();
			List<Bounds> MoverBounds = new List<Bounds>(), TriggerBounds = new List<Bounds>();
			List<Rigidbody> MoverBodies = new List<Rigidbody>();
			foreach (Collider C in All)
			{
				if (!C.enabled) continue;
				Bounds B = C.bounds;
				if (C.isTrigger)
				{
					Triggers.Add(C);
					TriggerBounds.Add(B);
					continue;
				}
				Rigidbody Body = C.attachedRigidbody;
				if (Body != null)
				{
					Movers.Add(C);
					MoverBounds.Add(B);
					MoverBodies.Add(Body);
				}
				if (!(C is WheelCollider)) Solids.Add((C, Body, B.min, B.max));
			}
			HashSet<(Collider, Collider)> Now = new HashSet<(Collider, Collider)>();
			for (int m = 0; m < Movers.Count; m++)
			{
				Rigidbody Body = MoverBodies[m];
				for (int t = 0; t < Triggers.Count; t++)
				{
					if (!MoverBounds[m].Intersects(TriggerBounds[t]) || Triggers[t].attachedRigidbody == Body) continue;
					(Collider, Collider) Pair = (Movers[m], Triggers[t]);
					Now.Add(Pair);
					if (!Touching.Contains(Pair)) SendTrigger(Pair, "OnTriggerEnter");
				}
			}
			foreach ((Collider, Collider) Pair in Touching)
			{
				// A pair gone because one side was switched off or destroyed hears nothing, as in the engine.
				if (!Now.Contains(Pair) && Array.IndexOf(All, Pair.Item1) >= 0 && Array.IndexOf(All, Pair.Item2) >= 0) SendTrigger(Pair, "OnTriggerExit");
			}
			Touching = Now;
			// Solids sorted by their lowest x, so each is tested only against those that begin before it ends.
			Solids.Sort((A, B) => A.Min.x.CompareTo(B.Min.x));
			HashSet<(Collider, Collider)> Met = new HashSet<(Collider, Collider)>();
			for (int a = 0; a < Solids.Count; a++)
			{
				for (int b = a + 1; b < Solids.Count && Solids[b].Min.x <= Solids[a].Max.x; b++)
				{
					var A = Solids[a];
					var B = Solids[b];
					if (A.Max.y < B.Min.y || B.Max.y < A.Min.y || A.Max.z < B.Min.z || B.Max.z < A.Min.z) continue;
					if (A.Body == B.Body || (!Moving(A.Body) && !Moving(B.Body))) continue;
					Met.Add((A.C, B.C));
					Met.Add((B.C, A.C));
					if (Contacts.Contains((A.C, B.C))) continue;
					A.C.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = B.C }, SendMessageOptions.DontRequireReceiver);
					B.C.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = A.C }, SendMessageOptions.DontRequireReceiver);
				}
			}
			Contacts = Met;
		}

		static bool Moving(Rigidbody Body)
		{
			return Body != null && !Body.isKinematic;
		}

		static void SendTrigger((Collider, Collider) Pair, string Message)
		{
			Pair.Item2.gameObject.SendMessage(Message, Pair.Item1, SendMessageOptions.DontRequireReceiver);
			Pair.Item1.gameObject.SendMessage(Message, Pair.Item2, SendMessageOptions.DontRequireReceiver);
		}

		static bool Candidate(Collider c, int layerMask)
		{
			return c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit Hit;
			return Raycast(origin, direction, out Hit, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		// The nearest collider the ray enters within maxDistance; a collider the ray starts inside is not hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Vector3 Dir = direction.normalized;
			if (Dir == Vector3.zero) return false;
			bool Found = false;
			foreach (Collider C in Object.FindObjectsOfType<Collider>())
			{
				float T;
				Vector3 N;
				if (!Candidate(C, layerMask) || !C.RayEnter(origin, Dir, out T, out N)) continue;
				if (T > maxDistance || (Found && T >= hitInfo.distance)) continue;
				hitInfo = new RaycastHit { collider = C, distance = T, point = origin + Dir * T, normal = N };
				Found = true;
			}
			return Found;
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider C in Object.FindObjectsOfType<Collider>())
			{
				if (Candidate(C, layerMask) && C.DistanceTo(position) <= radius) return true;
			}
			return false;
		}

		// Slab test against an axis-aligned box: entry distance and the face normal; false when the origin is inside.
		internal static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			float Enter = float.NegativeInfinity, Exit = float.PositiveInfinity;
			int Axis = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return false;
					continue;
				}
				float T1 = (min[i] - o[i]) / d[i], T2 = (max[i] - o[i]) / d[i];
				if (T1 > T2) { float S = T1; T1 = T2; T2 = S; }
				if (T1 > Enter) { Enter = T1; Axis = i; }
				Exit = Math.Min(Exit, T2);
			}
			if (Enter > Exit || Enter < 0f) return false;
			t = Enter;
			normal[Axis] = d[Axis] > 0f ? -1f : 1f;
			return true;
		}
	}
}
