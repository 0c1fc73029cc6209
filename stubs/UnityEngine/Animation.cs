// Stand-in for the engine's legacy Animation: plays its clips by name on game time. A clip counts as playing
// until its length has passed; a queued clip starts when the one before it ends. No pose is animated.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public float length;
	}

	public class Animation : Behaviour
	{
		List<AnimationClip> Clips = new List<AnimationClip>();
		List<string> Names = new List<string>();
		string Current;
		float CurrentStart;
		string Queued;

		public void AddClip(AnimationClip clip, string newName)
		{
			int I = Names.IndexOf(newName);
			if (I >= 0) Clips[I] = clip;
			else
			{
				Clips.Add(clip);
				Names.Add(newName);
			}
		}

		public AnimationClip GetClip(string name)
		{
			int I = Names.IndexOf(name);
			return I >= 0 ? Clips[I] : null;
		}

		void Advance()
		{
			while (Current != null)
			{
				AnimationClip C = GetClip(Current);
				float End = CurrentStart + (C == null ? 0f : C.length);
				if (Time.time < End) return;
				Current = Queued;
				CurrentStart = End;
				Queued = null;
			}
		}

		public bool isPlaying { get { Advance(); return Current != null; } }
		public bool IsPlaying(string name) { Advance(); return Current == name; }

		public bool Play(string animation, PlayMode mode)
		{
			if (GetClip(animation) == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			Current = animation;
			CurrentStart = Time.time;
			Queued = null;
			return true;
		}

		public void PlayQueued(string animation)
		{
			if (GetClip(animation) == null) return;
			if (isPlaying) Queued = animation;
			else Play(animation, PlayMode.StopSameLayer);
		}

		public void Stop()
		{
			Current = null;
			Queued = null;
		}
	}
}
