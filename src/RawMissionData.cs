/*
 * Serializable data classes hold mission settings edited in the inspector: mission description and
 * type, enemy spawn timing and combat stats, wave messages with GPS targets, and vehicle setup for
 * chase and escort missions. The classes hold no logic of their own; spawn and wave lists are
 * nested inside the event data classes.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RawMissionData
{
    public string MissionDescription;
    public string MissionIcon = "Police Badge-100";
    public PoliceMissionManager.MissionTypes MissionType;

    public int MissionId;
}

[System.Serializable]
public class MissionEnemySpawnData
{
    public float StartDelay;
    public bool IsVehicle;
    public bool IsHostage;
    public int EnemySeed = -1;
    public int EnemyHeadSeed = -1;
    public int EnemyHealth = 1;
    public int WaveId;

    public int EnemyTier = 1;
    public int TotalAmmoPerClip = 10;
    public float FireSpeed = 1.0f;
    public float ReloadSpeed = 1.0f;
    public float WeaponSwitchSpeed = 1.0f;
    public bool WaitForSpawn;
    public BezierCurve Bezier;
    public Transform HidePos;
    public float ShowTime = 6.0f;
    public float HideTime = 3.0f;
    public float SpeedMultiplier = 1.0f;
}

[System.Serializable]
public class MissionWaveData
{
    public string MissionMessage;
    public Transform GPSTransform;
}

[System.Serializable]
public class ChaseMissionEventData
{
    public GameObject AIVehicleTemplate;
    /// <summary>
    /// Unity's serializer does not save get/set properties the way it saves public fields, so these
    /// spawned-object references stay out of saved mission data and start null.
    /// </summary>
    public GameObject SpawnedAIVehicle { get; set; }
    public AIBikeAnimation BikeAnimation { get; set; }
    public AICarAnimation CarAnimation { get; set; }
    public List<string> MissionMessages;

    public float CompletionBonusTime = 120.0f;
}

[System.Serializable]
public class EscortMissionEventData
{
    public GameObject AIVehicleTemplate;
    public GameObject SpawnedAIVehicle { get; set; }
    public AICarAnimation CarAnimation { get; set; }
    public List<string> MissionMessages;

    /// <summary>
    /// These lists start empty rather than null, so script code can add entries before the
    /// inspector has filled them.
    /// </summary>
    public List<MissionEnemySpawnData> EnemySpawnData = new List<MissionEnemySpawnData>();
    public List<MissionWaveData> WaveData = new List<MissionWaveData>();
}

[System.Serializable]
public class MissionEventData
{
    public string DriveToMissionMessage;
    public List<MissionEnemySpawnData> EnemySpawnData = new List<MissionEnemySpawnData>();
    public List<MissionWaveData> WaveData = new List<MissionWaveData>();
    public float CompletionBonusTime = 120.0f;
}
