/*
 * Groups the main spawn point with the hospital player and vehicle spawn points.
 */
using System;

[Serializable]
public class SpawnTransforms
{
	public UnityEngine.Transform MainSpawnTransform;

	public UnityEngine.Transform HospitalPlayerSpawnTransform;

	public UnityEngine.Transform HospitalVehicleSpawnTransform;
}
