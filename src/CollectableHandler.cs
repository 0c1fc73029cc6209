/*
 * Runs a pickup's effect when a player-layer collider enters its trigger: it restores health,
 * repairs the vehicle for free or for a price, refuels, or passes a bonus gem to
 * CollectableManager, as chosen by CollectableName. It also holds two flags that
 * CollectableManager reads and writes each frame to decide whether the pickup is shown and spun.
 */
using UnityEngine;


public class CollectableHandler : MonoBehaviour
{
	private void Awake()
	{
		// Must start true while the object is enabled: the manager hides a pickup only when this
		// flag is true, so a false start would leave a far-off pickup visible.
		this.IsActiveNearCamera = true;
		// Every pickup is spun and culled by the manager; bonus gems are then allowed or not by
		// their saved flag.
		this.AllowedActive = true;
	}


	/// <summary>
	/// Called by CollectableManager with one rotation shared by all visible pickups, so they all
	/// spin in step.
	/// </summary>
	public void UpdateRotation(Quaternion Rotation)
	{
		base.transform.rotation = Rotation;
	}


	private void OnTriggerEnter(Collider Obj)
	{
		// Only the walking and the vehicle player layers count; any other collider does nothing.
		if (Obj.gameObject.layer == LayerMask.NameToLayer("WalkingPlayer") || Obj.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			// A name not matched below does nothing on contact.
			switch (this.CollectableName)
			{
			case "Medipack":
				// Medipacks work only on foot, and only when health is below the full value of 1.
				if (!GameManager.Instance.IsInVehicleMode)
				{
					if (FuelManager.Instance.RemainingHealth < 1f)
					{
						FuelManager.Instance.ResetHealth();
						IngameMessageManager.Instance.ShowMessage("You've been restored to 100% health!", 2f, 0.5f, true);
						GoogleAnalytics.Instance.LogEvent("Collectable Collected", "Medipack", string.Empty, 0);
					}
					else
					{
						IngameMessageManager.Instance.ShowMessage("You're already at maximum health!", 2f, 0.5f, true);
					}
				}
				else
				{
					IngameMessageManager.Instance.ShowMessage("You must exit your vehicle to collect the medikit and restore health!", 2f, 0.5f, true);
				}
				break;
			// The free wrench passes false to IngameRepairVehicle and the paid one passes true, so
			// the manager can tell whether to charge.
			case "Wrench_free":
				if (GameManager.Instance.IsInVehicleMode)
				{
					VehicleManager.Instance.IngameRepairVehicle(false);
					IngameMessageManager.Instance.ShowMessage("Vehicle repaired!\n(Repairs at the station are free)", 2f, 0.5f, true);
					GoogleAnalytics.Instance.LogEvent("Collectable Collected", "Wrench (free)", string.Empty, 0);
				}
				else
				{
					IngameMessageManager.Instance.ShowMessage("You must be in your vehicle to have it repaired!", 2f, 0.5f, true);
				}
				break;
			case "Wrench_paid":
				if (GameManager.Instance.IsInVehicleMode)
				{
					// The price scales RepairCost by engine damage: InverseLerp gives 0 at an
					// engine value of 1 and 1 at -0.5, clamped. For example an engine at 0.25
					// gives (0.25 - 1) / (-0.5 - 1) = 0.5, so a RepairCost of 1000 costs 500.
					int RepairPrice = Mathf.RoundToInt(VehicleManager.Instance.GetActiveVehicle().RepairCost * Mathf.InverseLerp(1f, -0.5f, VehicleManager.Instance.GetActiveVehicleSaveData().VehicleDamage.Engine));
					// An undamaged engine rounds to a price of 0, and then no message is shown at
					// all.
					if (RepairPrice > 0)
					{
						if (PlayerManager.Instance.GetPlayerCash() >= RepairPrice)
						{
							VehicleManager.Instance.IngameRepairVehicle(true);
							IngameMessageManager.Instance.ShowMessage("Vehicle repaired!\nYou were charged [FFFF00]" + RepairPrice.ToString("N0") + " money[-] for the repair.", 3f, 0.5f, true);
							GoogleAnalytics.Instance.LogEvent("Collectable Collected", "Wrench (paid)", string.Empty, 0);
						}
						else
						{
							IngameMessageManager.Instance.ShowMessage("You don't have enough money to repair your vehicle!\nYou need [FFFF00]" + RepairPrice.ToString("N0") + " money[-] to repair the current damage!", 3f, 0.5f, true);
						}
					}
				}
				else
				{
					IngameMessageManager.Instance.ShowMessage("You must be in your vehicle to have it repaired!", 2f, 0.5f, true);
				}
				break;
			case "Fuel":
				if (GameManager.Instance.IsInVehicleMode)
				{
					// A tank at 0.95 or above counts as full, so nearly full tanks are not
					// refilled.
					if (FuelManager.Instance.RemainingFuel < 0.95f)
					{
						FuelManager.Instance.QuickRefuelWithAd();
						IngameMessageManager.Instance.ShowMessage("Your vehicle has been refueled!", 2f, 0.5f, true);
						GoogleAnalytics.Instance.LogEvent("Collectable Collected", "Fuel", string.Empty, 0);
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
				break;
			case "Bonus":
				// Gems don't check vehicle mode; the manager handles hiding, saving and the
				// reward.
				CollectableManager.Instance.MarkBonusCollected(base.gameObject);
				break;
			}
		}
	}


	public bool IsActiveNearCamera { get; set; }


	public bool AllowedActive { get; set; }


	/// <summary>
	/// Must be one of the case strings above, such as "Bonus", which AutoPopulate also uses to find
	/// gems.
	/// </summary>
	public string CollectableName;
}
