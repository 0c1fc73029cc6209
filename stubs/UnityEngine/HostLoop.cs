// Host-only entry, not part of the engine's API: runs frames the way the engine's player loop does
// (Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, Destroy), delivers
// OnApplicationQuit, resets the engine between scenes, presses keys, attaches controllers, tilts the device and holds the stick. Nothing in src/ calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class HostLoop
	{
		public static List<Exception> Exceptions { get { return EngineCore.Errors; } }

		public static void Step(float Seconds)
		{
			Time.BeginFrame(Seconds);
			Input.BeginFrame();
			EngineCore.FlushDestroys();
			EngineCore.RunStarts();
			while (Time.FixedD + Time.fixedDeltaTime <= Time.TimeD + 1e-7)
			{
				Time.FixedD += Time.fixedDeltaTime;
				Time.InFixed = true;
				EngineCore.CallAll("FixedUpdate");
				Physics.SendTriggers();
				Time.InFixed = false;
			}
			EngineCore.RunStarts();
			EngineCore.CallAll("Update");
			EngineCore.Pump(Coroutine.NextFrame);
			EngineCore.CallAll("LateUpdate");
			EngineCore.FlushDestroys();
			EngineCore.Pump(Coroutine.EndOfFrame);
			EngineCore.FlushDestroys();
		}

		public static void Quit()
		{
			foreach (Behaviour B in EngineCore.Behaviours.ToArray())
			{
				if (!B.Destroyed && B.Awoken && B.Owner.activeInHierarchy) EngineCore.Call(B, "OnApplicationQuit", null, false);
			}
			PlayerPrefs.Save();
		}

		public static void Reset()
		{
			foreach (GameObject Go in EngineCore.Objects.ToArray())
			{
				if (!Go.Destroyed && Go.transform.ParentT == null) EngineCore.DestroyNow(Go);
			}
			EngineCore.Clear();
			Time.Reset();
			Input.Reset();
			Application.QuitRequested = false;
			Application.LastOpenedURL = null;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			PlayerPrefs.Forget();
			Physics.Touching.Clear();
			Physics.Contacts.Clear();
			// The stand-ins' own state starts anew with the program too
			UnityEngine.Advertisements.Advertisement.Initialized = false;
			UICamera.currentTouch = null;
			UICamera.lastEventPosition = Vector2.zero;
		}

		public static void PressKey(KeyCode Key) { Input.Press(Key); }
		public static void AttachController(string Name) { Input.Attach(Name); }

		public static void Tilt(Vector3 Acceleration) { Input.acceleration = Acceleration; }
		public static void Stick(float X, float Y) { Input.Stick = new Vector2(Mathf.Clamp(X, -1f, 1f), Mathf.Clamp(Y, -1f, 1f)); }
	}

	internal static class EngineCore
	{
		internal static List<GameObject> Objects = new List<GameObject>();
		internal static List<Behaviour> Behaviours = new List<Behaviour>();
		internal static List<Behaviour> PendingStart = new List<Behaviour>();
		internal static List<Object> PendingDestroy = new List<Object>();
		internal static List<Coroutine> Routines = new List<Coroutine>();
		internal static List<Exception> Errors = new List<Exception>();
		internal static int Constructing;
		internal static long Tick;
		static Dictionary<(Type, string, bool), MethodInfo> Messages = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Debug.LogError(e.ToString());
		}

		internal static MethodInfo FindMessage(Type type, string name, bool withArg)
		{
			MethodInfo Found;
			if (Messages.TryGetValue((type, name, withArg), out Found)) return Found;
			MethodInfo Zero = null, One = null;
			for (Type T = type; T != typeof(MonoBehaviour) && T != typeof(Behaviour) && T != typeof(Component) && T != null; T = T.BaseType)
			{
				foreach (MethodInfo M in T.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (M.Name != name || M.IsGenericMethodDefinition) continue;
					int N = M.GetParameters().Length;
					if (N == 0 && Zero == null) Zero = M;
					if (N == 1 && One == null) One = M;
				}
			}
			Found = withArg && One != null ? One : Zero;
			Messages[(type, name, withArg)] = Found;
			return Found;
		}

		internal static bool Call(Behaviour b, string name, object arg, bool withArg)
		{
			MethodInfo M = FindMessage(b.GetType(), name, withArg);
			if (M == null) return false;
			try
			{
				object[] Args = withArg && M.GetParameters().Length == 1 ? new object[] { arg } : null;
				object Result = M.Invoke(b, BindingFlags.DoNotWrapExceptions, null, Args, null);
				if (Result is IEnumerator && b is MonoBehaviour) StartRoutine((MonoBehaviour)b, (IEnumerator)Result);
			}
			catch (Exception E)
			{
				Report(E);
			}
			return true;
		}
		internal static void Call(Behaviour b, string name) { Call(b, name, null, false); }

		internal static bool Send(GameObject go, string name, object value, bool withArg, SendMessageOptions options)
		{
			// Inactive GameObjects still get the message here, whereas Unity does not send
			// messages to inactive objects.
			bool Received = false;
			foreach (Component C in go.Components.ToArray())
			{
				if (C is Behaviour && !C.Destroyed) Received |= Call((Behaviour)C, name, value, withArg);
			}
			if (!Received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
			return Received;
		}

		internal static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> Tree = new List<GameObject>();
			AddTree(root.transform, Tree);
			return Tree;
		}
		static void AddTree(Transform t, List<GameObject> tree)
		{
			tree.Add(t.Owner);
			foreach (Transform Child in t.Children) AddTree(Child, tree);
		}

		internal static void ChangeActive(GameObject root, Action change)
		{
			List<GameObject> Tree = Subtree(root);
			bool[] Was = new bool[Tree.Count];
			for (int i = 0; i < Tree.Count; i++) Was[i] = Tree[i].activeInHierarchy;
			change();
			if (Constructing > 0) return;
			for (int i = 0; i < Tree.Count; i++)
			{
				bool Now = Tree[i].activeInHierarchy;
				if (Now && !Was[i]) Activate(Tree[i]);
				else if (!Now && Was[i] && !Tree[i].Destroyed) Deactivate(Tree[i]);
			}
		}

		internal static void Activate(GameObject go)
		{
			foreach (Component C in go.Components.ToArray())
			{
				if (C is Behaviour) ActivateBehaviour((Behaviour)C);
			}
		}

		internal static void ActivateBehaviour(Behaviour b)
		{
			if (b.Destroyed || !b.Owner.activeInHierarchy) return;
			if (!b.Awoken)
			{
				b.Awoken = true;
				Call(b, "Awake");
			}
			if (b.EnabledValue && !b.EnableCalled && !b.Destroyed && b.Owner.activeInHierarchy)
			{
				b.EnableCalled = true;
				Call(b, "OnEnable");
				if (!b.Started && !b.StartQueued)
				{
					b.StartQueued = true;
					PendingStart.Add(b);
				}
			}
		}

		internal static void DisableBehaviour(Behaviour b)
		{
			if (!b.EnableCalled) return;
			b.EnableCalled = false;
			Call(b, "OnDisable");
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component C in go.Components.ToArray())
			{
				if (C is Behaviour) DisableBehaviour((Behaviour)C);
				if (C is MonoBehaviour) ((MonoBehaviour)C).StopAllCoroutines();
			}
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null || owner.Destroyed) return null;
			if (!owner.Owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine C = new Coroutine(owner, routine);
			Routines.Add(C);
			C.Resume();
			return C;
		}

		internal static void RunStarts()
		{
			while (PendingStart.Count > 0)
			{
				List<Behaviour> Batch = PendingStart;
				PendingStart = new List<Behaviour>();
				Batch.Sort((A, B) => A.GetInstanceID().CompareTo(B.GetInstanceID()));
				foreach (Behaviour B in Batch)
				{
					B.StartQueued = false;
					if (B.Destroyed || B.Started || !B.EnableCalled) continue;
					B.Started = true;
					Call(B, "Start");
				}
			}
		}

		// As in the engine, a behaviour enabled during the pass joins it from the next one
		internal static void CallAll(string name)
		{
			foreach (Behaviour B in Behaviours.FindAll(Each => Each.Started && Each.EnableCalled))
			{
				if (B.EnableCalled && !B.Destroyed) Call(B, name);
			}
		}

		internal static void Pump(int phase)
		{
			long Pass = ++Tick;
			foreach (Coroutine C in Routines.ToArray())
			{
				if (!C.Done && C.Tick < Pass && C.Ready(phase)) C.Resume();
			}
			Routines.RemoveAll(C => C.Done);
		}

		internal static void FlushDestroys()
		{
			if (PendingDestroy.Count == 0) return;
			Object[] Due = PendingDestroy.ToArray();
			PendingDestroy.Clear();
			foreach (Object O in Due) DestroyNow(O);
			Objects.RemoveAll(G => G.Destroyed);
			Behaviours.RemoveAll(B => B.Destroyed);
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.Destroyed) return;
			if (o is GameObject)
			{
				GameObject Go = (GameObject)o;
				List<GameObject> Tree = Subtree(Go);
				foreach (GameObject G in Tree)
				{
					if (G.activeInHierarchy) Deactivate(G);
				}
				foreach (GameObject G in Tree)
				{
					foreach (Component C in G.Components.ToArray())
					{
						if (C is Behaviour && ((Behaviour)C).Awoken && !C.Destroyed) Call((Behaviour)C, "OnDestroy");
					}
				}
				foreach (GameObject G in Tree)
				{
					G.Destroyed = true;
					foreach (Component C in G.Components) Forget(C);
				}
				Transform T = Go.transform;
				if (T.ParentT != null) T.ParentT.Children.Remove(T);
				T.ParentT = null;
				return;
			}
			if (o is Component)
			{
				Component C = (Component)o;
				// Destroying a Transform silently does nothing here, whereas Unity logs an error
				// and keeps the component.
				if (C is Transform) return;
				if (C is Behaviour)
				{
					DisableBehaviour((Behaviour)C);
					if (((Behaviour)C).Awoken) Call((Behaviour)C, "OnDestroy");
				}
				Forget(C);
				C.Owner.Components.Remove(C);
				return;
			}
			o.Destroyed = true;
		}

		static void Forget(Component c)
		{
			c.Destroyed = true;
			if (!(c is MonoBehaviour)) return;
			foreach (Coroutine R in Routines) { if (ReferenceEquals(R.Owner, c)) R.Stop(); }
		}

		internal static void Clear()
		{
			foreach (GameObject Go in Objects)
			{
				Go.Destroyed = true;
				foreach (Component C in Go.Components) C.Destroyed = true;
			}
			foreach (Coroutine R in Routines) R.Stop();
			Objects.Clear();
			Behaviours.Clear();
			PendingStart.Clear();
			PendingDestroy.Clear();
			Routines.Clear();
			Constructing = 0;
			Tick = 0;
		}
	}
}
