// Stand-in for NGUI's EventDelegate: a callback kept in a list (onChange, onFinished) and run by the widget that owns the list.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	private Callback mCallback;
	private MonoBehaviour mTarget;
	private string mMethodName;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public void Execute()
	{
		if (mCallback == null && mTarget != null)
		{
			for (System.Type T = mTarget.GetType(); T != null && mCallback == null; T = T.BaseType)
			{
				MethodInfo Method = T.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
				if (Method != null)
				{
					mCallback = (Callback)System.Delegate.CreateDelegate(typeof(Callback), mTarget, Method);
				}
			}
		}
		if (mCallback != null)
		{
			mCallback();
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate Del = new EventDelegate(callback);
		list.Add(Del);
		return Del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate del)
	{
		if (!list.Contains(del))
		{
			list.Add(del);
		}
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate del)
	{
		return list.Remove(del);
	}

	// Runs a copy, so a callback may add or remove entries of the list it is called from.
	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate Del in list.ToArray())
		{
			Del.Execute();
		}
	}
}
