// Stand-in for the second ad network SDK's API types (InMobiAds.Api): the event arguments its client
// interfaces in src/ name. Types only.
using System;

namespace InMobiAds.Api
{
	public class AdLoadFailedEventArgs : EventArgs
	{
	}

	public class AdInteractionEventArgs : EventArgs
	{
	}

	public class AdRewardActionCompletedEventArgs : EventArgs
	{
	}
}
