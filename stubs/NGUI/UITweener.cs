// Stand-in for NGUI's UITweener: a factor running 0 to 1 over duration seconds of unscaled time while enabled, applied by the subclass.
// Once: at the end it stops (disables itself) and runs onFinished. Loop starts over; PingPong turns back at each end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float mFactor;
	private float mDirection = 1f;

	protected abstract void OnUpdate(float factor);

	protected void Update()
	{
		float Delta = Time.unscaledDeltaTime;
		mFactor += (duration > 0f ? Delta / duration : 1f) * mDirection;

		if (style == Style.Loop && mFactor > 1f)
		{
			mFactor -= Mathf.FloorToInt(mFactor);
		}
		else if (style == Style.PingPong && mFactor > 1f)
		{
			mFactor = 2f - mFactor;
			mDirection = -mDirection;
		}
		else if (style == Style.PingPong && mFactor < 0f)
		{
			mFactor = -mFactor;
			mDirection = -mDirection;
		}

		if (style == Style.Once && (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			OnUpdate(mFactor);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			OnUpdate(mFactor);
		}
	}

	public void PlayForward()
	{
		mDirection = 1f;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		mFactor = mDirection < 0f ? 1f : 0f;
		OnUpdate(mFactor);
	}

	public void SetOnFinished(EventDelegate.Callback del)
	{
		onFinished.Clear();
		EventDelegate.Add(onFinished, del);
	}

	public void SetOnFinished(EventDelegate del)
	{
		onFinished.Clear();
		EventDelegate.Add(onFinished, del);
	}

	public void RemoveOnFinished(EventDelegate del)
	{
		EventDelegate.Remove(onFinished, del);
	}
}
