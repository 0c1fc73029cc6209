// Stand-in for NGUI's UICamera: the statics describing the touch being handled. Whoever delivers a touch event sets them.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
	}

	public class MouseOrTouch
	{
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static Vector2 lastEventPosition;
}
