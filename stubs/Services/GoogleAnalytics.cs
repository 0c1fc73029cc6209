// Stand-in for the analytics service (GoogleAnalytics). It sends nothing: each event, screen and error it is told
// is logged and kept in Logged, in order.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public static GoogleAnalytics Instance;

	public readonly List<string> Logged = new List<string>();

	private void Awake()
	{
		Instance = Instance == null ? this : Instance;
	}

	public void LogEvent(string Category, string Action, string Label = "", long Value = 0)
	{
		Record("Event: " + Category + " | " + Action + " | " + Label + " | " + Value);
	}

	public void LogScreen(string Title)
	{
		Record("Screen: " + Title);
	}

	public void LogError(string Description, bool IsFatal)
	{
		Record("Error: " + Description + (IsFatal ? " (fatal)" : string.Empty));
	}

	private void Record(string Line)
	{
		Logged.Add(Line);
		Debug.Log("Analytics " + Line);
	}
}
