// Stand-in for the push notification service (OneSignal and its notification types). No notification arrives here:
// the handlers are accepted and never called; it keeps the in-focus display option and the subscription state it is told,
// which lasts between runs as the device keeps it (here in the saved preferences).
using System;
using UnityEngine;

public static class OneSignal
{
	public enum OSInFocusDisplayOption
	{
		None
	}

	public class Builder
	{
		public Builder HandleNotificationOpened(Action<OSNotificationOpenedResult> Handler)
		{
			return this;
		}

		public Builder HandleNotificationReceived(Action<OSNotification> Handler)
		{
			return this;
		}

		public void EndInit()
		{
			Debug.Log("Push: initialised");
		}
	}

	public static OSInFocusDisplayOption inFocusDisplayType;

	private const string SubscribedKey = "OneSignal.Subscribed";

	public static Builder StartInit(string AppId)
	{
		Debug.Log("Push: init for app " + AppId);
		return new Builder();
	}

	public static void SetSubscription(bool Enable)
	{
		Debug.Log("Push: subscription " + (Enable ? "on" : "off"));
		PlayerPrefs.SetInt(SubscribedKey, Enable ? 1 : 0);
	}

	public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
	{
		return new OSPermissionSubscriptionState(new OSSubscriptionState(PlayerPrefs.GetInt(SubscribedKey, 1) == 1));
	}
}

public class OSPermissionSubscriptionState
{
	public readonly OSSubscriptionState subscriptionStatus;

	public OSPermissionSubscriptionState(OSSubscriptionState SubscriptionStatus)
	{
		subscriptionStatus = SubscriptionStatus;
	}
}

public class OSSubscriptionState
{
	public readonly bool subscribed;

	public OSSubscriptionState(bool Subscribed)
	{
		subscribed = Subscribed;
	}
}

public class OSNotificationPayload
{
	public string title = string.Empty;
}

public class OSNotification
{
	public OSNotificationPayload payload = new OSNotificationPayload();
}

public class OSNotificationOpenedResult
{
	public OSNotification notification = new OSNotification();
}
