// Stand-in for the engine's Behaviour (a component that can be enabled) and MonoBehaviour (a script:
// coroutines and delayed calls; its messages are called by the loop in HostLoop.cs).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool EnabledValue = true, Awoken, EnableCalled, Started, StartQueued;

		public bool enabled
		{
			get { return EnabledValue; }
			set
			{
				if (value == EnabledValue) return;
				EnabledValue = value;
				if (Destroyed || !Awoken || !Owner.activeInHierarchy) return;
				if (value) EngineCore.ActivateBehaviour(this);
				else EngineCore.DisableBehaviour(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineCore.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo M = EngineCore.FindMessage(GetType(), methodName, value != null);
			if (M == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] Args = M.GetParameters().Length == 1 ? new object[] { value } : null;
			return EngineCore.StartRoutine(this, (IEnumerator)M.Invoke(this, Args), methodName);
		}
		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && ReferenceEquals(routine.Owner, this)) routine.Stop();
		}
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine C in EngineCore.Routines.ToArray()) { if (ReferenceEquals(C.Owner, this) && C.Routine == routine) C.Stop(); }
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine C in EngineCore.Routines.ToArray()) { if (ReferenceEquals(C.Owner, this) && C.Name == methodName) C.Stop(); }
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine C in EngineCore.Routines.ToArray()) { if (ReferenceEquals(C.Owner, this)) C.Stop(); }
		}

		public void Invoke(string methodName, float time) { EngineCore.Invokes.Add(new EngineCore.Invocation(this, methodName, time)); }
		public void CancelInvoke() { EngineCore.Invokes.RemoveAll(I => ReferenceEquals(I.Target, this)); }
		public void CancelInvoke(string methodName) { EngineCore.Invokes.RemoveAll(I => ReferenceEquals(I.Target, this) && I.Name == methodName); }
		public bool IsInvoking() { return EngineCore.Invokes.Exists(I => ReferenceEquals(I.Target, this)); }
		public bool IsInvoking(string methodName) { return EngineCore.Invokes.Exists(I => ReferenceEquals(I.Target, this) && I.Name == methodName); }
	}
}
