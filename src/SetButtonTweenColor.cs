/*
 * Each time the object is enabled, picks a random color group and writes its start and end colors
 * into the TweenColor on this object. GetActiveButtonColor reports the chosen group's analytics
 * name, or an empty string before any pick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ColorGroups
{
	public Color StartColor;
	public Color EndColor;

	public string AnalyticsName;
}

public class SetButtonTweenColor : MonoBehaviour
{
	public List<ColorGroups> Colors = new List<ColorGroups>();

	private int ActiveColorGroup = -1;

	private TweenColor SelfTweenColor;


	public static SetButtonTweenColor Instance;

	private void Awake()
	{
		Instance = Instance ?? this;

		SelfTweenColor = GetComponent<TweenColor>();
	}

	private void OnEnable()
	{
		int NewColorIndex = UnityEngine.Random.Range(0, Colors.Count);

		// Rerolls until the pick differs from the last one; the count check stops an endless loop
		// when only one group exists.
		while (NewColorIndex == ActiveColorGroup && Colors.Count > 1)
		{
			NewColorIndex = UnityEngine.Random.Range(0, Colors.Count);
		}

		ActiveColorGroup = NewColorIndex;

		SelfTweenColor.from = Colors[NewColorIndex].StartColor;
		SelfTweenColor.to = Colors[NewColorIndex].EndColor;
	}

	public string GetActiveButtonColor()
	{
		if (ActiveColorGroup >= 0)
		{
			return Colors[ActiveColorGroup].AnalyticsName;
		}

		return string.Empty;
	}
}
