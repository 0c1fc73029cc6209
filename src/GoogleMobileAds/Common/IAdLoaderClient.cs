using System;

namespace GoogleMobileAds.Common
{
  using GoogleMobileAds.Api;

  // An interface for an ad loader client.
  public interface IAdLoaderClient
  {
    // Called when an adLoader has failed to load an ad.
    event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

    // Called when a custom native template ad has been loaded and is ready to be shown.
    event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

    // Calls adLoader to load ad.
    void LoadAd(AdRequest request);
  }
}
