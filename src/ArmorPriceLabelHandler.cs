/*
 * Refreshes its label with the armor price, grouped with thousands separators, each time it is
 * enabled.
 */
using UnityEngine;

public class ArmorPriceLabelHandler : MonoBehaviour {

	private UILabel SelfLabel;

	private void Awake () {
		this.SelfLabel = this.GetComponent<UILabel> ();
	}
	
	private void OnEnable () {
		this.SelfLabel.text = GameManager.Instance.GetArmorPrice ().ToString ("N0") + " :money_icon:";
	}
}
