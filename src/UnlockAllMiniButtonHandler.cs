/*
 * A small offer button whose label counts down with the shared timer in UnlockEverythingHandler;
 * it switches itself off once the unlock-everything purchase is recorded.
 */
using UnityEngine;

public class UnlockAllMiniButtonHandler : MonoBehaviour 
{
	public UILabel textLabel;

	void OnEnable() 
	{
		if(SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything)
		{
			gameObject.SetActive(false);
		}
	}

	void Update ()
	{
		textLabel.text = "Unlock everything!\nOffer ends: " + 
			"[FFFF00]" + UnlockEverythingHandler.FormatTime(UnlockEverythingHandler.selfRef.remainingTime) + "[-]";
	}
}
