using System.Collections;
using UnityEngine;

/// <summary>
/// The live state of one mission enemy, hostage or enemy vehicle. It starts from the mission's
/// spawn data; PoliceMissionManager reads and advances most of it as it drives the enemy.
/// </summary>
public class EnemyCharacterData
{
	public bool IsVehicle;
	public bool IsHostage;
	public bool IsAlive = true;
	public int Health;
	public int EnemyTier;

	public bool HasSpawned;
	public float RemainingDelay;
	public bool WaitForSpawn;
	public bool HasReachedDestination;
	public float BezierLength;
	public float CurPercentFromDest;
	public float SpeedMultiplier;
	public bool IsMoving;
	public Vector3 CurrentRandomMoveAmount;

	public bool IsHiding;
	public bool IsCrouched;
	public float TimeSinceEnemyToggleHide;
	public float EnemyHideTime;
	public float EnemyShowTime;

	/// <summary>
	/// 2 or more means the target is not in sight; the enemy starts without having seen it.
	/// </summary>
	public float TimeSinceLineOfSightTarget = 2f;
	public float TimeSinceLastOutOfVisionLineOfSightCheck;

	public bool HasDoneInitialWeaponPullOut;
	public bool IsSwitchingWeapon;
	public bool IsWaitingOnWeaponCooldown;
	public bool IsReloading;
	public int AmmoRemaining;

	public EnemyCharacterData(MissionEnemySpawnData SpawnData)
	{
		IsVehicle = SpawnData.IsVehicle;
		IsHostage = SpawnData.IsHostage;
		Health = SpawnData.EnemyHealth;
		EnemyTier = SpawnData.EnemyTier;
		RemainingDelay = SpawnData.StartDelay;
		WaitForSpawn = SpawnData.WaitForSpawn;
		SpeedMultiplier = SpawnData.SpeedMultiplier;
		EnemyHideTime = SpawnData.HideTime;
		EnemyShowTime = SpawnData.ShowTime;
		AmmoRemaining = SpawnData.TotalAmmoPerClip;
	}
}

/// <summary>
/// One mission enemy, hostage or enemy vehicle. It moves where PoliceMissionManager sends it, takes
/// hits until its health is gone, and shoots at the player (or, in an escort, at the escorted car
/// until the player comes close) when PoliceMissionManager has found a line of sight.
/// </summary>
public class EnemyCharacterHandler : MonoBehaviour
{
	public GameObject NormalMuzzleFlash;
	/// <summary>
	/// The visible body with its hit colliders; it drops by CrouchDepth while crouched in cover.
	/// </summary>
	public Transform Model;
	public float CrouchDepth = 0.8f;

	/// <summary>
	/// Damage per shot at tier 1; higher tiers deal that many times more.
	/// </summary>
	public float ShotDamage = 3f;
	/// <summary>
	/// Seconds at a speed of 1; the spawn data's fire, reload and switch speeds divide them.
	/// </summary>
	public float FireCooldown = 0.5f;
	public float ReloadTime = 2f;
	public float WeaponSwitchTime = 1f;
	public float MuzzleFlashTime = 0.05f;

	public EnemyCharacterData Data { get; set; }

	private MissionEnemySpawnData SpawnData;

	/// <summary>
	/// Called by EnemyCharacterManager on creation. Enemies wait at the start of their path and
	/// hostages stand at its end.
	/// </summary>
	public void Setup(MissionEnemySpawnData InSpawnData)
	{
		SpawnData = InSpawnData;
		Data = new EnemyCharacterData(InSpawnData);

		if (SpawnData.Bezier != null)
		{
			float PathPercent = Data.IsHostage ? 1f : 0f;
			MoveRigidbody(SpawnData.Bezier.GetPoint(PathPercent), SpawnData.Bezier.GetDirection(PathPercent), true);
		}
	}

	/// <summary>
	/// Places the enemy. Unless Instant, it turns toward the new heading over a few frames.
	/// </summary>
	public void MoveRigidbody(Vector3 Position, Quaternion Rotation, bool Instant)
	{
		transform.position = Position;
		transform.rotation = Instant ? Rotation : Quaternion.Lerp(transform.rotation, Rotation, 10f * Time.deltaTime);
	}

	public void MoveRigidbody(Vector3 Position, Vector3 Direction, bool Instant)
	{
		MoveRigidbody(Position, Quaternion.LookRotation(Direction), Instant);
	}

	public void MoveTowardPosition(Vector3 Position, float Speed)
	{
		transform.position = Vector3.MoveTowards(transform.position, Position, Speed * Time.deltaTime);
	}

	/// <summary>
	/// Applies the crouched or standing pose.
	/// </summary>
	public void UpdatePosition()
	{
		Model.localPosition = Vector3.down * (Data.IsCrouched ? CrouchDepth : 0f);
	}

	public void EnterCover()
	{
		Data.IsHiding = true;
		Data.TimeSinceEnemyToggleHide = 0f;
	}

	public void LeaveCover()
	{
		Data.IsHiding = false;
		Data.IsCrouched = false;
		Data.TimeSinceEnemyToggleHide = 0f;
		UpdatePosition();
	}

	public void FireWeapon()
	{
		Data.AmmoRemaining--;
		float Damage = ShotDamage * Data.EnemyTier;

		PoliceMissionManager MissionManager = PoliceMissionManager.Instance;
		if (MissionManager.ActiveMissionType == PoliceMissionManager.MissionTypes.Escort_Car && !MissionManager.IsEscortEnemiesAngryAtPlayer)
			MissionManager.EscortMissionData[MissionManager.ActiveMissionId].CarAnimation.AgentScript.OnWeaponAttack(Damage);
		else
			PlayerManager.Instance.DamagePlayer(Damage);

		StartCoroutine(WeaponCooldown());
	}

	private IEnumerator WeaponCooldown()
	{
		Data.IsWaitingOnWeaponCooldown = true;
		NormalMuzzleFlash.SetActive(true);
		yield return new WaitForSeconds(MuzzleFlashTime);
		NormalMuzzleFlash.SetActive(false);
		yield return new WaitForSeconds(FireCooldown / SpawnData.FireSpeed);
		Data.IsWaitingOnWeaponCooldown = false;
	}

	public void ReloadWeapon()
	{
		StartCoroutine(Reload());
	}

	private IEnumerator Reload()
	{
		Data.IsReloading = true;
		yield return new WaitForSeconds(ReloadTime / SpawnData.ReloadSpeed);
		Data.AmmoRemaining = SpawnData.TotalAmmoPerClip;
		Data.IsReloading = false;
	}

	/// <summary>
	/// Draws the weapon; the enemy only fights once it is out.
	/// </summary>
	public void ChangeWeapon()
	{
		StartCoroutine(SwitchWeapon());
	}

	private IEnumerator SwitchWeapon()
	{
		Data.IsSwitchingWeapon = true;
		yield return new WaitForSeconds(WeaponSwitchTime / SpawnData.WeaponSwitchSpeed);
		Data.HasDoneInitialWeaponPullOut = true;
		Data.IsSwitchingWeapon = false;
	}

	/// <summary>
	/// Hits on the dead are ignored, so a death is reported once. Vehicles are not counted as
	/// enemies, so their loss is not reported.
	/// </summary>
	public void HitEnemy(int Damage, GameObject HitObject = null)
	{
		if (!Data.IsAlive)
			return;

		Data.Health -= Damage;
		if (Data.Health > 0)
			return;

		Data.IsAlive = false;
		Data.IsMoving = false;

		// The body no longer stops bullets or blocks sight.
		foreach (Collider BodyCollider in GetComponentsInChildren<Collider>())
		{
			BodyCollider.enabled = false;
		}

		if (Data.IsHostage)
			PoliceMissionManager.Instance.OnHostageKilled();
		else if (!Data.IsVehicle)
			PoliceMissionManager.Instance.OnEnemyKilled();
	}
}
