namespace GoogleMobileAds.Api
{
  // The possible resolution types of a custom in-app purchase.
  public enum PurchaseResolutionType
  {
    /// <summary>
    /// Failure is the first member, so it is the default value.
    /// </summary>
    Failure,
    Success,
    Cancelled,
    InvalidProduct
  }

  // An interface for custom in-app purchases.
  public interface ICustomInAppPurchase
  {
    // Gets the product id.
    string ProductId { get; }

    // Records a resolution for the in-app purchase.
    void RecordResolution(PurchaseResolutionType resolution);
  }
}
