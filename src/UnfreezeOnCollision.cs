/*
 * A prop that stays still as a sleeping kinematic rigidbody until a collider on the Player,
 * EnemyVehicle or Dynamic Props layer hits it, or a weapon attack reaches it; it then becomes a
 * dynamic, interpolated body. Awake records the spawn pose, hides the renderer and freezes the
 * body. OnEnable calls ResetObj, which moves a triggered prop back to that pose and freezes it
 * again. HasTriggered makes the switch happen only once per reset.
 */
using UnityEngine;

public class UnfreezeOnCollision : MonoBehaviour
{
	private Rigidbody SelfRigidbody;
	private Renderer SelfRenderer;
	private Collider SelfCollider;
	private Vector3 SpawnPosition;
	private Quaternion SpawnRotation;
	private bool HasTriggered;

	public bool IsActiveNearCamera { get; set; }

	void Awake() 
	{
		// Unparenting comes before the spawn pose is read, so the prop follows no former parent
		// when it is later moved back to that pose.
		transform.SetParent(null);
		SelfRigidbody = GetComponent<Rigidbody>();
		SelfRenderer = GetComponent<Renderer>();
		SelfCollider = GetComponent<Collider>();
		SpawnPosition = transform.position;
		SpawnRotation = transform.rotation;
		IsActiveNearCamera = true;
		Hide();
		// InitCall forces the freeze even though HasTriggered is still false, and it sets solver
		// iterations instead of restoring the pose that was just read.
		ResetObj(true);
	}

	public void ResetObj(bool InitCall = false)
	{
		// Without InitCall, an untouched prop is left as it is; only a triggered one is moved back
		// and frozen.
		if(HasTriggered || InitCall)
		{
			HasTriggered = false;
			SelfRigidbody.isKinematic = true;
			if(!InitCall)
			{
				transform.position = SpawnPosition;
				transform.rotation = SpawnRotation;
			}
			else
			{
				SelfRigidbody.solverIterations = 1;
				SelfRigidbody.solverVelocityIterations = 1;
			}
			SelfRigidbody.Sleep();
		}
	}

	void OnEnable() 
	{
		ResetObj();
	}

	void OnCollisionEnter(Collision Obj)
	{
		bool IsPlayerLayer       = Obj.gameObject.layer == LayerMask.NameToLayer("Player");
		bool IsEnemyVehicleLayer = Obj.gameObject.layer == LayerMask.NameToLayer("EnemyVehicle");
		bool IsDynamicProp       = Obj.gameObject.layer == LayerMask.NameToLayer("Dynamic Props");
		if(!HasTriggered)
		{
			if(IsPlayerLayer || IsEnemyVehicleLayer || IsDynamicProp)
			{
				SelfRigidbody.isKinematic = false;
				SelfRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
				HasTriggered = true;
				// A player hit calls RestoreLastPlayerVelocities on VehicleManager. An enemy
				// vehicle hit looks for an AINavAgent up the parent chain of the hitting object
				// and calls the same kind of restore on it if one is found.
				if(IsPlayerLayer)
				{
					VehicleManager.Instance.RestoreLastPlayerVelocities();
				}
				else if(IsEnemyVehicleLayer)
				{
					AINavAgent AttachedAIAgent = Obj.gameObject.GetComponentInParent<AINavAgent>();
					if(AttachedAIAgent != null)
					{
						AttachedAIAgent.RestoreLastVelocities();
					}
				}
			}
		}
	}

	public void OnWeaponAttack(Vector3 HitSource, float ExplosionForce = 100f, float ExplosionRadius = 2f)
	{
		if(!HasTriggered)
		{
			SelfRigidbody.isKinematic = false;
			SelfRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
			HasTriggered = true;
		}
		// The explosion force is added on every call, including after the prop has triggered, so
		// repeated attacks keep pushing it.
		SelfRigidbody.AddExplosionForce(ExplosionForce, HitSource, ExplosionRadius);
	}

	public void Hide()
	{
		if(SelfRenderer != null)
		{
			//We do NOT want to use gameObject.SetActive() here because we need a few things to stay active
			//(e.g. coroutines and unity systems. Nothing important. Just neatness. :P )
			//Solution: Disable the renderer. :P
			SelfRenderer.enabled = false;
		}
	}

	public void Show()
	{
		if(SelfRenderer != null)
		{
			SelfRenderer.enabled = true;
		}
	}
}
