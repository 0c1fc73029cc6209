// Stand-in for the engine's Transform: local position/rotation/scale under a parent, world values derived from the chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform ParentT;
		internal List<Transform> Children = new List<Transform>();
		Vector3 LocalPos = Vector3.zero;
		Quaternion LocalRot = Quaternion.identity;
		Vector3 LocalScl = Vector3.one;

		public Transform parent { get { return ParentT; } }
		public int childCount { get { return Children.Count; } }
		public Transform GetChild(int index) { return Children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(Children).GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == ParentT) return;
			Vector3 Pos = position, Scl = lossyScale;
			Quaternion Rot = rotation;
			EngineCore.ChangeActive(Owner, () =>
			{
				if (ParentT != null) ParentT.Children.Remove(this);
				ParentT = p;
				if (p != null) p.Children.Add(this);
				if (worldPositionStays)
				{
					position = Pos;
					rotation = Rot;
					LocalScl = p == null ? Scl : Div(Scl, p.lossyScale);
				}
			});
		}
		public Transform Find(string n)
		{
			Transform T = this;
			foreach (string Part in n.Split('/'))
			{
				Transform Next = null;
				foreach (Transform Child in T.Children) { if (Child.name == Part) { Next = Child; break; } }
				if (Next == null) return null;
				T = Next;
			}
			return T;
		}

		public Vector3 localPosition { get { return LocalPos; } set { LocalPos = value; } }
		public Quaternion localRotation { get { return LocalRot; } set { LocalRot = value; } }
		public Vector3 localScale { get { return LocalScl; } set { LocalScl = value; } }
		public Vector3 localEulerAngles { get { return LocalRot.eulerAngles; } set { LocalRot = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return ParentT == null ? LocalPos : ParentT.TransformPoint(LocalPos); }
			set { LocalPos = ParentT == null ? value : ParentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return ParentT == null ? LocalRot : ParentT.rotation * LocalRot; }
			set { LocalRot = ParentT == null ? value : Quaternion.Inverse(ParentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return ParentT == null ? LocalScl : Vector3.Scale(ParentT.lossyScale, LocalScl); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 L = LocalPos + LocalRot * Vector3.Scale(LocalScl, p);
			return ParentT == null ? L : ParentT.TransformPoint(L);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (ParentT != null) p = ParentT.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(LocalRot) * (p - LocalPos), LocalScl);
		}
		static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		/// <summary>
		/// relativeTo is ignored and turns are always applied in local space, and this stub's Space
		/// has only Self. Unity's Rotate with Space.World turns about the world axes instead.
		/// </summary>
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) { Apply(Quaternion.Euler(eulers)); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) { Apply(Quaternion.AngleAxis(angle, axis)); }
		void Apply(Quaternion q) { LocalRot = LocalRot * q; }
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 Dir = worldPosition - position;
			if (Dir != Vector3.zero) rotation = Quaternion.LookRotation(Dir, Vector3.up);
		}
	}
}
