using UnityEngine;

/// <summary>
/// The money packs screen. It opens over the current screens with a message saying why more
/// money is needed; CoinScreenClose hides it again.
/// </summary>
public class MoreCoinsScreenManager : MonoBehaviour
{
	#region Functions
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	public void ShowMessage(string Message)
	{
		MessageLabel.text = Message;
		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.MoreCoins, false);
	}
	#endregion

	#region Vars
	public UILabel MessageLabel;

	public static MoreCoinsScreenManager Instance;
	#endregion
}
