// Stand-in for the mobile ad network's manager (AdMob_Manager). Loading succeeds at once; a shown rewarded
// advert completes, raising the reward and then the closed event, and the next one is loaded; banners and
// interstitials only change their ready/visible state, a shown interstitial and each loaded banner's first showing are reported. EnableAdMob off stops banners and interstitials. Every request is logged.
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdMob_Manager : MonoBehaviour
{
	public class RewardVideo
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		internal void Loaded(object Sender)
		{
			if (OnAdLoaded != null)
			{
				OnAdLoaded(Sender, EventArgs.Empty);
			}
		}

		internal void Completed(object Sender, double Amount)
		{
			if (OnAdRewarded != null)
			{
				OnAdRewarded(Sender, new Reward { Amount = Amount });
			}

			if (OnAdClosed != null)
			{
				OnAdClosed(Sender, EventArgs.Empty);
			}
		}
	}

	public static AdMob_Manager Instance;

	public bool EnableAdMob = true;

	// The amount the rewarded ad unit grants per completed advert.
	public double RewardAmount = 1000;

	public readonly RewardVideo RewardBasedVideo = new RewardVideo();

	// The ad network's report of an interstitial put on screen.
	public event EventHandler<EventArgs> OnInterstitialShown;

	// The ad network's report of a loaded banner first put on screen (an impression).
	public event EventHandler<EventArgs> OnBannerShown;
	private bool BannerImpressionMade;

	public bool BannerIsReady { get; private set; }
	public bool BannerWantedVisible { get; private set; }
	public bool BannerIsVisible { get; private set; }

	public bool IntIsReady { get; private set; }
	public bool IntIsLoading { get; private set; }
	public bool IntWantedVisible { get; private set; }

	public bool RewardIsReady { get; private set; }
	public bool RewardIsLoading { get; private set; }

	private void Awake()
	{
		Instance = Instance == null ? this : Instance;
	}

	public void LoadBanner(AdSize Size, AdPosition Position, bool DisplayImmediately)
	{
		LoadBanner(Size, Position.ToString(), DisplayImmediately);
	}

	public void LoadBanner(AdSize Size, int X, int Y, bool DisplayImmediately)
	{
		LoadBanner(Size, X + "," + Y, DisplayImmediately);
	}

	private void LoadBanner(AdSize Size, string Where, bool DisplayImmediately)
	{
		Debug.Log("Ads: load banner " + Size + " at " + Where + (DisplayImmediately ? ", shown" : string.Empty) + (EnableAdMob ? string.Empty : " (ads disabled)"));

		if (EnableAdMob)
		{
			BannerIsReady = true;
			BannerImpressionMade = false;
			BannerWantedVisible = DisplayImmediately;
			BannerIsVisible = DisplayImmediately;
			ReportBannerShown();
		}
	}

	public void ShowBanner(bool ForceShow)
	{
		Debug.Log("Ads: show banner" + (ForceShow ? " (forced)" : string.Empty));

		if (EnableAdMob && BannerIsReady && (BannerWantedVisible || ForceShow))
		{
			BannerWantedVisible = true;
			BannerIsVisible = true;
			ReportBannerShown();
		}
	}

	private void ReportBannerShown()
	{
		if (BannerIsVisible && !BannerImpressionMade)
		{
			BannerImpressionMade = true;
			if (OnBannerShown != null)
			{
				OnBannerShown(this, EventArgs.Empty);
			}
		}
	}

	public void HideBanner(bool IsOverlay = false)
	{
		Debug.Log("Ads: hide banner" + (IsOverlay ? " (under an overlay)" : string.Empty));

		BannerIsVisible = false;
		if (!IsOverlay)
		{
			BannerWantedVisible = false;
		}
	}

	public void DestroyBanner()
	{
		Debug.Log("Ads: destroy banner");

		BannerIsReady = false;
		BannerWantedVisible = false;
		BannerIsVisible = false;
	}

	public void LoadInterstitial(bool ShowWhenReady)
	{
		Debug.Log("Ads: load interstitial" + (ShowWhenReady ? ", shown when ready" : string.Empty) + (EnableAdMob ? string.Empty : " (ads disabled)"));

		if (EnableAdMob)
		{
			IntIsLoading = false;
			IntIsReady = true;

			if (ShowWhenReady)
			{
				ShowInterstitial(true);
			}
		}
	}

	public void ShowInterstitial(bool WantVisible)
	{
		IntWantedVisible = WantVisible;
		if (IntIsReady && WantVisible)
		{
			Debug.Log("Ads: interstitial shown");
			IntIsReady = false;
			if (OnInterstitialShown != null)
			{
				OnInterstitialShown(this, EventArgs.Empty);
			}
		}
	}

	public void CancelInterstitial()
	{
		Debug.Log("Ads: cancel interstitial");

		IntIsReady = false;
		IntIsLoading = false;
		IntWantedVisible = false;
	}

	public void LoadReward(bool ShowWhenReady)
	{
		Debug.Log("Ads: load reward advert" + (ShowWhenReady ? ", shown when ready" : string.Empty));

		RewardIsLoading = false;
		RewardIsReady = true;
		RewardBasedVideo.Loaded(this);

		if (ShowWhenReady)
		{
			ShowReward();
		}
	}

	public void ShowReward()
	{
		if (!RewardIsReady)
		{
			Debug.Log("Ads: show reward advert (none ready)");
			return;
		}

		Debug.Log("Ads: reward advert shown to the end, reward " + RewardAmount);

		RewardIsReady = false;
		RewardBasedVideo.Completed(this, RewardAmount);

		// The next advert is requested once this one has closed.
		LoadReward(false);
	}
}
