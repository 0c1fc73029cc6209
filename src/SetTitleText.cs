/*
 * On every enable, sets the label to the colour-coded title, adding the Pro suffix only for
 * premium builds or players who have bought anything.
 */
using UnityEngine;

public class SetTitleText : MonoBehaviour
{
	#region Functions
	private void Awake()
	{
		SelfLabel	 = GetComponent<UILabel>();
	}
	
	private void OnEnable()
	{
		if (GameManager.Instance.IsPremiumBuild ||
		    SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything)
		{
			SelfLabel.text = "[FFFF00]Fire Truck[-] [FF8800]Rescue[-] Simulator [FFCC00]Pro[-]";
		}
		else
		{
			SelfLabel.text = "[FFFF00]Fire Truck[-] [FF8800]Rescue[-] Simulator";
		}
	}
	#endregion
	
	#region Vars
	private UILabel  SelfLabel;
	#endregion
}
