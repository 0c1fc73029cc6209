using UnityEngine;

/// <summary>
/// A road traffic car spawned by TrafficLaneManager. It drives round its lane (a transform whose
/// children are the waypoints, in order) and burns out once weapons and explosions have dealt
/// its health in damage.
/// </summary>
public class AICarHandler : MonoBehaviour
{
	public float Health = 100f;
	public float Speed = 8f;

	public Rigidbody SelfRigidbody { get; set; }
	public float DamageAmount { get; set; }
	public bool IsDestroyed { get; set; }
	public Transform Lane { get; set; }
	public int NextWaypoint { get; set; }

	private void Awake()
	{
		SelfRigidbody = GetComponent<Rigidbody>();
	}

	private void FixedUpdate()
	{
		// A car without a lane stays parked.
		if (IsDestroyed || Lane == null)
			return;

		Vector3 Target = Lane.GetChild(NextWaypoint).position;
		Vector3 Heading = Target - transform.position;
		if (Heading != Vector3.zero)
			transform.rotation = Quaternion.LookRotation(Heading);

		transform.position = Vector3.MoveTowards(transform.position, Target, Speed * Time.deltaTime);

		// The last waypoint leads back to the first.
		if (Vector3.Distance(transform.position, Target) <= 0.01f)
			NextWaypoint = (NextWaypoint + 1) % Lane.childCount;
	}

	public void OnWeaponAttack(float Damage)
	{
		DamageAmount += Damage;

		if (!IsDestroyed && DamageAmount >= Health)
		{
			IsDestroyed = true;
			SelfRigidbody.velocity = Vector3.zero;

			foreach (Renderer CarRenderer in GetComponentsInChildren<Renderer>())
			{
				Material[] Mats = new Material[CarRenderer.materials.Length];
				for (int i = 0; i < Mats.Length; i++)
				{
					Mats[i] = TrafficLaneManager.Instance.BurntMaterial;
				}
				CarRenderer.materials = Mats;
			}
		}
	}
}
