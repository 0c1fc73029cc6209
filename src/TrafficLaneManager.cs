using System.Collections.Generic;
using UnityEngine;

public class VehicleTrafficData
{
	public AICarHandler CarHandler;
}

/// <summary>
/// Spawns road traffic on the lanes of the active map and counts it. Each map's lanes are the
/// children of MapLanes[map], and each lane's children are its waypoints. Only cars near a
/// monitored transform (the camera, the player's vehicle) are kept active.
/// </summary>
public class TrafficLaneManager : MonoBehaviour
{
	public static TrafficLaneManager Instance;

	public List<GameObject> TrafficVehicleTemplates = new List<GameObject>();
	public List<Transform> MapLanes = new List<Transform>();
	public Material BurntMaterial;
	public float ActiveDistance = 250f;

	public int TotalAIVehicles { get { return CarData.Count; } }

	private List<VehicleTrafficData> CarData = new List<VehicleTrafficData>();
	private List<Transform> MonitoredTransforms = new List<Transform>();
	private int ActiveMapId;

	private void Awake()
	{
		Instance = Instance == null ? this : Instance;
	}

	private void Update()
	{
		for (int i = 0; i < CarData.Count; i++)
		{
			GameObject Car = CarData[i].CarHandler.gameObject;
			bool IsNear = false;
			for (int j = 0; j < MonitoredTransforms.Count && !IsNear; j++)
			{
				IsNear = (Car.transform.position - MonitoredTransforms[j].position).sqrMagnitude <= ActiveDistance * ActiveDistance;
			}

			if (Car.activeSelf != IsNear)
				Car.SetActive(IsNear);
		}
	}

	/// <summary>
	/// Places a random traffic car at a random spot on a random lane of the active map, heading for
	/// the lane's next waypoint.
	/// </summary>
	public void SpawnRandomTrafficVehicle()
	{
		Transform Lanes = MapLanes[ActiveMapId];
		Transform Lane = Lanes.GetChild(Random.Range(0, Lanes.childCount));
		int Waypoint = Random.Range(0, Lane.childCount);
		int NextWaypoint = (Waypoint + 1) % Lane.childCount;
		Vector3 From = Lane.GetChild(Waypoint).position;
		Vector3 To = Lane.GetChild(NextWaypoint).position;

		GameObject Car = Instantiate(TrafficVehicleTemplates[Random.Range(0, TrafficVehicleTemplates.Count)], Vector3.Lerp(From, To, Random.value), To != From ? Quaternion.LookRotation(To - From) : Quaternion.identity);
		Car.SetActive(true);

		VehicleTrafficData Data = new VehicleTrafficData();
		Data.CarHandler = Car.GetComponent<AICarHandler>();
		Data.CarHandler.Lane = Lane;
		Data.CarHandler.NextWaypoint = NextWaypoint;
		CarData.Add(Data);
	}

	public void DespawnAllTraffic()
	{
		for (int i = 0; i < CarData.Count; i++)
		{
			Destroy(CarData[i].CarHandler.gameObject);
		}
		CarData.Clear();
	}

	public List<VehicleTrafficData> GetCarData()
	{
		return CarData;
	}

	public void SetActiveMap(int MapID)
	{
		ActiveMapId = MapID;
	}

	public void AddMonitoredTransform(Transform Target)
	{
		if (!MonitoredTransforms.Contains(Target))
			MonitoredTransforms.Add(Target);
	}

	public void RemoveMonitoredTransform(Transform Target)
	{
		MonitoredTransforms.Remove(Target);
	}

	public void ClearMonitoredTransforms()
	{
		MonitoredTransforms.Clear();
	}
}
