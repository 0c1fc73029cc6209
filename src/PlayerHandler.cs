/*
 * Moves the on-foot player each frame from touch and controller axes, turning the body for yaw and
 * the camera for pitch, and can pull the view toward nearby targets. A step is tested with a
 * sphere at the new position and snapped to ground found by a downward ray; a blocked step is
 * dropped whole rather than slid along the wall. Knockback adds a velocity that decays to zero and
 * moves along with walking. PlayerManager gets a footstep event each StepDistance walked on
 * ground, tagged by whether that ground is on the Terrain layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerHandler : MonoBehaviour
{
	#region VariablesDeclaration
	public Transform CameraTransform;//The eye point the main camera follows while walking
	public float WalkSpeed = 4.0f;//Units per second with a movement button held
	public float PlayerRadius = 0.4f;//How close the player can walk up to an obstacle
	public float GroundOffset = 1.0f;//How high the player's position sits above the ground
	public float StepDistance = 2.0f;//The distance walked between two footsteps
	public float KnockbackSpeed = 10.0f;//The push speed of a full strength knockback
	public float KnockbackDrag = 20.0f;//How fast a knockback slows down, per second
	private Vector3 KnockbackVelocity = Vector3.zero;
	private float DistanceSinceFootstep = 0.0f;
	public float LookSpeed = 0.01f;//Degrees turned per pixel dragged, for each point of rotation sensitivity
	public float StickTurnSpeed = 500.0f;//Pixels of look drag a second that the controller's turn axis held fully over is worth
	public float MaxLookPitch = 80.0f;//How far the eye tilts up or down, in degrees
	private float LookPitch = 0.0f;
	public float AimAssistAngle = 10.0f;//How close to the middle of the view a target draws the eye, in degrees
	public float AimAssistRange = 100.0f;
	public float AimAssistSpeed = 20.0f;//Degrees a second the eye is drawn toward the target
	public static PlayerHandler Instance;//Reference to this instance
	#endregion

	void Awake()
	{
		Instance = Instance == null ? this : Instance;
	}

	void OnEnable()
	{
		PlayerManager.Instance.UpdateEquippedWeapon();//Show the equipped weapon, which also sorts it to the front of the list
	}

	void Update()
	{
		if (GameManager.Instance.UseAimAssist)
		{
			AimAssist();
		}
		// Scaled by frame time so a fully held axis gives StickTurnSpeed pixels a second: 500 with
		// sensitivity 1 and LookSpeed 0.01 turns 5 degrees a second.
		float StickTurn = InputManager.Instance.GetAxis("Horizontal") * StickTurnSpeed * Time.deltaTime;
		if (StickTurn != 0.0f)
		{
			Look(new Vector2(StickTurn, 0.0f));//As a sideways look drag would
		}
		// Touch and controller forward inputs add, so both held fully give 2, which the cap below
		// cuts back to 1; sideways movement comes only from touch, because the controller's
		// Horizontal axis turns instead.
		Vector3 Move = transform.forward * (InputManager.Instance.GetAxis("Vertical_TouchInput") + InputManager.Instance.GetAxis("Vertical")) + transform.right * InputManager.Instance.GetAxis("Horizontal_TouchInput");
		if (Move.magnitude > 1.0f)
		{
			Move = Move.normalized;
		}
		// Knockback is added after the length cap, so it is not limited by walk speed.
		Move = (Move * WalkSpeed + KnockbackVelocity) * Time.deltaTime;
		KnockbackVelocity = Vector3.MoveTowards(KnockbackVelocity, Vector3.zero, KnockbackDrag * Time.deltaTime);
		if (Move == Vector3.zero)
		{
			return;
		}
		Vector3 NewPosition = transform.position + Move;
		// Any overlap at the target position drops the whole step, knockback included, so the
		// player stops at obstacles.
		if (Physics.CheckSphere(NewPosition, PlayerRadius, PlayerManager.Instance.ObstacleLayers.value))
		{
			return;
		}
		RaycastHit GroundHit;
		// The ray starts GroundOffset above the new position and reaches 3 times GroundOffset
		// down; with an offset of 1 it finds ground from 2 above to 1 below where the feet should
		// be, and with no hit the height is left as moved.
		bool IsGrounded = Physics.Raycast(NewPosition + Vector3.up * GroundOffset, Vector3.down, out GroundHit, GroundOffset * 3.0f, PlayerManager.Instance.GroundLayers.value);
		if (IsGrounded)
		{
			NewPosition.y = GroundHit.point.y + GroundOffset;
		}
		// Counts the full step, including knockback and the height snap, but only grounded steps
		// trigger a footstep.
		DistanceSinceFootstep += Vector3.Distance(transform.position, NewPosition);
		transform.position = NewPosition;
		if (IsGrounded && DistanceSinceFootstep >= StepDistance)
		{
			DistanceSinceFootstep = 0.0f;
			PlayerManager.Instance.OnFootstepCompleted(GroundHit.collider.gameObject.layer == LayerMask.NameToLayer("Terrain") ? "Terrain" : "Default");
		}
	}

	public void SetSpawnPosition(Vector3 Position, Vector3 Forward)
	{
		transform.position = Position;
		Forward.y = 0.0f;
		if (Forward != Vector3.zero)
		{
			transform.rotation = Quaternion.LookRotation(Forward);
		}
		KnockbackVelocity = Vector3.zero;
		DistanceSinceFootstep = 0.0f;
		// Adding minus the current pitch brings it to 0, levelling the camera without turning the
		// body.
		TurnEye(0.0f, -LookPitch);//Level
	}

	public void Look(Vector2 Delta)
	{
		float Degrees = GameManager.Instance.RotationSensitivity * LookSpeed;
		TurnEye(Delta.x * Degrees, -Delta.y * Degrees);//Dragging up looks up
	}

	private void TurnEye(float Yaw, float Pitch)
	{
		transform.Rotate(new Vector3(0.0f, Yaw, 0.0f));
		// The pitch is clamped and the camera rotation set from it, so camera pitch never leaves
		// the range of plus or minus MaxLookPitch.
		LookPitch = Mathf.Clamp(LookPitch + Pitch, -MaxLookPitch, MaxLookPitch);
		CameraTransform.localRotation = Quaternion.Euler(LookPitch, 0.0f, 0.0f);
	}

	/// <summary>
	/// Draws the eye toward the nearest enemy or chased suspect that lies within AimAssistAngle of
	/// the middle of the view.
	/// </summary>
	private void AimAssist()
	{
		Vector3 Aim = Vector3.zero;
		// The nearest distance starts at AimAssistRange, so farther targets are never chosen.
		float Nearest = AimAssistRange;
		foreach (Collider Target in AimAssistTargets())
		{
			Vector3 ToTarget = Target.bounds.center - CameraTransform.position;
			if (ToTarget.magnitude < Nearest && Vector3.Angle(CameraTransform.forward, ToTarget) <= AimAssistAngle)
			{
				Aim = ToTarget;
				Nearest = ToTarget.magnitude;
			}
		}
		if (Aim == Vector3.zero)
		{
			return;
		}
		// The signed shortest turn from the body's heading to the target's, from -180 to 180, so
		// headings near 0 and 360 turn the short way.
		float Yaw = Mathf.DeltaAngle(transform.eulerAngles.y, Mathf.Atan2(Aim.x, Aim.z) * Mathf.Rad2Deg);
		// Euler x is positive looking down, so the target pitch is minus the elevation angle;
		// taking away the current pitch leaves the change still needed.
		float Pitch = -Mathf.Atan2(Aim.y, new Vector3(Aim.x, 0.0f, Aim.z).magnitude) * Mathf.Rad2Deg - LookPitch;
		float Step = AimAssistSpeed * Time.deltaTime;
		// Each axis moves at most AimAssistSpeed times deltaTime a frame, for example 20 at 60
		// frames a second is about 0.33 degrees.
		TurnEye(Mathf.Clamp(Yaw, -Step, Step), Mathf.Clamp(Pitch, -Step, Step));
	}

	private List<Collider> AimAssistTargets()
	{
		List<Collider> Targets = new List<Collider>();
		foreach (GameObject Enemy in EnemyCharacterManager.Instance.CurrentActiveEnemies)
		{
			// Destroyed or inactive enemies give null data and are skipped, as are dead enemies
			// and hostages.
			EnemyCharacterData Data = Enemy != null && Enemy.activeInHierarchy ? Enemy.GetComponent<EnemyCharacterHandler>().Data : null;
			if (Data != null && Data.IsAlive && !Data.IsHostage)
			{
				Targets.Add(Enemy.GetComponentInChildren<Collider>());
			}
		}
		PoliceMissionManager Missions = PoliceMissionManager.Instance;
		bool IsChase = Missions.ActiveMissionType == PoliceMissionManager.MissionTypes.CarChase_Car || Missions.ActiveMissionType == PoliceMissionManager.MissionTypes.CarChase_Bike;
		if (Missions.IsInMission && IsChase && Missions.ChaseMissionData[Missions.ActiveMissionId].SpawnedAIVehicle != null)
		{
			Targets.Add(Missions.ChaseMissionData[Missions.ActiveMissionId].SpawnedAIVehicle.GetComponentInChildren<Collider>());
		}
		return Targets;
	}

	public void PlayerKnockback(Vector3 Force)
	{
		// Replaces any knockback still decaying rather than adding to it; a Force of length 1
		// gives KnockbackSpeed 10, which KnockbackDrag 20 brings to rest in 0.5 seconds.
		KnockbackVelocity = Force * KnockbackSpeed;
	}

	public Vector3 GetPosition()
	{
		return transform.position;
	}

	public Vector3 GetCameraPosition()
	{
		return CameraTransform.position;
	}

	public Quaternion GetCameraRotation()
	{
		return CameraTransform.rotation;
	}
}
