namespace GoogleMobileAds.Api
{
  // Represents native ad formats.
  public enum NativeAdType
  {
    /// <summary>
    /// Custom templates are the only native format this enum offers.
    /// </summary>
    CustomTemplate
  }
}
