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
		Vector3 Move = transform.forward * InputManager.Instance.GetAxis("Vertical_TouchInput") + transform.right * InputManager.Instance.GetAxis("Horizontal_TouchInput");
		if (Move.magnitude > 1.0f)
		{
			Move = Move.normalized;
		}
		Move = (Move * WalkSpeed + KnockbackVelocity) * Time.deltaTime;
		KnockbackVelocity = Vector3.MoveTowards(KnockbackVelocity, Vector3.zero, KnockbackDrag * Time.deltaTime);
		if (Move == Vector3.zero)
		{
			return;
		}
		Vector3 NewPosition = transform.position + Move;
		if (Physics.CheckSphere(NewPosition, PlayerRadius, PlayerManager.Instance.ObstacleLayers.value))
		{
			return;
		}
		RaycastHit GroundHit;
		bool IsGrounded = Physics.Raycast(NewPosition + Vector3.up * GroundOffset, Vector3.down, out GroundHit, GroundOffset * 3.0f, PlayerManager.Instance.GroundLayers.value);
		if (IsGrounded)
		{
			NewPosition.y = GroundHit.point.y + GroundOffset;
		}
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
	}

	public void PlayerKnockback(Vector3 Force)
	{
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
