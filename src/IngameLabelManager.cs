using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-game status labels, one per LabelType in enum order.
/// </summary>
public class IngameLabelManager : MonoBehaviour
{
	#region Enums
	public enum LabelType
	{
		Siren
	}
	#endregion

	#region Functions
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	public void UpdateLabel(LabelType Type, string Text)
	{
		Labels[(int)Type].text = Text;
	}
	#endregion

	#region Vars
	public List<UILabel> Labels = new List<UILabel>();

	public static IngameLabelManager Instance;
	#endregion
}
