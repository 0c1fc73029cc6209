// Stand-in for NGUI's UIProgressBar: a value from 0 to 1. A change or ForceUpdate runs onChange (with 'current' set to the bar);
// dragging it moves the value; letting go of the bar (OnPress(false), as NGUI sends on release) raises onDragFinished.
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
			ForceUpdate();
		}
	}

	// Brings the bar up to its value: nothing is drawn here, so it only tells the listeners.
	public void ForceUpdate()
	{
		UIProgressBar Before = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = Before;
	}

	// Dragging the bar's thumb moves the value with the touch: the drag over the bar's width (its widget's).
	protected void OnDrag(Vector2 delta)
	{
		value += delta.x / GetComponent<UIWidget>().width;
	}

	protected void OnPress(bool isPressed)
	{
		if (!isPressed && onDragFinished != null)
		{
			onDragFinished();
		}
	}
}
