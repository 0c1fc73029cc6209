// Stand-in for NGUI's UIProgressBar: a value from 0 to 1. A change runs onChange (with 'current' set to the bar);
// letting go of the bar (OnPress(false), as NGUI sends on release) raises onDragFinished.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public delegate void OnDragFinished();

	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public OnDragFinished onDragFinished;

	private float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { Set(value); }
	}

	public void Set(float val, bool notify = true)
	{
		val = Mathf.Clamp01(val);
		if (val == mValue)
		{
			return;
		}
		mValue = val;
		if (notify)
		{
			UIProgressBar Before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = Before;
		}
	}

	// Brings the drawn bar up to the value; nothing is drawn here.
	public void ForceUpdate()
	{
	}

	protected void OnPress(bool isPressed)
	{
		if (!isPressed && onDragFinished != null)
		{
			onDragFinished();
		}
	}
}
