/*
 * Keeps player settings, analytics, per-vehicle state and weapon state in PlayerPrefs as Base64
 * text of BinaryFormatter output, with keys named after SaveDataTypes members. The serializable
 * store classes hold the data. EncryptData and DecryptString turn them into strings and back, and
 * loading is limited by a binder to primitives, enums, strings, the store classes and list or
 * dictionary types built from them. LoadData reads every key and falls back to defaults where a
 * key is missing. It then resizes the analytics lists and the weapon list to counts taken from
 * other managers. SaveData writes all keys, while SaveSingle and its coroutine form write one
 * group.
 */
using System.Collections;
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class SettingsStore
{
    public GameManager.ControlMethods ControlMethod;
    public bool SoundEnabled = true;
    public bool MusicEnabled = true;

    public bool IsRightHanded = true;
    public float RotationSensitivity = 17.0f;
    public bool UseAimAssist = true;

    /// <summary>
    /// Sound, music and control method come from the arguments. Handedness, aim assist and a
    /// rotation sensitivity of 17 are always reset, repeating the field initialisers.
    /// </summary>
    public SettingsStore(bool InSoundEnabled = true, bool InMusicEnabled = true, GameManager.ControlMethods InControlMethod = GameManager.ControlMethods.Button)
    {
        SoundEnabled = InSoundEnabled;
        MusicEnabled = InMusicEnabled;
        ControlMethod = InControlMethod;

        IsRightHanded = true;
        UseAimAssist = true;
        RotationSensitivity = 17.0f;
    }
}

/// <summary>
/// Each field initialiser acts as the value for a new player, because LoadData passes a fresh
/// instance when the key is absent. For example, PlayerCash starts at 500 and PlayerHealth at 1.
/// </summary>
[Serializable]
public class AnalyticsStore
{
    public int TotalPlays = 0;
    public float TotalPlayTime = 0.0f;
    public float TotalIngamePlayTime = 0.0f;

    public int TotalLaunches = 0;
    public int TotalFailed = 0;

    public int LastSelectedVehicleID = 0;

    public bool HasPurchasedAnything = false;
    public int RewardAdsWatchedToday = 0;
    /// <summary>
    /// Timestamp fields start at -1 until set.
    /// </summary>
    public int FirstRewardAdWatchedTodayTimestamp = -1;
    public bool HasPurchasedUnlockEverything = false;
    public int HasPurchasedUnlockEverythingTimestamp = -1;

    // Mission unlocker
    public int TotalJobsCompleted = 0;
    public int TotalJobsFailed = 0;
    public bool ForceStarterMission = true;

    // Starting tutorial
    public bool HasSeenIntroTutorial = false;
    public bool HasSelectedControls = false;

    // Bike Select Viewings
    public int TotalBikeSelectViews = 0;
    public bool HasEverOpenedBikeSelect = false;
    public bool HasBeenNotifiedAboutBikeSelect = false;

    // Player store stuff
    public int LastEquippedWeaponId = 0;
    public int PlayerCash = 500;
    public float PlayerHealth = 1.0f;

    public float PlayerArmor = 0.0f;
    public int TotalArmorPurchases = 0;

    public bool HasHadCameraDoubleTapHint = false;
    public bool HasShownVehicleArmorTip = false;
    public bool HadHadNonLethalForceTip = false;
    public bool HasPurchasedGun = false;
    public bool HasHadGunPurchasePopup = false;
    public bool HasHadResetVehicleHint = false;
    public bool HasShownCarHitDamageTip = false;
    public bool HasHadRatePopup = false;
    public bool HasHadEngineTemperatureHint = false;
    public bool HasHadIngameRepairHint = false;

    // Bonus analytics
    public bool TrackReturningRatePromptPlay = false;

    // Misc
    public bool DebugMode = false;
    public bool FastGraphicsMode = false;
    public bool HasShownWelcomeMessage = false;

    // Level unlocking if have not played yet
    public List<bool> MissionTypesPlayed = new List<bool>();
    public List<bool> LevelsPrompted = new List<bool>();
    public List<int> LastLevelsPrompted = new List<int>();
    public List<int> LastMissionTypePrompted = new List<int>();
    public bool DoShowInitialTutorial = true;
    public bool DoShowHandcuffTutorial = true;
    public List<bool> HasCollectedBonus = new List<bool>();

    public AnalyticsStore() { }
}

/// <summary>
/// One instance per vehicle, each saved under its own key made of SavedData_VehicleData plus the
/// vehicle index.
/// </summary>
[Serializable]
public class VehicleStore
{
    // Lifetime
    public float MilesDriven = 0.0f;

    // Locks and unlocks and sales!
    public bool VehiclePurchased = false;
    public int UnlockTimestamp = -1;

    // Vehicle damage and status
    public bool IsDestroyed = false;
    /// <summary>
    /// If this loads as null, LoadData replaces it with a new instance.
    /// </summary>
    public VehicleStatusData VehicleDamage = new VehicleStatusData();

    public VehicleStore() { }
}

/// <summary>
/// Part values start at 1 and the engine panel values at 0 for a new vehicle.
/// </summary>
[Serializable]
public class VehicleStatusData
{
    // Engine panel stuff    
    public float EngineTemperature = 0.0f;
    public float Hyrolock = 0.0f;

    // Vehicle parts
    public float FrontBumper = 1.0f;
    public float Radiator = 1.0f;
    public float Engine = 1.0f;
    public float FLWheel = 1.0f;
    public float FRWheel = 1.0f;
    public float LeftDoor = 1.0f;
    public float RightDoor = 1.0f;
    public float RLWheel = 1.0f;
    public float RRWheel = 1.0f;
    public float LeftBumper = 1.0f;
    public float RightBumper = 1.0f;
    public float FuelTank = 1.0f;
    public float Exhaust = 1.0f;

    // Damage for deformable vehicles
    public Dictionary<int, int> EVPMainMeshId = new Dictionary<int, int>();
    public List<byte> EVPMainMeshDamageX = new List<byte>();
    public List<byte> EVPMainMeshDamageY = new List<byte>();
    public List<byte> EVPMainMeshDamageZ = new List<byte>();
}

/// <summary>
/// The whole list of these is saved as one object under a single key, unlike vehicles.
/// </summary>
[Serializable]
public class WeaponStore
{
    // Locks and unlocks and sales!
    public bool WeaponPurchased = false;
    public int RemainingReloadsAvailable = 0;

    public int UnlockTimestamp = -1;
}

public class SaveDataManager : MonoBehaviour
{
    public static SaveDataManager Instance;

    public AnalyticsStore PlayerAnalytics = new AnalyticsStore();
    public SettingsStore PlayerSettings = new SettingsStore();
    public List<VehicleStore> PlayerVehicleData = new List<VehicleStore>();
    public List<WeaponStore> PlayerWeaponData = new List<WeaponStore>();

    /// <summary>
    /// The member names become the PlayerPrefs keys through ToString, so renaming a member leaves
    /// data saved under the old name unread.
    /// </summary>
    public enum SaveDataTypes
    {
        SavedData_Settings = 0,
        SavedData_Analytics,
        SavedData_VehicleData,
        SavedData_WeaponData
    }

    public bool ClearSaveData = false;

    // Only lets the save data types through when loading
    private sealed class SaveDataBinder : SerializationBinder
    {
        /// <summary>
        /// Resolves the named type without throwing. An unknown name reaches IsAllowedType as null
        /// and is rejected with a SerializationException, which DecryptString logs and rethrows.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type FoundType = Type.GetType(typeName + ", " + assemblyName, false);

            if (!IsAllowedType(FoundType))
            {
                throw new SerializationException("Unexpected type in save data: " + typeName);
            }

            return FoundType;
        }

        /// <summary>
        /// Recursive check: an array is judged by its element type, and a generic type by its
        /// definition and every type argument. For example, List&lt;VehicleStore&gt; passes as
        /// List&lt;&gt; with an allowed argument, while List&lt;object&gt; fails because object is
        /// not listed.
        /// </summary>
        private static bool IsAllowedType(Type InType)
        {
            if (InType == null)
            {
                return false;
            }

            if (InType.IsArray)
            {
                return IsAllowedType(InType.GetElementType());
            }

            if (InType.IsPrimitive || InType.IsEnum || InType == typeof(string))
            {
                return true;
            }

            if (InType == typeof(SettingsStore) || InType == typeof(AnalyticsStore) || InType == typeof(VehicleStore) ||
                InType == typeof(VehicleStatusData) || InType == typeof(WeaponStore))
            {
                return true;
            }

            if (InType.IsGenericType)
            {
                Type Definition = InType.GetGenericTypeDefinition();
                // The base-type test admits comparer types derived from EqualityComparer<T>, which
                // a serialized Dictionary carries for its keys. Their T must still pass the
                // argument check below.
                bool KnownDefinition = Definition == typeof(List<>) || Definition == typeof(Dictionary<,>) || Definition == typeof(KeyValuePair<,>) ||
                                       (InType.BaseType != null && InType.BaseType.IsGenericType && InType.BaseType.GetGenericTypeDefinition() == typeof(EqualityComparer<>));

                return KnownDefinition && Array.TrueForAll(InType.GetGenericArguments(), IsAllowedType);
            }

            return false;
        }
    }

    private void Awake()
    {
        Instance = (Instance == null) ? (this) : Instance;
    }

    public void Start()
    {
        // LoadData reads the Instance fields of the vehicle, mission, collectable and player
        // managers, so it must run after those are set.
        LoadData();
    }

    public void DeleteSaveData()
    {
        Debug.Log("Clearing all saved data!");
        // Wipes every PlayerPrefs key, not only the ones written here. Reloading then yields
        // defaults, which are written back out.
        PlayerPrefs.DeleteAll();
        LoadData();
        SaveData();
    }

    public void SaveEncryptedString(SaveDataTypes KeyName, string Data, string AppendKeyName = "")
    {
        // Empty data, such as a failed EncryptData result, leaves the value stored earlier
        // untouched.
        if (!string.IsNullOrEmpty(Data))
        {
            // The key is the enum member name plus an optional suffix. For example, vehicle 3 is
            // stored under SavedData_VehicleData3.
            string PlayerPrefString = KeyName.ToString() + AppendKeyName;

            PlayerPrefs.SetString(PlayerPrefString, Data);
        }
    }

    public void SaveSingle(SaveDataTypes SelectedSave)
    {
        string EncryptedString = string.Empty;

        switch (SelectedSave)
        {
            case SaveDataTypes.SavedData_Settings:
                EncryptedString = EncryptData(PlayerSettings);
                SaveEncryptedString(SelectedSave, EncryptedString);
                break;

            case SaveDataTypes.SavedData_Analytics:
                EncryptedString = EncryptData(PlayerAnalytics);
                SaveEncryptedString(SelectedSave, EncryptedString);
                break;

            case SaveDataTypes.SavedData_VehicleData:
                // Each vehicle is serialized and written under its own index-suffixed key.
                for (int i = 0; i < PlayerVehicleData.Count; i++)
                {
                    EncryptedString = EncryptData(PlayerVehicleData[i]);
                    SaveEncryptedString(SelectedSave, EncryptedString, i.ToString());
                }
                break;

            case SaveDataTypes.SavedData_WeaponData:
                EncryptedString = EncryptData(PlayerWeaponData);
                SaveEncryptedString(SelectedSave, EncryptedString);
                break;
        }
    }

    public void SaveSingleAsync(SaveDataTypes SelectedSave)
    {
        StartCoroutine(DoSaveSingleAsync(SelectedSave));
    }

    /// <summary>
    /// Spreads the same work over frames: one frame's wait before starting, one between serializing
    /// and writing, and for vehicles another after each write. So n vehicles take 2n+1 frames. Each
    /// step reads the data when it runs, so changes made during an earlier wait are included.
    /// </summary>
    private IEnumerator DoSaveSingleAsync(SaveDataTypes SelectedSave)
    {
        string EncryptedString = string.Empty;
        yield return null;

        switch (SelectedSave)
        {
            case SaveDataTypes.SavedData_Settings:
                EncryptedString = EncryptData(PlayerSettings);
                yield return null;
                SaveEncryptedString(SelectedSave, EncryptedString);
                break;

            case SaveDataTypes.SavedData_Analytics:
                EncryptedString = EncryptData(PlayerAnalytics);
                yield return null;
                SaveEncryptedString(SelectedSave, EncryptedString);
                break;

            case SaveDataTypes.SavedData_VehicleData:
                for (int i = 0; i < PlayerVehicleData.Count; i++)
                {
                    EncryptedString = EncryptData(PlayerVehicleData[i]);
                    yield return null;
                    SaveEncryptedString(SelectedSave, EncryptedString, i.ToString());
                    yield return null;
                }
                break;

            case SaveDataTypes.SavedData_WeaponData:
                EncryptedString = EncryptData(PlayerWeaponData);
                yield return null;
                SaveEncryptedString(SelectedSave, EncryptedString);
                break;
        }
    }

    /// <summary>
    /// Catches only PlayerPrefsException, logs it and rethrows it. Writes completed before the
    /// failure stay in PlayerPrefs.
    /// </summary>
    public void SaveData()
    {
        try
        {
            // Save normal player prefs
            SaveEncryptedString(SaveDataTypes.SavedData_Settings, EncryptData(PlayerSettings));
            SaveEncryptedString(SaveDataTypes.SavedData_Analytics, EncryptData(PlayerAnalytics));

            // Save vehicle player prefs
            SaveSingle(SaveDataTypes.SavedData_VehicleData);

            // Save weapon player prefs
            SaveEncryptedString(SaveDataTypes.SavedData_WeaponData, EncryptData(PlayerWeaponData));
        }
        catch (PlayerPrefsException e)
        {
            Debug.Log("Failed to save PlayerPrefs! Reason: " + e.Message);
            throw;
        }
    }

    public void LoadData()
    {
        // Clear and re-initialise the vehicle store list 
        PlayerVehicleData.Clear();

        // Clear and re-initialise the weapon store list
        PlayerWeaponData.Clear();

        // DecryptString returns the supplied default when a key is missing or empty. Malformed or
        // disallowed data throws instead, and that exception passes out of LoadData, skipping the
        // remaining steps.
        try
        {
            // Load in player preference data first
            PlayerSettings = (SettingsStore)DecryptString(PlayerPrefs.GetString(SaveDataTypes.SavedData_Settings.ToString(), string.Empty), new SettingsStore());
            PlayerAnalytics = (AnalyticsStore)DecryptString(PlayerPrefs.GetString(SaveDataTypes.SavedData_Analytics.ToString(), string.Empty), new AnalyticsStore());

            // Load in vehicle player preference data second (always needs to be after first load, because relies on vehicle manager)
            for (int i = 0; i < VehicleManager.Instance.Vehicles.Count; i++)
            {
                // When loading completes, the vehicle list holds exactly
                // VehicleManager.Instance.Vehicles.Count entries, read from keys indexed 0 upward.
                PlayerVehicleData.Add((VehicleStore)DecryptString(PlayerPrefs.GetString(SaveDataTypes.SavedData_VehicleData.ToString() + i.ToString(), string.Empty), new VehicleStore()));
            }

            // Unlike the vehicle list, the weapon list is replaced by the deserialized object. Its
            // length is whatever was saved, and it is only topped up at the end.
            PlayerWeaponData = (List<WeaponStore>)DecryptString(PlayerPrefs.GetString(SaveDataTypes.SavedData_WeaponData.ToString(), string.Empty), new List<WeaponStore>());
        }
        catch (PlayerPrefsException e)
        {
            Debug.Log("Failed to load PlayerPrefs! Reason: " + e.Message);
            throw;
        }

        // Safety if Vehicle Damage is null for some reason
        for (int i = 0; i < PlayerVehicleData.Count; i++)
        {
            if (PlayerVehicleData[i].VehicleDamage == null)
            {
                PlayerVehicleData[i].VehicleDamage = new VehicleStatusData();
            }
        }

        // Safety to init all lists
        int TotalMissions = PoliceMissionManager.Instance.MissionData.Count + PoliceMissionManager.Instance.EscortMissionData.Count +
                            PoliceMissionManager.Instance.ChaseMissionData.Count;

        if (PlayerAnalytics.LevelsPrompted == null)
        {
            PlayerAnalytics.LevelsPrompted = new List<bool>();
        }

        // Any count mismatch discards all saved flags rather than trimming them. For example, 12
        // saved flags with 14 missions become 14 false entries.
        if (PlayerAnalytics.LevelsPrompted.Count != TotalMissions)
        {
            PlayerAnalytics.LevelsPrompted.Clear();
        }

        while (PlayerAnalytics.LevelsPrompted.Count < TotalMissions)
        {
            PlayerAnalytics.LevelsPrompted.Add(false);
        }

        if (PlayerAnalytics.MissionTypesPlayed == null)
        {
            PlayerAnalytics.MissionTypesPlayed = new List<bool>();
        }

        // Same clear-then-fill rule with fixed sizes: 5 mission types here, then 10 recent levels
        // and 2 recent mission types below, those last two padded with -1.
        if (PlayerAnalytics.MissionTypesPlayed.Count != 5)
        {
            PlayerAnalytics.MissionTypesPlayed.Clear();
        }

        while (PlayerAnalytics.MissionTypesPlayed.Count < 5)
        {
            PlayerAnalytics.MissionTypesPlayed.Add(false);
        }

        if (PlayerAnalytics.LastLevelsPrompted == null)
        {
            PlayerAnalytics.LastLevelsPrompted = new List<int>();
        }

        if (PlayerAnalytics.LastLevelsPrompted.Count != 10)
        {
            PlayerAnalytics.LastLevelsPrompted.Clear();
        }

        while (PlayerAnalytics.LastLevelsPrompted.Count < 10)
        {
            PlayerAnalytics.LastLevelsPrompted.Add(-1);
        }

        if (PlayerAnalytics.LastMissionTypePrompted == null)
        {
            PlayerAnalytics.LastMissionTypePrompted = new List<int>();
        }

        if (PlayerAnalytics.LastMissionTypePrompted.Count != 2)
        {
            PlayerAnalytics.LastMissionTypePrompted.Clear();
        }

        while (PlayerAnalytics.LastMissionTypePrompted.Count < 2)
        {
            PlayerAnalytics.LastMissionTypePrompted.Add(-1);
        }

        if (PlayerAnalytics.HasCollectedBonus == null)
        {
            PlayerAnalytics.HasCollectedBonus = new List<bool>();
        }

        // Sized to CollectableManager's bonus object count. Every flag is reset when that count
        // changes.
        if (PlayerAnalytics.HasCollectedBonus.Count != CollectableManager.Instance.BonusObjects.Count)
        {
            PlayerAnalytics.HasCollectedBonus.Clear();
        }

        while (PlayerAnalytics.HasCollectedBonus.Count < CollectableManager.Instance.BonusObjects.Count)
        {
            PlayerAnalytics.HasCollectedBonus.Add(false);
        }

        // Sync number of entries to weapon store
        int TotalWeaponsToAdd = PlayerManager.Instance.Weapons.Count - PlayerWeaponData.Count;
        for (int i = 0; i < TotalWeaponsToAdd; i++)
        {
            PlayerWeaponData.Add(new WeaponStore());
        }
    }

    /// <summary>
    /// No encryption is applied: the object is serialized with BinaryFormatter and the stream's
    /// buffer is Base64-encoded. A SerializationException, such as one from a type not marked
    /// Serializable, is logged and yields an empty string, which SaveEncryptedString then ignores.
    /// </summary>
    public string EncryptData(object SessionData)
    {
        // Serialise the session data
        BinaryFormatter BinFormat = new BinaryFormatter();
        MemoryStream MemStream = new MemoryStream();
        try
        {
            BinFormat.Serialize(MemStream, SessionData);
            string Base64Data = string.Empty;
            try
            {
                // Convert to Base64 and return
                Base64Data = Convert.ToBase64String(MemStream.GetBuffer());
            }
            catch (System.FormatException e)
            {
                Debug.Log("Current inventory is corrupted! It was not possible to convert the inventory to Base64 format! " + e.Message);
            }

            if (!string.IsNullOrEmpty(Base64Data))
            {
                return Base64Data;
            }
        }
        catch (SerializationException e)
        {
            Debug.Log("Save data serialization failed! Reason: " + e.Message);
        }

        return string.Empty;
    }

    /// <summary>
    /// Missing or empty input returns DefaultReturnVal. Otherwise the text is Base64-decoded and
    /// deserialized through SaveDataBinder. Bad Base64 (FormatException) and rejected or corrupt
    /// data (SerializationException) are both logged and rethrown, so the caller gets the exception
    /// rather than the default.
    /// </summary>
    public object DecryptString(string LoadedRawData, object DefaultReturnVal)
    {
        if (!string.IsNullOrEmpty(LoadedRawData))
        {
            try
            {
                // Handle the bytestream and deserialisation
                BinaryFormatter BinFormat = new BinaryFormatter();
                BinFormat.Binder = new SaveDataBinder();
                MemoryStream MemStream = null;
                try
                {
                    MemStream = new MemoryStream(Convert.FromBase64String(LoadedRawData));
                }
                catch (System.FormatException e)
                {
                    Debug.Log("Load data serialization failed! Reason: " + e.Message);
                    throw;
                }

                return BinFormat.Deserialize(MemStream);
            }
            catch (SerializationException e)
            {
                Debug.Log("Load data serialization failed! Reason: " + e.Message);
                throw;
            }
        }

        return DefaultReturnVal;
    }
}
