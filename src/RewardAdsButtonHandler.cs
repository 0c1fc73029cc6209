using UnityEngine;

public class RewardAdsButtonHandler : MonoBehaviour {

    /// <summary>
    /// Static reference to this class, act as a singleton
    /// </summary>
    public static RewardAdsButtonHandler Instance;

    /// <summary>
    /// Reference to multiple NGUI components like our buttons and label text
    /// </summary>
    public UILabel RewardAdLabel;
    public UIWidget RewardAdButtonIngameDriving;
    public UILabel RewardAdLabelIngameDriving;
    public UIWidget RewardAdButtonIngameWalking;
    public UILabel RewardAdLabelIngameWalking;

    /// <summary>
    /// Reference to the reward ad button so we could change it color and disable it if ad not ready
    /// </summary>
    public TweenColor RewardAdTween;
    public UISprite RewardAdBackground;
    public UIWidget RewardAdContainer;

    /// <summary>
    /// Keep last remembered amount of reward player received, defaulted to max amount 1000 to ensure that even if we currently load new ad,
    /// the buttons text still shows some placeholder numbers
    /// </summary>
    private float LastSeenArgsAmount = 1000;

    /// <summary>
    /// This script is referenced by HUD only, so we can assume that once it awake, the HUD got instantiated earlier and we could set it to be singleton
    /// </summary>
    private void Awake () {

        // Keeps the first instance; any later one leaves Instance pointing at the original.
        Instance = (Instance == null) ? this : Instance;
    }

	/// <summary>
	/// Subscribes to events
	/// </summary>
    private void OnEnable () {

        // Handlers are added here and removed in OnDisable, so a disabled HUD gets no ad
        // callbacks. AdMob_Manager.Instance must already exist when this enables.
        AdMob_Manager.Instance.RewardBasedVideo.OnAdRewarded += OnRewardAdCompleted;
        AdMob_Manager.Instance.RewardBasedVideo.OnAdClosed += OnRewardAdClosed;
        AdMob_Manager.Instance.RewardBasedVideo.OnAdLoaded += OnRewardAdLoaded;
        AdMob_Manager.Instance.RewardBasedVideo.OnAdFailedToLoad += OnRewardAdFailedToLoad;

        // Only request a load when nothing is ready or in flight, so re-enabling the HUD does not
        // start duplicate requests.
        if ( AdMob_Manager.Instance.RewardIsReady == false && AdMob_Manager.Instance.RewardIsLoading == false ) {

            AdMob_Manager.Instance.LoadReward(false);
        }

        // Refresh now, because the load events may have fired while this was disabled and
        // unsubscribed.
        UpdateRewardAdButton ();
    }

    /// <summary>
    /// Unsubscribes to events
    /// </summary>
    private void OnDisable () {

        AdMob_Manager.Instance.RewardBasedVideo.OnAdRewarded -= OnRewardAdCompleted;
        AdMob_Manager.Instance.RewardBasedVideo.OnAdClosed -= OnRewardAdClosed;
        AdMob_Manager.Instance.RewardBasedVideo.OnAdLoaded -= OnRewardAdLoaded;
        AdMob_Manager.Instance.RewardBasedVideo.OnAdFailedToLoad -= OnRewardAdFailedToLoad;
    }

    /// <summary>
    /// Called when user successfull view reward ads video, the script remember the amount we receive, and update the ad button
    /// Ad not close from here, player still need to press close button to close, because reward events triggered once player completed the video, without needing
    /// to close the ad itself
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Args"></param>
    public void OnRewardAdCompleted ( object Sender, GoogleMobileAds.Api.Reward Args ) {

        // The granted amount becomes the base that the daily decay is applied to, so later labels
        // scale from the last reward seen.
        LastSeenArgsAmount = (float)Args.Amount;

        UpdateRewardAdButton ();
    }

    /// <summary>
    /// Called when user close the ad
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Args"></param>
    public void OnRewardAdClosed ( object Sender, System.EventArgs Args ) {

        UpdateRewardAdButton ();
    }

    /// <summary>
    /// Called when the ad has been loaded and availabe to display, player can now press the reward ad button to view the reward ad
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Args"></param>
    public void OnRewardAdLoaded ( object Sender, System.EventArgs Args ) {

        UpdateRewardAdButton ();
    }

    /// <summary>
    /// Called when failed to fetch ad, the ad button wont be active and not clickable, a notice will be shown to tell user there will be no ads right now
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Args"></param>
    public void OnRewardAdFailedToLoad ( object Sender, System.EventArgs Args ) {

        UpdateRewardAdButton ();
    }

    /// <summary>
    /// This function will update our ui text label and button activation based on current reward ad state (Ready/Loading/NotAvailable/ HasAlreadyWatchedRewardAdsToday)
    /// </summary>
    public void UpdateRewardAdButton () {

        // An ad from either network counts as ready, but the loading state below checks only
        // AdMob.
        if (AdMob_Manager.Instance.RewardIsReady || UnityAdsManager.Instance.IsUnityAdReady() ) {

            RewardAdContainer.alpha = 1;

            // The daily cap is 5 watches; from the fifth on, the limit message replaces the offer.
            if (SaveDataManager.Instance.PlayerAnalytics.RewardAdsWatchedToday < 5)
            {

                // Calculate current reward amount on second watch and so on by some percentage
                float RewardAmount = LastSeenArgsAmount;
                // Each watch today cuts the reward by a quarter. With a base of 1000, three
                // watches give 421.875, shown as 422.
                for (int i = 0; i < SaveDataManager.Instance.PlayerAnalytics.RewardAdsWatchedToday; ++i)
                {
                    RewardAmount *= 0.75f;
                }

                int RoundedRewardAmount = Mathf.RoundToInt(RewardAmount);

                // The pulsing tween runs only while an offer is shown; every other state turns it
                // off and sets a fixed background colour.
                RewardAdTween.enabled = true;

                // "N0" adds digit grouping from the current culture and shows no decimals.
                RewardAdLabel.text = "Get [FFFF00]+" + RoundedRewardAmount.ToString("N0") + "[-] by tapping here and watching an advert!";
                RewardAdLabelIngameDriving.text = "+" + RoundedRewardAmount.ToString("N0") + " :money_icon:";
                NGUITools.SetActive(RewardAdButtonIngameDriving.cachedGameObject, true);
                RewardAdLabelIngameWalking.text = "+" + RoundedRewardAmount.ToString("N0") + " :money_icon:";
                NGUITools.SetActive (RewardAdButtonIngameWalking.cachedGameObject, true);
            }
            else {

                RewardAdLabel.text = "[FFFF00]Daily reward limit reached![-] Come back tomorrow to earn more rewards!";
                RewardAdLabelIngameDriving.text = "N/A";
                NGUITools.SetActive(RewardAdButtonIngameDriving.cachedGameObject, false);
                RewardAdLabelIngameWalking.text = "N/A";
                NGUITools.SetActive (RewardAdButtonIngameWalking.cachedGameObject, false);
                RewardAdTween.enabled = false;
                RewardAdBackground.color = new Color (0.3f, 0.3f, 0.3f);
            }
        }
        else if (AdMob_Manager.Instance.RewardIsLoading) {

            // This is reached only when neither network has an ad ready and AdMob is still
            // loading.
            RewardAdContainer.alpha = 0.75f;
            RewardAdLabel.text = "Checking for available reward ads..";
            RewardAdLabelIngameDriving.text = "N/A";
            NGUITools.SetActive(RewardAdButtonIngameDriving.cachedGameObject, false);
            RewardAdLabelIngameWalking.text = "N/A";
            NGUITools.SetActive (RewardAdButtonIngameWalking.cachedGameObject, false);
            RewardAdTween.enabled = false;
            RewardAdBackground.color = new Color (0.8627451f, 0.3921569f, 0.1176471f);
        }
        else {

            RewardAdContainer.alpha = 0.75f;
            RewardAdLabel.text = "Reward ads unavailable! Check your internet connection or try again later!";
            RewardAdLabelIngameDriving.text = "N/A";
            NGUITools.SetActive(RewardAdButtonIngameDriving.cachedGameObject, false);
            RewardAdLabelIngameWalking.text = "N/A";
            NGUITools.SetActive (RewardAdButtonIngameWalking.cachedGameObject, false);
            RewardAdTween.enabled = false;
            RewardAdBackground.color = new Color (0.7f, 0.35f, 0.30f);
        }
    }
}
