using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives a mission vehicle (chase suspect, escorted car) along its waypoints and keeps the
/// damage it has taken. AICarAnimation and AIBikeAnimation decide when that damage crashes it.
/// </summary>
public class AINavAgent : MonoBehaviour
{
	public List<Transform> Waypoints = new List<Transform>();
	public float Speed = 12f;
	/// <summary>
	/// An escorted car waits until the player has reached it before setting off.
	/// </summary>
	public bool WaitForPlayer;
	public GameObject Smoke;

	public bool Crashed { get; set; }
	public float DamageAmount { get; set; }
	public bool HasReachedDestination { get; set; }

	private Rigidbody SelfRigidbody;
	private int NextWaypoint;
	private Vector3 LastVelocity;
	private Vector3 LastAngularVelocity;

	private void Awake()
	{
		SelfRigidbody = GetComponent<Rigidbody>();
	}

	private void FixedUpdate()
	{
		// Velocities from before this step, so a hit on a frozen prop can be undone.
		LastVelocity = SelfRigidbody.velocity;
		LastAngularVelocity = SelfRigidbody.angularVelocity;

		if (Crashed || HasReachedDestination || (WaitForPlayer && !PoliceMissionManager.Instance.IsPlayerAtMissionLocation))
			return;

		if (NextWaypoint >= Waypoints.Count)
		{
			HasReachedDestination = true;
			return;
		}

		Vector3 Target = Waypoints[NextWaypoint].position;
		Vector3 Heading = Target - transform.position;
		if (Heading != Vector3.zero)
			transform.rotation = Quaternion.LookRotation(Heading);

		transform.position = Vector3.MoveTowards(transform.position, Target, Speed * Time.deltaTime);

		if (Vector3.Distance(transform.position, Target) <= 0.01f)
			NextWaypoint++;
	}

	public void OnWeaponAttack(float Damage)
	{
		DamageAmount += Damage;
	}

	public void RestoreLastVelocities()
	{
		SelfRigidbody.velocity = LastVelocity;
		SelfRigidbody.angularVelocity = LastAngularVelocity;
	}

	public void SetSmoke(bool State)
	{
		if (Smoke != null)
			Smoke.SetActive(State);
	}
}
