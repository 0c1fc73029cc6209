using UnityEngine;

/// <summary>
/// One weapon cell of the weapon shop grid. PlayerManager fills it; WeaponID is the weapon's place
/// in PlayerManager.Weapons. A click equips the weapon, or offers to buy it when it is not owned.
/// </summary>
public class WeaponIconHandler : MonoBehaviour
{
	#region Functions
	private void OnClick()
	{
		PlayerManager.Instance.EquipWeapon(PlayerManager.Instance.Weapons[WeaponID].RefId);
	}
	#endregion

	#region Vars
	public int WeaponID;
	public UISprite Icon;
	public UILabel Name;
	public UILabel Price;
	public UISprite BottomBG;
	#endregion
}
