using System;
using InMobiAds.Api;

namespace InMobiAds.Common
{
    /// <summary>
    /// Internal, so only code in the same assembly can use it. Both OnAdReceived and
    /// OnAdLoadSucceeded concern loading, and IsReady should be true before Show.
    /// </summary>
    internal interface IInterstitialClient
    {
        // Called when an interstitial ad is loaded.
        event EventHandler<EventArgs> OnAdReceived;

        // Called when an interstitial ad is successfully loaded.
        event EventHandler<EventArgs> OnAdLoadSucceeded;

        // Called when an interstitial ad load fails.
        event EventHandler<AdLoadFailedEventArgs> OnAdLoadFailed;

        // Called when showing an interstitial ad fails.
        event EventHandler<EventArgs> OnAdDisplayFailed;

        //Called when an interstitial ad will display.
        event EventHandler<EventArgs> OnAdWillDisplay;

        // Called when an interstitial ad is displayed.
        event EventHandler<EventArgs> OnAdDisplayed;

        // Called when an interstitial ad is dismissed.
        event EventHandler<EventArgs> OnAdDismissed;

        // Called when an interstitial ad is clicked.
        event EventHandler<AdInteractionEventArgs> OnAdInteraction;

        // Called when an interstitial ad leaves the application.
        event EventHandler<EventArgs> OnUserLeftApplication;

        // Called when an interstitial ad reward action is completed.
        event EventHandler<AdRewardActionCompletedEventArgs> OnAdRewardActionCompleted;

        // Creates an IMInterstitial using the provided placementId.
        void CreateInterstitialAd(string placementId);

        // Loads the interstitial ad.
        void LoadAd();

        // Returns true if an interstitial ad has been loaded and is ready to display.
        bool IsReady();

        // Shows an interstitial ad.
        void Show();

        // Sets comma-separated keywords to get targeted advertisements.
        void SetKeywords(string keywords);
    }
}
