// Stand-in for the engine's Debug log: every message is one line on standard output.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's LogType also has Assert and Exception; this stub has only these three.
	/// </summary>
	public enum LogType { Error, Warning, Log }

	public static class Debug
	{
		static void Write(LogType type, object message)
		{
			string Text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? Text : "[" + type + "] " + Text);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
	}
}
