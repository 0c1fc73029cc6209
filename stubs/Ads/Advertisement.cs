// Stand-in for the engine's video ad service (UnityEngine.Advertisements). Initialising makes an advert ready at
// once; showing one plays it to the end and reports Finished to the caller's callback.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		internal static bool Initialized;

		public static void Initialize(string GameId, bool TestMode)
		{
			Debug.Log("Video ads: initialise (game id \"" + GameId + "\", test mode " + TestMode + ")");
			Initialized = true;
		}

		public static bool IsReady()
		{
			return Initialized;
		}

		public static void Show(ShowOptions Options)
		{
			Debug.Log("Video ads: advert shown to the end");
			if (Options != null && Options.resultCallback != null)
			{
				Options.resultCallback(ShowResult.Finished);
			}
		}
	}
}
