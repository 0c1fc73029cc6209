using UnityEngine;

/// <summary>
/// One place through which the game removes its spawned objects.
/// </summary>
public static class DestroyWrapper
{
	public static void DestroyObj(GameObject Obj)
	{
		Object.Destroy(Obj);
	}
}
