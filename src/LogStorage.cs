/*
 * Serializable record of one log entry, holding the shown text, its Unity log type and the stack
 * trace.
 */
using System;
using UnityEngine;


[Serializable]
public class LogStorage
{
	public LogStorage(string InVisibleString, LogType InStringType, string InStackTrace)
	{
		this.VisibleString = InVisibleString;
		this.StringType = InStringType;
		this.StackTrace = InStackTrace;
	}


	public string VisibleString;


	public LogType StringType;


	public string StackTrace;
}
