// Stand-in for the mobile ad network SDK's API types (GoogleMobileAds.Api): the banner sizes and positions,
// the request, the reward and the event arguments that src/ names. They hold values only.
using System;

namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top,
		Bottom
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize("SmartBanner");
		public static readonly AdSize MediumRectangle = new AdSize("MediumRectangle");

		private readonly string Name;

		private AdSize(string Name)
		{
			this.Name = Name;
		}

		public override string ToString()
		{
			return Name;
		}
	}

	public class AdRequest
	{
	}

	public class Reward : EventArgs
	{
		public double Amount;
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class CustomNativeEventArgs : EventArgs
	{
	}
}
