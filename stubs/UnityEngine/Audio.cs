// Stand-in for the engine's audio: AudioSource keeps its clip and settings and whether it plays (Play sets it,
// Stop clears it, Pause holds it); AudioMixer keeps the values set. Nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		bool Playing;
		bool Paused;

		public bool isPlaying { get { return Playing && !Paused; } }

		public void Play()
		{
			Playing = true;
			Paused = false;
		}

		public void Stop()
		{
			Playing = false;
			Paused = false;
		}

		public void Pause() { Paused = Playing; }
		public void UnPause() { Paused = false; }

		// A one-shot plays over whatever the source plays and does not change its state.
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> Values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			Values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) { return Values.TryGetValue(name, out value); }
	}
}
