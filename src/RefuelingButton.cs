using UnityEngine;

/// <summary>
/// The in-game refuel button. It refuels the vehicle the player sits in, unless its tank is
/// already 95% full or more.
/// </summary>
public class RefuelingButton : MonoBehaviour
{
	#region Functions
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	public void RefuelButtonClick()
	{
		if (GameManager.Instance.IsInVehicleMode)
		{
			if (FuelManager.Instance.RemainingFuel < 0.95f)
			{
				FuelManager.Instance.QuickRefuelWithAd();
				IngameMessageManager.Instance.ShowMessage("Your vehicle has been refueled!", 2f, 0.5f, true);
			}
			else
			{
				IngameMessageManager.Instance.ShowMessage("Your vehicle's fuel is already full!", 2f, 0.5f, true);
			}
		}
		else
		{
			IngameMessageManager.Instance.ShowMessage("You must be in your vehicle to refuel!", 2f, 0.5f, true);
		}
	}
	#endregion

	#region Vars
	public static RefuelingButton Instance;
	#endregion
}
