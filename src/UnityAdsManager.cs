/*
 * Initializes Unity Ads on awake and shows an advert on request, then routes the result: finished
 * grants the reward, skipped cancels it, and anything else shows an error popup. After each advert
 * it requests a reload and clears the readiness flag, so Update refreshes the reward button again
 * once ads are ready.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsManager : MonoBehaviour
{
	public static UnityAdsManager Instance;

	public string GameID;

	public bool TestMode;

	private bool LastSeenUnityAdsReady;

	private void Awake()
	{
		Instance = Instance == null ? this : Instance;

		Advertisement.Initialize(GameID, TestMode);
	}

	public bool IsUnityAdReady()
	{
		return Advertisement.IsReady();
	}

	public void ShowUnityAd()
	{
		if (Advertisement.IsReady())
		{
			ShowOptions Options = new ShowOptions();

			Options.resultCallback = OnAdvertEnded;

			Advertisement.Show(Options);
		}
	}

	private void Update()
	{
		// Acts only on the change from not ready to ready, so the button refreshes once per
		// readiness rather than every frame.
		if (!LastSeenUnityAdsReady && IsUnityAdReady())
		{
			LastSeenUnityAdsReady = true;

			//Force the reward ad button to update
			if (RewardAdsButtonHandler.Instance != null)
			{
				RewardAdsButtonHandler.Instance.UpdateRewardAdButton();
			}
		}
	}

	private void OnAdvertEnded(ShowResult Result)
	{
		switch (Result)
		{
			case ShowResult.Finished:
				GameManager.Instance.RewardAdCompleted();

				break;

			case ShowResult.Skipped:
				GameManager.Instance.RewardAdCancelled();

				break;

			case ShowResult.Failed:
			default:
				MessagePopupManager.Instance.ShowMessage("Failed to show advert!", "Sorry but something went wrong and we failed to display the advert, please try again later!");


				break;
		}

		//Call a reload
		AdMob_Manager.Instance.LoadReward(false);

		LastSeenUnityAdsReady = false;

		RewardAdsButtonHandler.Instance.UpdateRewardAdButton();
	}
}
