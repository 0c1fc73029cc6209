// Stand-in for the Android device bridge (JarLoader). There is no device: toasts and haptic pulses are logged,
// toasts also kept in Toasts, and no screen density is known (0).
using System.Collections.Generic;
using UnityEngine;

public static class JarLoader
{
	public static readonly List<string> Toasts = new List<string>();

	public static void DisplayToastMessage(string Message)
	{
		Toasts.Add(Message);
		Debug.Log("Toast: " + Message);
	}

	public static void DoHapticFeedback(int Type)
	{
		Debug.Log("Haptic feedback: " + Type);
	}

	public static float GetDensity()
	{
		return 0f;
	}
}
