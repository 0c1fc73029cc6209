// Stand-in for the engine's input: keys and controller buttons pressed by the host (HostLoop.PressKey) are down
// for one frame; controllers attached by the host (HostLoop.AttachController) are named, a detached one leaves an
// empty name as the engine does; acceleration (the accelerometer, in g) reads what the host last tilted the device
// to (HostLoop.Tilt), zero at start; the movement axes Horizontal and Vertical read where the host last held the
// stick (HostLoop.Stick), as a pad's left stick or held arrow keys give them, zero at start.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Return = 13,
		Escape = 27,
		C = 99,
		Q = 113,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		LeftShift = 304,
		JoystickButton0 = 330,
		JoystickButton1 = 331,
		JoystickButton2 = 332,
		JoystickButton3 = 333,
		JoystickButton4 = 334,
		JoystickButton5 = 335
	}

	public static class Input
	{
		static HashSet<KeyCode> Queued = new HashSet<KeyCode>(), Down = new HashSet<KeyCode>();
		static List<string> Joysticks = new List<string>();

		public static bool GetKeyDown(KeyCode key) { return Down.Contains(key); }
		public static bool GetKey(KeyCode key) { return Down.Contains(key); }
		public static string[] GetJoystickNames() { return Joysticks.ToArray(); }
		public static Vector3 acceleration { get; internal set; }
		internal static Vector2 Stick;
		public static float GetAxis(string axisName) { return axisName == "Horizontal" ? Stick.x : axisName == "Vertical" ? Stick.y : 0f; }

		internal static void Press(KeyCode key) { Queued.Add(key); }
		internal static void Attach(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				for (int i = 0; i < Joysticks.Count; i++) Joysticks[i] = string.Empty;
			}
			else
			{
				int Free = Joysticks.IndexOf(string.Empty);
				if (Free < 0) Joysticks.Add(name);
				else Joysticks[Free] = name;
			}
		}
		internal static void BeginFrame()
		{
			Down = Queued;
			Queued = new HashSet<KeyCode>();
		}
		internal static void Reset()
		{
			Queued.Clear();
			Down.Clear();
			Joysticks.Clear();
			acceleration = Vector3.zero;
			Stick = Vector2.zero;
		}
	}
}
