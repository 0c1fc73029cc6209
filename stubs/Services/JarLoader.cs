// Stand-in for the Android device bridge (JarLoader). There is no device: toasts and haptic pulses are logged,
// and the density is the screen's.
using UnityEngine;

public static class JarLoader
{
	public static void DisplayToastMessage(string Message)
	{
		Debug.Log("Toast: " + Message);
	}

	public static void DoHapticFeedback(int Type)
	{
		Debug.Log("Haptic feedback: " + Type);
	}

	public static float GetDensity()
	{
		return Screen.dpi;
	}
}
