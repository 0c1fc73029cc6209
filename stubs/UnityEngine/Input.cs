// Stand-in for the engine's input: keys pressed by the host (HostLoop.PressKey) are down for one frame;
// there is no accelerometer, so acceleration reads zero.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl, Menu = 319,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
		JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
		JoystickButton18, JoystickButton19
	}

	public static class Input
	{
		static HashSet<KeyCode> Queued = new HashSet<KeyCode>(), Down = new HashSet<KeyCode>(), Up = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) { return Down.Contains(key); }
		public static bool GetKey(KeyCode key) { return Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return Up.Contains(key); }
		public static bool anyKeyDown { get { return Down.Count > 0; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }

		internal static void Press(KeyCode key) { Queued.Add(key); }
		internal static void BeginFrame()
		{
			Up = Down;
			Down = Queued;
			Queued = new HashSet<KeyCode>();
		}
		internal static void Reset()
		{
			Queued.Clear();
			Down.Clear();
			Up.Clear();
		}
	}
}
