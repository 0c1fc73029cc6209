using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates a mission's enemies, hostages and enemy vehicles from its spawn data and keeps them in
/// CurrentActiveEnemies, in the order of that spawn data (PoliceMissionManager indexes both alike).
/// Enemies and vehicles start hidden until PoliceMissionManager spawns them after their delay;
/// hostages are in place from the start.
/// </summary>
public class EnemyCharacterManager : MonoBehaviour
{
	public static EnemyCharacterManager Instance;

	/// <summary>
	/// Enemy looks by tier: PoliceMissionManager picks higher ones as the player completes more jobs.
	/// </summary>
	public List<GameObject> EnemyTemplates = new List<GameObject>();
	public GameObject HostageTemplate;
	public GameObject VehicleTemplate;

	[System.NonSerialized] public List<GameObject> CurrentActiveEnemies = new List<GameObject>();
	public bool IsEnemyBeingSpawned { get; private set; }

	private void Awake()
	{
		Instance = Instance == null ? this : Instance;
	}

	public void CreateEnemy(MissionEnemySpawnData SpawnData, int CharacterId, int Seed, int HeadSeed)
	{
		Create(EnemyTemplates[Mathf.Clamp(CharacterId, 0, EnemyTemplates.Count - 1)], SpawnData, false);
	}

	public void CreateHostage(MissionEnemySpawnData SpawnData)
	{
		Create(HostageTemplate, SpawnData, true);
	}

	public void CreateVehicle(MissionEnemySpawnData SpawnData)
	{
		Create(VehicleTemplate, SpawnData, false);
	}

	private void Create(GameObject Template, MissionEnemySpawnData SpawnData, bool IsVisible)
	{
		IsEnemyBeingSpawned = true;

		GameObject Enemy = Instantiate(Template);
		Enemy.GetComponent<EnemyCharacterHandler>().Setup(SpawnData);
		Enemy.SetActive(IsVisible);
		CurrentActiveEnemies.Add(Enemy);

		IsEnemyBeingSpawned = false;
	}

	public void RemoveAllEnemies()
	{
		for (int i = 0; i < CurrentActiveEnemies.Count; i++)
		{
			Destroy(CurrentActiveEnemies[i]);
		}
		CurrentActiveEnemies.Clear();
	}
}
