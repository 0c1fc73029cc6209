using InMobiAds.Api;
using System;

namespace InMobiAds.Common
{
    /// <summary>
    /// Internal, so only code in the same assembly can use it. Keywords go in as one
    /// comma-separated string, and position is a plain int.
    /// </summary>
    internal interface IBannerAdClient
    {
        // Called when an ad is successfully loaded.
        event EventHandler<EventArgs> OnAdLoadSucceeded;

        // Called when an ad load fails.
        event EventHandler<AdLoadFailedEventArgs> OnAdLoadFailed;

        // Called when an ad is displayed.
        event EventHandler<EventArgs> OnAdDisplayed;

        // Called when an ad is dismissed.
        event EventHandler<EventArgs> OnAdDismissed;

        // Called when an ad is clicked.
        event EventHandler<AdInteractionEventArgs> OnAdInteraction;

        // Called when an ad leaves the application.
        event EventHandler<EventArgs> OnUserLeftApplication;

        //Called when an ad reward action is triggered.
        event EventHandler<AdRewardActionCompletedEventArgs> OnAdRewardActionCompleted;

        //Creates an IMBanner with provided placement id, width, height and position.
        void CreateBannerAd(string placementId, int width, int height, int position);

        //Sets the comma-separated keywords to get targetted advertisement.
        void SetKeywords(string keywords);

        //Sets whether the ads should auto refresh.
        void SetEnableAutoRefresh(bool flag);

        //Sets the refresh interval for loading up the ad.
        void SetRefreshInterval(int interval);

        //Loads the ad.
        void LoadAd();

        //Destroys the ad.
        void DestroyBannerAd();
    }
}
