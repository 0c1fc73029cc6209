// Stand-in for the engine's coroutine types: the yield instructions a script may return and the Coroutine handle.
// A coroutine runs to its first yield when started; HostLoop resumes it at the point of the frame its yield names.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		double Until = -1;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (Until < 0) Until = Time.UnscaledD + waitTime;
				if (Time.UnscaledD < Until) return true;
				Until = -1;
				return false;
			}
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal const int NextFrame = 0, Seconds = 1, EndOfFrame = 2, Nested = 3;
		internal MonoBehaviour Owner;
		internal IEnumerator Routine;
		internal bool Done;
		internal int Kind, Frame;
		internal long Tick;
		internal double Until;
		internal Coroutine Child;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Owner = owner;
			Routine = routine;
		}

		internal void Stop() { Done = true; }

		internal void Resume()
		{
			if (Done) return;
			bool More;
			try { More = Routine.MoveNext(); }
			catch (Exception E) { EngineCore.Report(E); More = false; }
			if (Done) return;
			if (!More)
			{
				Done = true;
				foreach (Coroutine C in EngineCore.Routines.ToArray())
				{
					if (!C.Done && C.Kind == Nested && C.Child == this) C.Resume();
				}
				return;
			}
			object Y = Routine.Current;
			Frame = Time.frameCount;
			Tick = EngineCore.Tick;
			// A yielded Coroutine handle is not an IEnumerator, so it falls through to NextFrame
			// here and waits one frame, unlike Unity, which waits until that coroutine finishes.
			Kind = NextFrame;
			Child = null;
			if (Y is WaitForSeconds)
			{
				Kind = Seconds;
				Until = Time.TimeD + ((WaitForSeconds)Y).Seconds;
			}
			else if (Y is WaitForEndOfFrame) Kind = EndOfFrame;
			else if (Y is IEnumerator)
			{
				Coroutine C = EngineCore.StartRoutine(Owner, (IEnumerator)Y);
				if (C != null && !C.Done)
				{
					Kind = Nested;
					Child = C;
				}
			}
		}

		internal bool Ready(int phase)
		{
			switch (Kind)
			{
				case NextFrame: return phase == NextFrame && Frame < Time.frameCount;
				case Seconds: return phase == NextFrame && Frame < Time.frameCount && Time.TimeD >= Until;
				case Nested: return phase == NextFrame && Child.Done;
				default: return phase == Kind;
			}
		}
	}
}
