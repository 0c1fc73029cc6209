/*
 * Keeps fuel, health and armor as fractions from 0 to 1 and drives the out of fuel and out of
 * health screens. DrainFuel spends fuel by distance and, at empty, pauses and shows the out of
 * fuel screen, which ResetFuel or any earlier purchase (checked each frame) closes. DrainHealth
 * takes damage from armor first, saves both values after every hit and, at zero, runs the death
 * sequence: fail any police mission, pause, wait RespawnDelay, then respawn at the hospital. Fuel
 * is never saved, so each load starts with a full tank.
 */
using UnityEngine;
using System.Collections;

public class FuelManager : MonoBehaviour
{
	#region VariablesDeclaration
	public enum DamageReasons
	{
		Unknown,
		JumpedOutVehicle,
		Explosion
	}

	public GameObject FuelContainer;//The fuel gauge on the driving HUD, hidden once fuel is unlimited
	public UILabel FuelLabel;//The gauge's reading inside FuelContainer, the fuel left as a percentage of a full tank
	public float FuelPerMile = 0.1f;//The share of a full tank each mile driven uses
	public float MinFuel = 0.25f;//The fuel the tank is topped up to after an interstitial
	public float HealthPoints = 100.0f;//The damage full health takes
	public float ArmorPoints = 100.0f;//The damage full armor soaks up before health is hit
	public float RespawnDelay = 5.0f;//Seconds the out of health screen shows before the hospital respawn

	public float RemainingFuel { get; set; }//0 (empty) to 1 (full), kept in memory only
	public float RemainingHealth { get; set; }//0 (dead) to 1 (full)
	public float RemainingArmor { get; set; }//0 (none) to 1 (full)

	public static FuelManager Instance;//Reference to this instance
	#endregion

	void Awake()
	{
		Instance = Instance == null ? this : Instance;
		RemainingFuel = 1.0f;
	}

	void Start()
	{
		// A saved health of 0 or less, which is also what a death saves, starts at full health
		// instead; armor is taken as saved, so 0 means none.
		RemainingHealth = SaveDataManager.Instance.PlayerAnalytics.PlayerHealth > 0.0f ? SaveDataManager.Instance.PlayerAnalytics.PlayerHealth : 1.0f;
		RemainingArmor = SaveDataManager.Instance.PlayerAnalytics.PlayerArmor;
	}

	void Update()
	{
		//Any purchase makes fuel unlimited, so buying from the out of fuel screen fills the tank
		if (RemainingFuel <= 0.0f && SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything)
		{
			ResetFuel();
		}
		//Rounded up, so the gauge reads 0% only once the tank is empty
		FuelLabel.text = Mathf.CeilToInt(RemainingFuel * 100.0f) + "%";
	}

	#region Fuel
	public void DrainFuel(float Distance)
	{
		// Example: with FuelPerMile 0.1, 2.5 miles use 0.25 of the tank, so 1.0 becomes 0.75; the
		// clamp keeps the result between empty and full.
		RemainingFuel = Mathf.Clamp01(RemainingFuel - Distance * FuelPerMile);
		// The screen check stops the pause and screen switch from repeating on later drains while
		// the tank stays empty.
		if (RemainingFuel <= 0.0f && !ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.OutOfFuel))
		{
			GameManager.Instance.SetPausedState(true);
			ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.OutOfFuel, true);
		}
	}

	public void ResetFuel()
	{
		RemainingFuel = 1.0f;
		if (ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.OutOfFuel))
		{
			ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame, true);
			GameManager.Instance.SetPausedState(false);
		}
	}

	public void SetMinFuel()
	{
		RemainingFuel = Mathf.Max(RemainingFuel, MinFuel);
	}

	public void QuickRefuelWithAd()
	{
		GameManager.Instance.AnalyticsTotalRefuels++;
		ResetFuel();
		// The tank is filled whether or not an ad plays; the interstitial shows only when enough
		// time has passed since the last one and one is loaded.
		if (GameManager.Instance.TimeSinceLastInterstitial >= GameManager.Instance.MinTimeBetweenInterstitials && AdMob_Manager.Instance.IntIsReady)
		{
			AdMob_Manager.Instance.ShowInterstitial(true);
		}
	}
	#endregion

	#region HealthAndArmor
	public void DrainHealth(float Damage, bool IgnoreArmor = false, DamageReasons DamageReason = DamageReasons.Unknown)
	{
		// Damage after death is ignored, so the death sequence runs once per life.
		if (RemainingHealth <= 0.0f)
		{
			return;
		}
		if (!IgnoreArmor)
		{
			// Example with ArmorPoints and HealthPoints at 100: armor 0.3 soaks 30 of 50 damage,
			// leaving armor at 0 and health losing 0.2.
			float Absorbed = Mathf.Min(RemainingArmor * ArmorPoints, Damage);
			RemainingArmor -= Absorbed / ArmorPoints;
			Damage -= Absorbed;
		}
		RemainingHealth = Mathf.Clamp01(RemainingHealth - Damage / HealthPoints);
		SaveHealthAndArmor();
		if (RemainingHealth <= 0.0f)
		{
			OnPlayerKilled(DamageReason);
		}
	}

	public void ResetHealth()
	{
		RemainingHealth = 1.0f;
		SaveHealthAndArmor();
	}

	/// <summary>
	/// Amount is stored as given, without a clamp; with Save false it reaches the save data only on
	/// the next hit or health reset.
	/// </summary>
	public void SetArmor(float Amount, bool Save)
	{
		RemainingArmor = Amount;
		if (Save)
		{
			SaveHealthAndArmor();
		}
	}

	private void SaveHealthAndArmor()
	{
		SaveDataManager.Instance.PlayerAnalytics.PlayerHealth = RemainingHealth;
		SaveDataManager.Instance.PlayerAnalytics.PlayerArmor = RemainingArmor;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
	}

	private void OnPlayerKilled(DamageReasons DamageReason)
	{
		GoogleAnalytics.Instance.LogEvent("Player Killed", DamageReason.ToString(), string.Empty, 0);
		GameManager.Instance.RespawnHospitalNextPlay = true;
		if (PoliceMissionManager.Instance.IsInMission)
		{
			PoliceMissionManager.Instance.MissionFailed(PoliceMissionManager.FailReason.PlayerKilled, true);
			PoliceMissionManager.Instance.Cleanup();
		}
		GameManager.Instance.SetPausedState(true);
		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.OutOfHealth, true);
		StartCoroutine(RespawnAfterDeath());
	}

	private IEnumerator RespawnAfterDeath()
	{
		// Real time is used, so the wait is not slowed or stopped by Time.timeScale.
		yield return new WaitForSecondsRealtime(RespawnDelay);
		ResetHealth();
		// Health is refilled either way; the unpause and hospital respawn happen only if the out
		// of health screen is still showing.
		if (ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.OutOfHealth))
		{
			GameManager.Instance.SetPausedState(false);
			GameManager.Instance.RespawnAtHospital();
		}
	}
	#endregion
}
