/*
 * Spawns one randomly chosen prefab at this object's position and facing, scales it by this
 * object's local scale, and gives its Rigidbody the passed velocities. Each spawned object is
 * tracked so that CleanupItems can destroy all of them, and RespawnItems runs cleanup before
 * spawning.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomItemSpawner : MonoBehaviour
{
	#region Vars

	// List of the items to spawn
	public List<GameObject> PossibleSpawns	= new List<GameObject>();
	private List<GameObject> ActiveItems	= new List<GameObject>();

	#endregion
	
	#region Spawning / Destroying Funcs

	public void SpawnItems(Vector3 Velocity = default(Vector3), Vector3 AngularVelocity = default(Vector3))
	{
		if (PossibleSpawns.Count <= 0)
		{
			return;
		}
		
		// The int overload of Random.Range excludes its upper bound, so with 3 prefabs the index
		// is 0, 1 or 2.
		int SelectedIndex = Random.Range(0, PossibleSpawns.Count);

		GameObject NewObject = Instantiate(PossibleSpawns[SelectedIndex], this.transform.position, Quaternion.LookRotation(this.transform.forward));
		if (this.transform.localScale != Vector3.one)
		{
			Vector3 Newscale = NewObject.transform.localScale;

			Newscale.x *= this.transform.localScale.x;
			Newscale.y *= this.transform.localScale.y;
			Newscale.z *= this.transform.localScale.z;

			NewObject.transform.localScale = Newscale;
		}

		// Every prefab in the list needs a Rigidbody, because its velocities are set directly.
		Rigidbody PhysicsBody = NewObject.GetComponent<Rigidbody>();
		PhysicsBody.velocity = Velocity;
		PhysicsBody.angularVelocity = AngularVelocity;

		ActiveItems.Add(NewObject);
	}

	public void CleanupItems()
	{
		foreach (GameObject Item in ActiveItems)
		{
			DestroyWrapper.DestroyObj(Item);
		}

		ActiveItems.Clear();
	}

	public void RespawnItems(Vector3 Velocity = default(Vector3), Vector3 AngularVelocity = default(Vector3))
	{
		CleanupItems();
		SpawnItems(Velocity, AngularVelocity);
	}

	#endregion
}
