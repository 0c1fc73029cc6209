using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Impact decals (bullet holes and the like), named after their kind and stuck to the object that
/// was hit, so they move and vanish with it. Cleanup removes those found on or under a parent.
/// </summary>
public static class DecalManager
{
	private static List<GameObject> Decals = new List<GameObject>();

	public static void CreateDecal(string DecalName, Vector3 Position, Quaternion Rotation, Transform Parent, bool RandomRoll)
	{
		Decals.RemoveAll(IsDestroyed);

		GameObject Decal = new GameObject(DecalName);
		Decal.transform.SetParent(Parent);
		Decal.transform.position = Position;
		Decal.transform.rotation = RandomRoll ? Rotation * Quaternion.Euler(0f, 0f, Random.Range(0f, 360f)) : Rotation;
		Decals.Add(Decal);
	}

	public static void CleanupDecalsWithParent(Transform Parent)
	{
		CleanupDecalsWithParent(null, Parent);
	}

	/// <summary>
	/// A null DecalName removes decals of every kind.
	/// </summary>
	public static void CleanupDecalsWithParent(string DecalName, Transform Parent)
	{
		Decals.RemoveAll(IsDestroyed);

		for (int i = Decals.Count - 1; i >= 0; i--)
		{
			if ((DecalName == null || Decals[i].name == DecalName) && IsUnder(Decals[i].transform, Parent))
			{
				Object.Destroy(Decals[i]);
				Decals.RemoveAt(i);
			}
		}
	}

	private static bool IsUnder(Transform Child, Transform Parent)
	{
		for (Transform Current = Child.parent; Current != null; Current = Current.parent)
		{
			if (Current == Parent)
			{
				return true;
			}
		}

		return false;
	}

	private static bool IsDestroyed(GameObject Decal)
	{
		return Decal == null;
	}
}
