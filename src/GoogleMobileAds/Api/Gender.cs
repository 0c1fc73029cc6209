/*
 * Gender values, with Unknown first so it is the default zero.
 */
namespace GoogleMobileAds.Api
{
  // Represents gender.
  public enum Gender
  {
    Unknown,
    Male,
    Female
  }
}
