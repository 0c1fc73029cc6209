/// <summary>
/// Notification permission states; zero, the default, means not yet determined.
/// </summary>
public enum OSNotificationPermission
{
	NotDetermined = 0,
	Authorized = 1,
	Denied = 2,
}
