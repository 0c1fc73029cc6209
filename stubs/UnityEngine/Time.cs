// Stand-in for the engine's Time: frame, scaled, unscaled and fixed clocks, advanced by HostLoop.Step.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal static double TimeD, UnscaledD, FixedD;
		internal static bool InFixed;
		static float Delta, UnscaledDelta;

		public static float deltaTime { get { return InFixed ? fixedDeltaTime : Delta; } }
		public static float unscaledDeltaTime { get { return UnscaledDelta; } }
		public static float time { get { return (float)(InFixed ? FixedD : TimeD); } }
		/// <summary>
		/// Always equals time in this stub, while Unity counts from the last scene load.
		/// </summary>
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; }
		public static float fixedDeltaTime { get; set; }
		public static float maximumDeltaTime { get; set; }
		public static float maximumParticleDeltaTime { get; set; }

		static Time() { Reset(); }

		internal static void Reset()
		{
			TimeD = UnscaledD = FixedD = 0;
			InFixed = false;
			Delta = UnscaledDelta = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
			maximumParticleDeltaTime = 0.03f;
		}

		internal static void BeginFrame(float seconds)
		{
			frameCount++;
			UnscaledDelta = seconds;
			UnscaledD += seconds;
			Delta = Math.Min(seconds, maximumDeltaTime) * timeScale;
			TimeD += Delta;
		}
	}
}
