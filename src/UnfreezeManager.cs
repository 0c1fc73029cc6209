/*
 * Time-slices distance culling of the child UnfreezeOnCollision objects. Each frame checks one
 * batch of RigidbodiesToUpdatePerFrame objects, activating those within 150 units of the camera
 * and deactivating the rest. The batches cycle through the array. PopulateList fills the array
 * from the context menu, and Awake caches its length, so the array must be filled before Awake.
 */
using System;
using UnityEngine;

public class UnfreezeManager : MonoBehaviour
{
	#region Functions

	private void Awake()
	{
		Instance				= this;

		RigidbodyCachedCount	= UnfreezeRigidbodies.Length;
	}

	[ContextMenu("PopulateList")]
	public void PopulateList()
	{
		UnfreezeRigidbodies		= GetComponentsInChildren<UnfreezeOnCollision>();
	}

	public void HideAllPhysicalObjects()
	{
		foreach (UnfreezeOnCollision Object in UnfreezeRigidbodies)
		{
			Object.Hide();
		}
	}

	public void ShowAllPhysicalObjects()
	{
		foreach (UnfreezeOnCollision Object in UnfreezeRigidbodies)
		{
			Object.Show();
		}
	}

	private void Update()
	{
		Vector3 CameraPosition	= CameraManager.Instance.MainCamera.transform.position;
		// UpdateProgress starts at 1, so the first frame checks indices 20 to 39. With 50 objects,
		// batches start at 20 and 40; then 60 is at least 50, so the next batch starts again at 0.
		if (UpdateProgress * RigidbodiesToUpdatePerFrame >= RigidbodyCachedCount)
		{
			UpdateProgress		= 0;
		}
		for (int i = UpdateProgress * RigidbodiesToUpdatePerFrame; i < UpdateProgress * RigidbodiesToUpdatePerFrame + RigidbodiesToUpdatePerFrame && i < RigidbodyCachedCount; i++)
		{
			float SqrDistance	= (CameraPosition - UnfreezeRigidbodies[i].transform.position).sqrMagnitude;

			// Squared distances avoid a square root: 150 * 150 = 22500.
			if (SqrDistance <= 150 * 150)
			{
				// The flag makes SetActive run only when an object crosses the distance boundary.
				if (!UnfreezeRigidbodies[i].IsActiveNearCamera)
				{
					UnfreezeRigidbodies[i].gameObject.SetActive(true);
					UnfreezeRigidbodies[i].IsActiveNearCamera = true;
				}
			}
			else
			{
				if (UnfreezeRigidbodies[i].IsActiveNearCamera)
				{
					UnfreezeRigidbodies[i].gameObject.SetActive(false);
					UnfreezeRigidbodies[i].IsActiveNearCamera = false;
				}
			}
		}
		UpdateProgress++;
	}

	#endregion

	#region Vars

	public static UnfreezeManager Instance = null;

	public UnfreezeOnCollision[] UnfreezeRigidbodies;
	private int RigidbodyCachedCount;
	private int UpdateProgress = 1;
	public int RigidbodiesToUpdatePerFrame = 20;

	#endregion
}
