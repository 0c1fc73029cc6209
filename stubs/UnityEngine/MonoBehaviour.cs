// Stand-in for the engine's Behaviour (a component that can be enabled) and MonoBehaviour (a script:
// coroutines; its messages are called by the loop in HostLoop.cs).
using System.Collections;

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
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineCore.StartRoutine(this, routine); }
		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && ReferenceEquals(routine.Owner, this)) routine.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine C in EngineCore.Routines.ToArray()) { if (ReferenceEquals(C.Owner, this)) C.Stop(); }
		}
	}
}
