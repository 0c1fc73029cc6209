// Stand-in for the engine's input: keys pressed by the host (HostLoop.PressKey) are down for one frame;
// acceleration (the accelerometer, in g) reads what the host last tilted the device to (HostLoop.Tilt), zero at start.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		static HashSet<KeyCode> Queued = new HashSet<KeyCode>(), Down = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) { return Down.Contains(key); }
		public static Vector3 acceleration { get; internal set; }

		internal static void Press(KeyCode key) { Queued.Add(key); }
		internal static void BeginFrame()
		{
			Down = Queued;
			Queued = new HashSet<KeyCode>();
		}
		internal static void Reset()
		{
			Queued.Clear();
			Down.Clear();
			acceleration = Vector3.zero;
		}
	}
}
