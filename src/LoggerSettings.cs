/*
 * Serializable log display settings with defaults, from visibility and line limits to font size.
 */
using System;


[Serializable]
public class LoggerSettings
{
	public bool StartHidden;


	public bool AllowReopen = true;


	public int MaxLinesVisible = 20;


	public float LabelSpacing = 4f;


	public int FontSize = 18;


	public int RepeatedMessageCutOff = 5;
}
