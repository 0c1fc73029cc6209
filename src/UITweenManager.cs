/*
 * Keeps named groups of NGUI tweeners that can be switched on or off by name, and can stop every
 * group at once. Lookups return the first group with a matching name, and an unknown name logs an
 * error. IsGroupActive is a flag set by these methods, not read from the tweeners.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TweenGroup
{
	/// <summary>
	/// Being an auto-property, this flag is not serialized by Unity, so it starts false at runtime.
	/// </summary>
	public bool IsGroupActive { get; set; }
	public string GroupName;
	public List<UITweener> Tweens = new List<UITweener>();
}

public class UITweenManager : MonoBehaviour
{
	#region Functions
	
	private void Awake()
	{
		// Only the first manager to wake becomes Instance.
		Instance = (Instance == null) ? this : Instance;
	}
	
	public void StopAllTweens()
	{
		foreach (TweenGroup Group in TweenGroups)
		{
			foreach (UITweener Tween in Group.Tweens)
			{
				Tween.ResetToBeginning();
				Tween.enabled = false;
			}

			Group.IsGroupActive = false;
		}
	}
	
	public void SetTweenGroupActive(string GroupName, bool WantActive)
	{
		TweenGroup Group = GetGroupByGroupName(GroupName);
		if (Group != null)
		{
			foreach (UITweener Tween in Group.Tweens)
			{
				if (!WantActive)
				{
					// Deactivating rewinds each tween to its start; activating only re-enables it.
					Tween.ResetToBeginning();
				}
				Tween.enabled = WantActive;
			}

			Group.IsGroupActive = WantActive;
		}
		else
		{
			Debug.LogError("Tween group '" + GroupName + "' was not found!");
		}
	}

	public bool IsTweenGroupActive(string GroupName)
	{
		TweenGroup Group = GetGroupByGroupName(GroupName);
		if (Group != null)
		{
			return Group.IsGroupActive;
		}
		else
		{
			Debug.LogError("Tween group '" + GroupName + "' was not found!");
			return false;
		}
	}

	private TweenGroup GetGroupByGroupName(string SearchGroupName)
	{
		foreach (TweenGroup Group in TweenGroups)
		{
			// When names are duplicated, the first group wins.
			if (Group.GroupName == SearchGroupName)
			{
				return Group;
			}
		}

		return null;
	}
	
	#endregion
	
	#region Vars
	
	public static UITweenManager Instance;
	public List<TweenGroup> TweenGroups = new List<TweenGroup>();
	#endregion
}
