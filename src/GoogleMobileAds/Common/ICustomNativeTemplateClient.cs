using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
  using GoogleMobileAds.Api;

  // An interface for a custom native template client.
  public interface ICustomNativeTemplateClient
  {
    // Gets the identifier for the native template as defined on the AdMob front end.
    string GetTemplateId();

    // Gets the image byte array asset for the asset with the given key.
    byte[] GetImageByteArray(string key);

    // Gets a list of all assets available to display.
    List<string> GetAvailableAssetNames();

    // Gets the string asset for the asset with the given key.
    string GetText(string key);

    // Called when the native ad has been clicked.
    void PerformClick(string assetName);

    // Called when the native ad has been viewed by the user.
    void RecordImpression();
  }
}
