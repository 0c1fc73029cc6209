// Stand-in for the engine's GameObject: holds components, tag, layer and the active flag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal List<Component> Components = new List<Component>();
		internal bool ActiveSelf = true;
		Transform OwnTransform;

		public GameObject(string name)
		{
			this.name = name;
			OwnTransform = (Transform)AddRaw(typeof(Transform));
			EngineCore.Objects.Add(this);
		}

		public Transform transform { get { return OwnTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is taken as a tag here, whereas Unity throws when the tag is not defined in
		/// its tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept here, whereas Unity reports an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return ActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return ActiveSelf && !Destroyed && (OwnTransform.ParentT == null || OwnTransform.ParentT.Owner.activeInHierarchy); }
		}
		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SetActive(bool value)
		{
			if (value == ActiveSelf) return;
			EngineCore.ChangeActive(this, () => ActiveSelf = value);
		}

		Component AddRaw(Type type)
		{
			Component C = (Component)Activator.CreateInstance(type, true);
			C.Owner = this;
			Components.Add(C);
			if (C is Behaviour) EngineCore.Behaviours.Add((Behaviour)C);
			return C;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			Component C = AddRaw(componentType);
			if (C is Behaviour && EngineCore.Constructing == 0 && activeInHierarchy) EngineCore.ActivateBehaviour((Behaviour)C);
			return C;
		}

		public T GetComponent<T>()
		{
			foreach (Component C in Components)
			{
				if (!C.Destroyed && C is T) return (T)(object)C;
			}
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			List<T> Found = new List<T>();
			Collect(this, Found);
			return Found.ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] Found = GetComponentsInChildren<T>(includeInactive);
			return Found.Length > 0 ? Found[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> Found = new List<T>();
			foreach (GameObject Go in EngineCore.Subtree(this))
			{
				if (includeInactive || Go.activeInHierarchy) Collect(Go, Found);
			}
			return Found.ToArray();
		}
		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			for (Transform Tr = OwnTransform; Tr != null; Tr = Tr.ParentT)
			{
				if (!includeInactive && !Tr.Owner.activeInHierarchy) continue;
				T Found = Tr.Owner.GetComponent<T>();
				if (Found != null) return Found;
			}
			return default(T);
		}
		static void Collect<T>(GameObject go, List<T> found)
		{
			foreach (Component C in go.Components)
			{
				if (!C.Destroyed && C is T) found.Add((T)(object)C);
			}
		}

		public void SendMessage(string methodName) { EngineCore.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { EngineCore.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { EngineCore.Send(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { EngineCore.Send(this, methodName, value, true, options); }
	}
}
