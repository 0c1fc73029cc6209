// Stand-in for the engine's Object: base of every engine object; compares equal to null once destroyed;
// Instantiate clones a GameObject hierarchy with its components, Destroy runs at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int NextId;
		int Id = ++NextId;
		string ObjectName = "";
		internal bool Destroyed;

		public virtual string name { get { return ObjectName; } set { ObjectName = value; } }
		public int GetInstanceID() { return Id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && Destroyed; }
		public override int GetHashCode() { return Id; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.Destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool A = Alive(a), B = Alive(b);
			if (!A || !B) return !A && !B;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj)
		{
			if (!Alive(obj)) return;
			EngineCore.PendingDestroy.Add(obj);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> Found = new List<T>();
			foreach (Object o in FindObjectsOfType(typeof(T))) Found.Add((T)o);
			return Found.ToArray();
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> Found = new List<Object>();
			foreach (GameObject Go in EngineCore.Objects.ToArray())
			{
				if (Go.Destroyed || !Go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(Go)) Found.Add(Go);
				foreach (Component C in Go.Components)
				{
					if (!C.Destroyed && type.IsInstanceOfType(C)) Found.Add(C);
				}
			}
			return Found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }

		static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject Source = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
			if (Source == null)
			{
				// This is a shallow copy, so reference fields such as lists stay shared with the
				// original, whereas Unity's Instantiate copies an asset's serialized fields.
				Object Copy = (Object)original.MemberwiseClone();
				Copy.Id = ++NextId;
				Copy.name = original.name + "(Clone)";
				return Copy;
			}
			Dictionary<object, object> Map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject Root;
			EngineCore.Constructing++;
			try
			{
				Root = CloneTree(Source.transform, null, Map);
				foreach (KeyValuePair<object, object> Pair in new List<KeyValuePair<object, object>>(Map))
				{
					if (Pair.Key is Component && !(Pair.Key is Transform)) CopyFields((Component)Pair.Key, (Component)Pair.Value, Map);
				}
				Root.name = Source.name + "(Clone)";
				if (parent != null) Root.transform.SetParent(parent, false);
				if (place)
				{
					Root.transform.position = position;
					Root.transform.rotation = rotation;
				}
			}
			finally
			{
				EngineCore.Constructing--;
			}
			foreach (GameObject Go in EngineCore.Subtree(Root))
			{
				if (Go.activeInHierarchy) EngineCore.Activate(Go);
			}
			return (Object)Map[original];
		}

		static GameObject CloneTree(Transform source, Transform parent, Dictionary<object, object> map)
		{
			GameObject From = source.gameObject;
			GameObject Go = new GameObject(From.name);
			Go.ActiveSelf = From.ActiveSelf;
			Go.tag = From.tag;
			Go.layer = From.layer;
			map[From] = Go;
			map[source] = Go.transform;
			if (parent != null) Go.transform.SetParent(parent, false);
			Go.transform.localPosition = source.localPosition;
			Go.transform.localRotation = source.localRotation;
			Go.transform.localScale = source.localScale;
			foreach (Component C in From.Components.ToArray())
			{
				if (!(C is Transform) && !C.Destroyed) map[C] = Go.AddComponent(C.GetType());
			}
			foreach (Transform Child in source.Children.ToArray()) CloneTree(Child, Go.transform, map);
			return Go;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			if (from is Behaviour) ((Behaviour)to).EnabledValue = ((Behaviour)from).EnabledValue;
			for (Type T = from.GetType(); T != typeof(MonoBehaviour) && T != typeof(Behaviour) && T != typeof(Component); T = T.BaseType)
			{
				foreach (FieldInfo F in T.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Every instance field is copied except those marked NonSerialized and
					// delegates, private ones included, whereas Unity copies only serialized
					// fields. In an engine clone, private fields without SerializeField keep their
					// defaults.
					if (F.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(F.FieldType)) continue;
					F.SetValue(to, Remap(F.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			object Mapped;
			if (value is Object) return map.TryGetValue(value, out Mapped) ? Mapped : value;
			if (value is Array)
			{
				Array Copy = (Array)((Array)value).Clone();
				if (Copy.Rank == 1)
				{
					for (int i = 0; i < Copy.Length; i++) Copy.SetValue(Remap(Copy.GetValue(i), map), i);
				}
				return Copy;
			}
			if (value is IList && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList Copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object Item in (IList)value) Copy.Add(Remap(Item, map));
				return Copy;
			}
			if (value != null && value.GetType().IsClass && value.GetType().IsSerializable && !(value is string) && !(value is Delegate))
			{
				// Unity copies serialized plain classes by value
				if (map.TryGetValue(value, out Mapped)) return Mapped;
				object Copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
				map[value] = Copy;
				for (Type T = value.GetType(); T != null && T != typeof(object); T = T.BaseType)
				{
					foreach (FieldInfo F in T.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!F.IsDefined(typeof(NonSerializedAttribute), false)) F.SetValue(Copy, Remap(F.GetValue(value), map));
					}
				}
				return Copy;
			}
			return value;
		}
	}
}
