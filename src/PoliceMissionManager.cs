/*
 * Runs the police job loop from one scene-wide MonoBehaviour. It offers jobs picked at random, and
 * once a job is accepted it spawns that job's enemies or AI vehicle. A per-frame state machine
 * held in JobState then drives the GPS arrow, the timer and the status panels until
 * MissionComplete or MissionFailed pays out or logs the result and hands off to Cleanup. Update
 * moves each job type (escort, chase, shootout) through its states and runs enemy firing and cover
 * choices, while FixedUpdate moves enemies along their spawn-data Bezier paths. Enemies in
 * EnemyCharacterManager.CurrentActiveEnemies are matched to mission spawn data by list position,
 * so spawning and AI updates depend on both lists keeping the same order. Prompt history, job
 * counters and tutorial flags live in SaveDataManager's analytics data and are saved after they
 * change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoliceMissionManager : MonoBehaviour 
{
    #region Public Variables
    /// <summary>
    /// Set once in Awake to the first instance that wakes. Other managers and this class's own
    /// coroutines reach the running job through it.
    /// </summary>
    public static PoliceMissionManager Instance;
    
    public GameObject MissionTimeContainer;
    public UILabel MissionTimeRemainingLabel;
    public UISprite MissionTimeRemainingInner;
    public GameObject MissionSuspectStatusContainer;
    public UILabel MissionSuspectStatusTitleLabel;
    public UILabel MissionSuspectStatusValueLabel;
    public UISprite MissionSuspectStatusInner;
    public GameObject MissionArrowContainer;
    public Transform MissionArrowTransform;
    public UILabel MissionDistanceLabel;
    public GameObject MissionBriefContainer;
    public UILabel MissionBriefLabel;
    public UISprite MissionBriefIcon;
    public GameObject MissionPromptContainer;
    public UILabel MissionPromptLabel;
    public UISprite MissionPromptIcon;
    public GameObject MissionRemainingStats;
    public UILabel MissionRemainingStatsEnemyLabel;
    public UILabel MissionRemainingStatsHostagesLabel;
    
    public List<GameObject> TutorialsTouch = new List<GameObject>();
    public List<GameObject> TutorialsController = new List<GameObject>();
    public GameObject TutorialContainer;

    public UILabel DebugMissionInfoLabel;
    /// <summary>
    /// Layers the enemy line-of-sight raycasts may hit. The ray only counts as seeing its target
    /// when the first collider it hits on these layers carries the expected tag.
    /// </summary>
    public LayerMask LineOfSightLayerMask;
    /// <summary>
    /// Base speed for enemies walking their spawn Bezier, in world units per second before
    /// SpeedMultiplier is applied. UpdateAIMovement divides it by the curve length to get how much
    /// of the path is covered each step.
    /// </summary>
    public float AISpeed = 0.025f;
    #endregion Public Variables

    #region Private Variables
    /// <summary>
    /// Lets the first prompt of a session fire after 30 seconds instead of 45 or 70. It is not
    /// saved, so it resets every time the scene loads.
    /// </summary>
    private bool HasHadInitialMissionPrompt = false;
    /// <summary>
    /// Counts failures with no completion in between. MissionComplete sets it back to zero. At two
    /// or more, MissionFailed turns the initial tutorial back on.
    /// </summary>
    private int MissionFailsInRow = 0;
    
    /// <summary>
    /// When set, Update keeps the "GPSArrow" tween group running for 3 seconds and then switches it
    /// off. DoFlashGPSArrow restarts the 3-second window.
    /// </summary>
    private bool FlashGPSArrow = false;
    private float GPSArrowFlashTime = 0f;
    
    /// <summary>
    /// Backing field for JobState; -1 means no job is offered or running.
    /// </summary>
    private int _JobState = -1;

    /// <summary>
    /// MissionInfo index of the job most recently accepted. It is copied from LastPromptedMissionId
    /// in AcceptMission.
    /// </summary>
    private int LastPlayedMissionId = -1;
    /// <summary>
    /// Index into MissionInfo (and into the saved LevelsPrompted list), not the per-type mission
    /// id. The analytics events log this index as the job ID.
    /// </summary>
    private int LastPromptedMissionId = -1;
    #endregion Private Variables

    #region Public Classes
    /// <summary>
    /// Set while a job is being chosen in AsyncPromptMission and then read everywhere to pick which
    /// data list (MissionData, ChaseMissionData or EscortMissionData) applies.
    /// </summary>
    public MissionTypes ActiveMissionType { get; set; }
    /// <summary>
    /// Index into the list that matches ActiveMissionType, taken from
    /// MissionInfo[LastPromptedMissionId].MissionId. The same number therefore means different
    /// entries for different job types.
    /// </summary>
    public int ActiveMissionId { get; set; }
    /// <summary>
    /// Current wave of a shootout or escort. Enemies only count as active when their spawn data
    /// WaveId equals this value, and the GPS target is the WaveData entry at this index.
    /// </summary>
    public int ActiveWaveId { get; set; }

    /// <summary>
    /// Per-chase configuration. SpawnedAIVehicle and the animation references are filled in at
    /// spawn time, and Cleanup destroys them.
    /// </summary>
    public List<ChaseMissionEventData> ChaseMissionData = new List<ChaseMissionEventData>();
    public List<EscortMissionEventData> EscortMissionData = new List<EscortMissionEventData>();

    /// <summary>
    /// The integer values of these entries are used as indexes into the saved MissionTypesPlayed
    /// list and are stored in LastMissionTypePrompted. Reordering or inserting entries changes what
    /// existing saved values mean.
    /// </summary>
    public enum MissionTypes
    {
        Shootout_NoHostages,
        Shootout_Hostages,
        CarChase_Bike,
        CarChase_Car,
        Escort_Car,
    }

    /// <summary>
    /// Per-shootout configuration, indexed by ActiveMissionId. It holds the enemy spawn list, the
    /// per-wave GPS points and messages, and CompletionBonusTime.
    /// </summary>
    public List<MissionEventData> MissionData = new List<MissionEventData>();

    /// <summary>
    /// Reset to false every frame in escort state 2. It becomes true in state 3 once the player is
    /// within 30 units of the current wave's GPS point, and stays true until the escort returns to
    /// state 2.
    /// </summary>
    public bool IsEscortEnemiesAngryAtPlayer { get; set; }

    /// <summary>
    /// Each reason maps to a player-facing message in MissionFailed. Its ToString name is also sent
    /// with the failure analytics. Only OutOfTime and EscortTargetDestroyed trigger cleanup from
    /// inside MissionFailed.
    /// </summary>
    public enum FailReason
    {
        QuitToMenu,
        QuitToVehicleSelect,
        VehicleDestroyed,
        PlayerKilled,
        OutOfTime,
        RespawnedVehicle,
        EscortTargetDestroyed,
    }
    #endregion Public Classes

    #region Private Mission Classes
    /// <summary>
    /// Pool of jobs that AsyncPromptMission draws from. Index i here is assumed to match index i of
    /// the saved LevelsPrompted list, because the availability count reads both with the same
    /// index.
    /// </summary>
    public List<RawMissionData> MissionInfo = new List<RawMissionData>();
    #endregion Private Mission Classes

    #region Bools
    public bool IsMissionPrompted { get; set; }
    public bool IsInMission { get; set; }
    /// <summary>
    /// Set by MissionComplete and MissionFailed, so Update stops running job logic while the result
    /// is showing. Cleanup clears it.
    /// </summary>
    public bool IsInMissionEndStage { get; set; }
    #endregion Bools

    #region Building Mission Complete Bonus Related
    /// <summary>
    /// Seconds since acceptance, counted only while the job is ready and not ending. It drives the
    /// countdown and the time-based part of the completion reward.
    /// </summary>
    public float TimeInMission { get; set; }
    public float MissionTotalTime { get; set; }
    #endregion Building Mission Complete Bonus Related

    #region Miscelleanous Floats
    /// <summary>
    /// Grows only while no job is offered or running. This class never resets it, and reads it only
    /// for the debug label.
    /// </summary>
    public float TimeSinceLastMission { get; set; }
    public float TimeSinceLastMissionPrompt { get; set; }
    #endregion Miscelleanous Floats

    #region Mission Data
    /// <summary>
    /// Set by DeclineMission and cleared by AcceptMission. While true, the idle wait before the
    /// next prompt is 70 seconds instead of 45.
    /// </summary>
    public bool WasLastMissionDenied { get; set; }
    /// <summary>
    /// Loaded from saved analytics in Start and written back whenever a job ends. The
    /// completed-minus-failed difference picks enemy character variants, and the completed count
    /// scales rewards by 5% per job.
    /// </summary>
    public int TotalJobsCompleted { get; set; }
    public int TotalJobsFailed { get; set; }
    #endregion Mission Data

    #region Objectives Related
    /// <summary>
    /// Read in shootout state 2 to stop the weapon-change hint once true.
    /// </summary>
    public bool HasViewedWeaponSelection { get; set; }
    public bool HasSwitchedWeapons { get; set; }
    public bool HasMovedOnFoot { get; set; }
    /// <summary>
    /// Kill counters are reset in AcceptMission and raised by OnHostageKilled and OnEnemyKilled.
    /// The cached totals are counted once after spawning, so remaining = cached total - killed.
    /// </summary>
    public int TotalHostagesKilledInActiveMission { get; set; }
    public int ActiveMissionCachedTotalHostages { get; set; }
    public int TotalEnemiesKilledInActiveMission { get; set; }
    public int ActiveMissionCachedTotalEnemies { get; set; }
    #endregion Objectives Related

    #region Public Mission State Values

    //-1 = Not Doing Missions
    //0 = Mission Prompted (But not yet actually doing one)
    //1 = Driving To Mission Location
    //2 = Entering Escort/Chase Mission / Arrived At Shootout Mission
    //3 = Beginning Chase/Escort
    //4 = End Mission Chase
    //6 = Mission Complete
    //7 = Mission Failed
    //8 = Onfoot tutorial

    public int JobState { get { return _JobState;  } set {_JobState = value;} }
    /// <summary>
    /// Set by AcceptMission to false and to true when the player arrives. UpdateAIMovement does
    /// nothing until it is true, so enemies stay put while the player is still driving there.
    /// </summary>
    public bool IsPlayerAtMissionLocation { get; set; }
    #endregion Public Mission State Values

    #region Main Unity
    /// <summary>
    /// Keeps the first instance as the singleton. A later instance leaves Instance unchanged but is
    /// not destroyed.
    /// </summary>
    private void Awake () 
	{
        Instance = (Instance == null) ? this : Instance;
    }
    
	/// <summary>
	/// Start runs after every Awake, so SaveDataManager.Instance is expected to be set and its
	/// analytics data loaded by now.
	/// </summary>
	private void Start () 
	{
        TotalJobsCompleted = SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted;
        TotalJobsFailed = SaveDataManager.Instance.PlayerAnalytics.TotalJobsFailed;
    }

    /// <summary>
    /// Hides the whole tutorial overlay without touching which individual tutorial objects are
    /// active, so ResumeTutorial brings back the same one.
    /// </summary>
    public void PauseTutorial()
    {
        TutorialContainer.SetActive(false);
    }

    public void ResumeTutorial()
    {
        TutorialContainer.SetActive(true);
    }

    /// <summary>
    /// Restarts the 3-second arrow flash even if a flash is already running.
    /// </summary>
    public void DoFlashGPSArrow()
    {
        FlashGPSArrow = true;
        GPSArrowFlashTime = 0f;
    }
    
    /// <summary>
    /// Each frame has several stages in order: wave and AI handling, tutorial and job-end handling,
    /// HUD updates for the running job or idle prompt timing, then the debug readout. An earlier
    /// stage can change JobState before a later one reads it in the same frame.
    /// </summary>
    private void Update() 
	{
        // Nothing runs outside gameplay screens, so timers and prompt countdowns freeze on menus.
        if (!ScreenManager.Instance.IsIngame())
            return;

        // IsMissionReady stays false until the spawn coroutine finishes. This stops the wave check
        // below from seeing an empty enemy list and ending the job before anything has spawned.
        if (IsInMission && !IsInMissionEndStage && IsMissionReady)
        {
            // Example: at 60 fps the flag stays set for about 180 frames, then the "GPSArrow"
            // tween group is switched off and the timer is cleared.
            if (FlashGPSArrow)
            {
                if (!UITweenManager.Instance.IsTweenGroupActive("GPSArrow"))
                    UITweenManager.Instance.SetTweenGroupActive("GPSArrow", true);

                GPSArrowFlashTime += Time.deltaTime;
                if (GPSArrowFlashTime >= 3f)
                {
                    if (UITweenManager.Instance.IsTweenGroupActive("GPSArrow"))
                        UITweenManager.Instance.SetTweenGroupActive("GPSArrow", false);

                    FlashGPSArrow = false;
                    GPSArrowFlashTime = 0f;
                }
            }

            // GetActiveAI here leaves out vehicles and hostages and returns only living foot
            // enemies whose spawn data belongs to the current wave.
            List<int> ActiveAI = new List<int>();
            switch (ActiveMissionType)
            {
                // When the current escort wave has no living foot enemies, ActiveWaveId moves on
                // and the job drops back to state 2. There the escorted car drives on until it
                // comes within 50 units of the next wave's GPS point.
                case MissionTypes.Escort_Car:
                    ActiveAI = GetActiveAI();
                    if (ActiveAI.Count > 0)
                        UpdateAIActions(ActiveAI);
                    else
                    {
                        // Runs on every frame where the current wave is empty, so an escort with
                        // waves that have no foot enemies can step through several wave ids over
                        // consecutive frames.
                        ActiveWaveId++;

                        DoFlashGPSArrow();
                        JobState = 2;
                    }
                    break;
                case MissionTypes.Shootout_NoHostages:
                // A cleared shootout wave moves on to the next wave id. If that wave has no living
                // foot enemies either, the job completes at once; otherwise the arrow flashes to
                // point at the new wave's GPS point.
                case MissionTypes.Shootout_Hostages:
                    ActiveAI = GetActiveAI();
                    if (ActiveAI.Count > 0)
                        UpdateAIActions(ActiveAI);
                    else
                    {
                        // Example: waves 0 and 1 exist. When wave 0 is cleared, ActiveWaveId
                        // becomes 1 and wave 1 still has enemies, so the arrow flashes. When wave
                        // 1 is cleared, ActiveWaveId becomes 2, no spawn data has WaveId 2, and
                        // MissionComplete runs.
                        ActiveWaveId++;
                        if (GetActiveAI(ActiveWaveId).Count <= 0)
                            MissionComplete();
                        else
                            DoFlashGPSArrow();
                    }
                    break;

            }
        }

        // While the initial tutorial is on, states 6 (complete) and 7 (failed) switch to 8. On the
        // way, the end-of-job tutorial is shown: pick another vehicle if the active one is
        // destroyed, otherwise return to it.
        if (SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial)
        {
            // Tutorial ids 6 and 3 are the post-completion variants; ids 7 and 4 below are the
            // post-failure ones.
            if (JobState == 6)
            {
                HideTutorials();

                if (VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed)
                {
                    ShowTutorial(6);

                    if (!UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
                        UITweenManager.Instance.SetTweenGroupActive("VehicleSelect", true);
                }
                else
                {
                    ShowTutorial(3);
                    if (!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
                        UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);
                }
                // State 8 waits for the player to get back into a vehicle. Moving off 6 and 7
                // keeps this block from showing the tutorial again on every frame.
                JobState = 8;
            }
            else if (JobState == 7)
            {
                HideTutorials();

                if (VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed)
                {
                    ShowTutorial(7);
                    if (!UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
                        UITweenManager.Instance.SetTweenGroupActive("VehicleSelect", true);
                }
                else
                {
                    ShowTutorial(4);
                    if (!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
                        UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);
                }
                JobState = 8;
            }

            // Once the player is driving again the initial tutorial is finished for good: the flag
            // is cleared and saved, all tweens stop, and the job loop goes idle so prompting can
            // start again.
            if (JobState == 8 && GameManager.Instance.IsInVehicleMode)
            {
                HideTutorials();

                SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial = false;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

                UITweenManager.Instance.StopAllTweens();
                JobState = -1;
            }
        }
        else if (JobState == 6 || JobState == 7)
        {
            // Without the tutorial, the ended-job state stays at 6 or 7 and keeps highlighting the
            // vehicle-select or return-to-vehicle button until the player is back in a vehicle.
            // Only then does the state go idle (-1), which re-enables prompting.
            if (!GameManager.Instance.IsInVehicleMode)
            {
                if (VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed)
                {
                    if (!UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
                        UITweenManager.Instance.SetTweenGroupActive("VehicleSelect", true);
                }
                else
                {
                    if (!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
                        UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);
                }
            }
            else
            {
                UITweenManager.Instance.StopAllTweens();
                JobState = -1;
            }
        }

        // Same gate as the block above, but checked again because MissionComplete or MissionFailed
        // above may have set IsInMissionEndStage during this frame.
        if (IsInMission && !IsInMissionEndStage && IsMissionReady)
        {
            // RemainingTime can go negative; states that have a countdown check it before
            // formatting and fail the job once it is no longer positive.
            TimeInMission += Time.deltaTime;
            float RemainingTime = MissionTotalTime - TimeInMission;

            float Distance = 0f;
            Vector3 ArrowRotation = Vector3.zero;
            float Percent = 0f;

            switch (ActiveMissionType)
            {
                case MissionTypes.Escort_Car:
                    switch (JobState)
                    {
                        case 1:
                            // Example: MissionTotalTime 130 and TimeInMission 52 give a right
                            // anchor of 1 - 0.4 = 0.6, so the bar has shrunk by 40%, and the label
                            // reads "01:18".
                            if (RemainingTime > 0)
                            {
                                MissionTimeRemainingInner.rightAnchor.Set(1 - (TimeInMission / MissionTotalTime), 0f);
                                MissionTimeRemainingInner.ResetAndUpdateAnchors();

                                MissionTimeRemainingLabel.text = FormatTime(RemainingTime);

                                // On foot, the arrow and the distance point back to the player's
                                // vehicle instead of the target, and the return-to-vehicle hint is
                                // kept on.
                                if (!GameManager.Instance.IsInVehicleMode)
                                {
                                    if (SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial && !IsTutorialActive(1))
                                        ShowTutorial(3);

                                    if (!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
                                        UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);

                                    MissionBriefLabel.text = "Get back in the police car!";

                                    // ArrowRotation.z is passed as an out argument so
                                    // TargetCalculations writes the arrow angle straight into the
                                    // vector's z component.
                                    TargetCalculations(out Distance, out ArrowRotation.z,
                                        VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
                                }
                                else
                                {
                                    if (SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial && IsTutorialActive(3))
                                        HideTutorials();

                                    if (UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
                                        UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", false);

                                    TargetCalculations(out Distance, out ArrowRotation.z,
                                        EscortMissionData[ActiveMissionId].SpawnedAIVehicle.transform.position);

                                    MissionBriefLabel.text = EscortMissionData[ActiveMissionId].MissionMessages[0];

                                    // The escorted car must be within 40 units, and this branch
                                    // only runs while driving, so arriving on foot does not start
                                    // the escort.
                                    if (Distance <= 40f)
                                    {
                                        JobState = 2;
                                        IsPlayerAtMissionLocation = true;
                                        SetMissionSuspectStatus(true);
                                        DoFlashGPSArrow();
                                    }
                                }
                            }
                            else
                                MissionFailed(FailReason.OutOfTime);
                            break;
                        case 2:
                            // State 2 is the escort leg between waves: the arrow follows the
                            // escorted car, and the suspect panel shows its health as a
                            // percentage.
                            Vector3 EscortAIVehiclePos = EscortMissionData[ActiveMissionId].SpawnedAIVehicle.transform.position;

                            // Cleared every frame here, so enemies are only angry at the player
                            // while the escort is in state 3 and the player has come close to the
                            // wave point.
                            IsEscortEnemiesAngryAtPlayer = false;

                            TargetCalculations(out Distance, out ArrowRotation.z,
                            EscortAIVehiclePos);

                            MissionBriefLabel.text = EscortMissionData[ActiveMissionId].MissionMessages[1];

                            // Example: DamageAmount 250 against VehicleHealth 1000 gives 1 - 0.25
                            // = 0.75, shown as "75%". Clamp01 keeps the bar between 0 and 1 even
                            // when damage goes past health.
                            Percent = 1f - Mathf.Clamp01(EscortMissionData[ActiveMissionId].CarAnimation.AgentScript.DamageAmount / EscortMissionData[ActiveMissionId].CarAnimation.VehicleHealth);
                            MissionSuspectStatusTitleLabel.text = "Target HP";
                            MissionSuspectStatusValueLabel.text = Mathf.CeilToInt(Percent * 100f).ToString("N0") + "%";
                            MissionSuspectStatusInner.rightAnchor.Set(Percent, 0f);
                            MissionSuspectStatusInner.ResetAndUpdateAnchors();

                            if (!GameManager.Instance.IsInVehicleMode)
                            {
                                if (!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
                                    UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);
                            }
                            else
                            {
                                if (UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
                                    UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", false);
                            }

                            // The bounds check on WaveData keeps ActiveWaveId from indexing past
                            // the last wave. After the final wave, the escort stays in state 2
                            // until it arrives or crashes.
                            if (EscortMissionData[ActiveMissionId].WaveData.Count > ActiveWaveId && Vector3.Distance(EscortAIVehiclePos, EscortMissionData[ActiveMissionId].WaveData[ActiveWaveId].GPSTransform.position) <= 50f)
                            {
                                JobState = 3;
                                DoFlashGPSArrow();
                            }

                            // Arrival is checked before the crash, so a frame where both flags are
                            // set counts as a completion.
                            if (EscortMissionData[ActiveMissionId].CarAnimation.AgentScript.HasReachedDestination)
                                MissionComplete();
                            else if (EscortMissionData[ActiveMissionId].CarAnimation.AgentScript.Crashed)
                                MissionFailed(FailReason.EscortTargetDestroyed);
                            
                            break;
                        case 3:
                            TargetCalculations(out Distance, out ArrowRotation.z,
                            EscortMissionData[ActiveMissionId].WaveData[ActiveWaveId].GPSTransform.position);

                            // Distance is measured from the player (or the player's vehicle) to
                            // the wave GPS point, not from the escorted car.
                            if (!IsEscortEnemiesAngryAtPlayer && Distance <= 30f)
                                IsEscortEnemiesAngryAtPlayer = true;

                            MissionBriefLabel.text = EscortMissionData[ActiveMissionId].WaveData[ActiveWaveId].MissionMessage;

                            Percent = 1f - Mathf.Clamp01(EscortMissionData[ActiveMissionId].CarAnimation.AgentScript.DamageAmount / EscortMissionData[ActiveMissionId].CarAnimation.VehicleHealth);
                            MissionSuspectStatusTitleLabel.text = "Target HP";
                            MissionSuspectStatusValueLabel.text = Mathf.CeilToInt(Percent * 100f).ToString("N0") + "%";
                            MissionSuspectStatusInner.rightAnchor.Set(Percent, 0f);
                            MissionSuspectStatusInner.ResetAndUpdateAnchors();

                            if (UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
                                UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", false);

                            if (EscortMissionData[ActiveMissionId].CarAnimation.AgentScript.HasReachedDestination)
                                MissionComplete();
                            else if (EscortMissionData[ActiveMissionId].CarAnimation.AgentScript.Crashed)
                                MissionFailed(FailReason.EscortTargetDestroyed);

                            break;
                    }
                    break;
                case MissionTypes.CarChase_Bike:
                case MissionTypes.CarChase_Car:
                    switch (JobState)
                    {
                        // Chase state 1 keeps the arrow on the suspect vehicle and shows its
                        // remaining health. Unlike shootout and escort, there is no countdown
                        // here, and the job can never fail for running out of time.
                        case 1:
                            TargetCalculations(out Distance, out ArrowRotation.z,
                            ChaseMissionData[ActiveMissionId].SpawnedAIVehicle.transform.position
                            );

                            MissionBriefLabel.text = ChaseMissionData[ActiveMissionId].MissionMessages[0];

                            // Picks the health source by chase type. The bike reads BikeScript on
                            // its animation and the car reads AgentScript; with any other type
                            // Percent would stay 0.
                            if (ActiveMissionType == MissionTypes.CarChase_Bike)
                                Percent = 1f - Mathf.Clamp01(ChaseMissionData[ActiveMissionId].BikeAnimation.BikeScript.DamageAmount / ChaseMissionData[ActiveMissionId].BikeAnimation.VehicleHealth);
                            else if (ActiveMissionType == MissionTypes.CarChase_Car)
                                Percent = 1f - Mathf.Clamp01(ChaseMissionData[ActiveMissionId].CarAnimation.AgentScript.DamageAmount / ChaseMissionData[ActiveMissionId].CarAnimation.VehicleHealth);

                            MissionSuspectStatusTitleLabel.text = "Suspect HP";
                            MissionSuspectStatusValueLabel.text = Mathf.CeilToInt(Percent * 100f).ToString("N0") + "%";
                            MissionSuspectStatusInner.rightAnchor.Set(Percent, 0f);
                            MissionSuspectStatusInner.ResetAndUpdateAnchors();

                            break;
                        case 2:
                            TargetCalculations(out Distance, out ArrowRotation.z,
                                ChaseMissionData[ActiveMissionId].BikeAnimation.Rider.position);

                            MissionBriefLabel.text = ChaseMissionData[ActiveMissionId].MissionMessages[1];

                            // The handcuff tutorial only runs on foot in chase state 2. Its hint
                            // changes depending on whether the weapon selection screen is open.
                            if (SaveDataManager.Instance.PlayerAnalytics.DoShowHandcuffTutorial && !GameManager.Instance.IsInVehicleMode)
                            {
                                // If the first weapon slot deals no damage and has no throw
                                // velocity, the tutorial is marked as done and saved instead of
                                // being shown.
                                if (PlayerManager.Instance.Weapons[0].Damage <= 0 && PlayerManager.Instance.Weapons[0].ThrowVelocity <= 0)
                                {
                                    SaveDataManager.Instance.PlayerAnalytics.DoShowHandcuffTutorial = false;
                                    SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                                }
                                else
                                {
                                    if (!ScreenManager.Instance.IsWeaponSelectionActive)
                                    {
                                        if (!UITweenManager.Instance.IsTweenGroupActive("ChangeWeapon"))
                                            UITweenManager.Instance.SetTweenGroupActive("ChangeWeapon", true);

                                        if (!IsTutorialActive(8))
                                            ShowTutorial(8);
                                    }
                                    else
                                    {
                                        if (UITweenManager.Instance.IsTweenGroupActive("ChangeWeapon"))
                                            UITweenManager.Instance.SetTweenGroupActive("ChangeWeapon", false);

                                        if (!IsTutorialActive(9))
                                            ShowTutorial(9);
                                    }
                                }
                            }
                            else
                            {
                                HideTutorials();

                                if (UITweenManager.Instance.IsTweenGroupActive("ChangeWeapon"))
                                    UITweenManager.Instance.SetTweenGroupActive("ChangeWeapon", false);
                            }
                            break;
                        case 3:
                            // State 3 pays a flat 100 bonus for a non-lethal arrest, then
                            // completes. MissionComplete reads JobState == 3 to give a bike chase
                            // its full reward instead of half.
                            PlayerManager.Instance.AdjustPlayerCash(100);
                            IngameMessageManager.Instance.ShowMessage("Suspect arrested without lethal force! (100 bonus money rewarded!)", 4f, 0.5f, true);
                            MissionComplete();
                            break;
                        case 4:
                            MissionComplete();
                            break;
                    }
                    break;
                case MissionTypes.Shootout_NoHostages:
                case MissionTypes.Shootout_Hostages:
                    switch (JobState)
                    {
                        // Shootout state 1 is the drive to the current wave's GPS point under the
                        // countdown; running out of time fails the job.
                        case 1:
                            if (RemainingTime > 0)
                            {
                                MissionTimeRemainingInner.rightAnchor.Set(1 - (TimeInMission / MissionTotalTime), 0f);
                                MissionTimeRemainingInner.ResetAndUpdateAnchors();

                                MissionTimeRemainingLabel.text = FormatTime(RemainingTime);

                                if (!GameManager.Instance.IsInVehicleMode)
                                {
                                    if (SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial && !IsTutorialActive(1))
                                        ShowTutorial(3);

                                    MissionBriefLabel.text = "Get back in the police car!";

                                    if (!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
                                        UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);

                                    TargetCalculations(out Distance, out ArrowRotation.z,
                                    VehicleManager.Instance.GetActiveVehicle().Container.transform.position
                                    );
                                }
                                else
                                {
                                    if (SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial && IsTutorialActive(3))
                                        HideTutorials();

                                    if (UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
                                        UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", false);

                                    TargetCalculations(out Distance, out ArrowRotation.z,
                                    MissionData[ActiveMissionId].WaveData[ActiveWaveId].GPSTransform.position
                                    );

                                    MissionBriefLabel.text = MissionData[ActiveMissionId].DriveToMissionMessage;
                                }

                                // Arrival needs the player to be driving and within 30 units. The
                                // intro music fades into the main shootout track, and the
                                // remaining-stats panel replaces the timer.
                                if (GameManager.Instance.IsInVehicleMode && Distance <= 30f)
                                {
                                    JobState = 2;
                                    IsPlayerAtMissionLocation = true;
                                    SetMissionRemainingStatsUIActive(true);

                                    SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MissionMusic_ShooterIntro);
                                    SoundManager.Instance.FadeInAudio(SoundManager.SoundList.MissionMusic_ShooterMain, 1, 1, true);

                                    DoFlashGPSArrow();
                                }
                            }
                            else
                                MissionFailed(FailReason.OutOfTime);
                            break;
                        case 2:

                            TargetCalculations(out Distance, out ArrowRotation.z,
                            MissionData[ActiveMissionId].WaveData[ActiveWaveId].GPSTransform.position
                            );

                            // Example: 8 enemies cached and 3 killed show "5 remaining" and "3
                            // killed". The colour codes and icon tokens are markup for the UI
                            // label.
                            int TotalRemainingEnemies = ActiveMissionCachedTotalEnemies - TotalEnemiesKilledInActiveMission;
                            if (ActiveMissionCachedTotalEnemies > 0)
                                MissionRemainingStatsEnemyLabel.text = ":enemy_icon: [FFFF00]" + TotalRemainingEnemies + " remaining[-]" +
                                    "\n:enemy_icon: [FFAA00]" + TotalEnemiesKilledInActiveMission + " killed[-]";
                            else
                                MissionRemainingStatsEnemyLabel.text = ":enemy_icon: [FFFF00]No Enemies[-]";

                            // The survivor count is simply cached hostages minus hostages killed.
                            // Hostages still to be rescued and hostages already rescued are both
                            // counted as survivors.
                            int TotalRemainingHostages = ActiveMissionCachedTotalHostages - TotalHostagesKilledInActiveMission;
                            if (ActiveMissionCachedTotalHostages > 0)
                                MissionRemainingStatsHostagesLabel.text = ":hostage_icon: [FFFF00]" + TotalRemainingHostages + " survivors[-]" +
                                    "\n:hostage_icon: [FFAA00]" + TotalHostagesKilledInActiveMission + " killed[-]";
                            else
                                MissionRemainingStatsHostagesLabel.text = ":hostage_icon: [FFFF00]No Hostages[-]";

                            if (SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial && IsTutorialActive(3))
                                HideTutorials();

                            if (GameManager.Instance.IsInVehicleMode)
                            {
                                MissionBriefLabel.text = MissionData[ActiveMissionId].WaveData[ActiveWaveId].MissionMessage;

                                if (IsTutorialActive(2))
                                {
                                    HideTutorials();

                                    if (UITweenManager.Instance.IsTweenGroupActive("ChangeWeapon"))
                                        UITweenManager.Instance.SetTweenGroupActive("ChangeWeapon", false);
                                }

                                if (SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial && !IsTutorialActive(1))
                                    ShowTutorial(1);

                                if (!UITweenManager.Instance.IsTweenGroupActive("ExitVehicle"))
                                    UITweenManager.Instance.SetTweenGroupActive("ExitVehicle", true);
                            }
                            else
                            {
                                if (SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial && IsTutorialActive(1))
                                    HideTutorials();

                                if (UITweenManager.Instance.IsTweenGroupActive("ExitVehicle"))
                                    UITweenManager.Instance.SetTweenGroupActive("ExitVehicle", false);

                                // The weapon-change hint appears only while the first weapon has a
                                // positive attack range under 10 and HasViewedWeaponSelection is
                                // still false.
                                float FirstWeaponRange = PlayerManager.Instance.Weapons[0].AttackRange;
                                if (!HasViewedWeaponSelection && (FirstWeaponRange > 0 && FirstWeaponRange < 10f))
                                {
                                    if (SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial && !IsTutorialActive(2))
                                        ShowTutorial(2);

                                    if (!UITweenManager.Instance.IsTweenGroupActive("ChangeWeapon"))
                                        UITweenManager.Instance.SetTweenGroupActive("ChangeWeapon", true);
                                }
                                else
                                {
                                    if (UITweenManager.Instance.IsTweenGroupActive("ChangeWeapon"))
                                        UITweenManager.Instance.SetTweenGroupActive("ChangeWeapon", false);
                                }

                                MissionBriefLabel.text = MissionData[ActiveMissionId].WaveData[ActiveWaveId].MissionMessage;
                            }
                            break;
                    }
                    break;
            }

            // Written once after the switch, so every state's out values reach the arrow. States
            // that skip TargetCalculations leave it pointing at angle 0.
            MissionArrowTransform.localEulerAngles = ArrowRotation;

            // Example: 1234.56 shows as "1235m" and 45.67 as "45.7m". The decimal is dropped from
            // 1000 units up.
            MissionDistanceLabel.text = (Distance >= 1000f ? Distance.ToString("F0") : Distance.ToString("F1")) + "m";
        }
        else if (JobState < 0)
        {
            // Only reached while no job is offered or running (JobState -1). States 6, 7 and 8 are
            // above zero, so prompting waits until the ended job has been handled.
            TimeSinceLastMission += Time.deltaTime;

            if (!IsMissionPrompted)
            {
                TimeSinceLastMissionPrompt += Time.deltaTime;

                // No prompt is offered while paused or within 5 seconds of unpausing.
                if (GameManager.Instance.TimeSincePaused >= 5f && !GameManager.Instance.IsPaused)
                {
                    // Example: after a decline, the next prompt needs 70 seconds; after an accept
                    // or at startup it needs 45, but the first prompt of the session already fires
                    // at 30.
                    if ((TimeSinceLastMissionPrompt >= (WasLastMissionDenied ? 70f : 45f)) || 
                        (!HasHadInitialMissionPrompt && TimeSinceLastMissionPrompt >= 30f))
                    {
                        PromptMission();
                        HasHadInitialMissionPrompt = true;
                    }
                    else
                    {
                        // Shown at most once per save. The flag is saved at once, so restarting
                        // the game does not show it again.
                        if (!SaveDataManager.Instance.PlayerAnalytics.HasShownWelcomeMessage)
                        {
                            IngameMessageManager.Instance.ShowMessage("[c]Welcome to the streets officer![/c] You'll be notified of new crimes"
                                                                  + " via your radio. [c]Explore the city you'll get your first police radio"
                                                                  + " call soon![/c]", 6f, 1f, true);

                            SaveDataManager.Instance.PlayerAnalytics.HasShownWelcomeMessage = true;
                            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                        }
                    }
                }
            }
        }

        // Debug readout, one value per line: time since last mission, prompted flag, time since
        // last prompt, JobState, in-mission flag, end-stage flag and ready flag.
        if (SaveDataManager.Instance.PlayerAnalytics.DebugMode)
        {
            DebugMissionInfoLabel.text = TimeSinceLastMission.ToString("F2")
                                         + "\n" + (IsMissionPrompted ? "true" : "false")
                                         + "\n" + TimeSinceLastMissionPrompt.ToString("F2")
                                         + "\n" + JobState.ToString()
                                         + "\n" + (IsInMission ? "true" : "false")
                                         + "\n" + (IsInMissionEndStage ? "true" : "false")
                                         + "\n" + (IsMissionReady ? "true" : "false")
            ;
        }
    }

    /// <summary>
    /// Movement runs in FixedUpdate because it goes through the enemy rigidbodies. Inside
    /// FixedUpdate, Unity's Time.deltaTime returns the fixed timestep, so the path progress below
    /// advances by fixed steps.
    /// </summary>
    private void FixedUpdate()
    {
        if (!IsInMission)
            return;

        List<int> ActiveAI = new List<int>();
        switch (ActiveMissionType)
        {
            case MissionTypes.Escort_Car:
            case MissionTypes.Shootout_Hostages:
            case MissionTypes.Shootout_NoHostages:
                // Vehicles are included here, unlike in Update's firing logic, so enemy vehicles
                // also follow their Bezier paths. The second call asks for spawn-data indexes to
                // pair with the enemy indexes.
                ActiveAI = GetActiveAI(ActiveWaveId, true, true);
                if (ActiveAI.Count > 0)
                {
                    List<int> ActiveAISpawnDataIds = GetActiveAI(ActiveWaveId, true, false);
                    UpdateAIMovement(ActiveAI, ActiveAISpawnDataIds);
                }

                break;
        }
    }
    #endregion Main Unity

    #region Mission Objective Logic
    /// <summary>
    /// Besides counting the kill for the reward cut in MissionComplete, this shows an angry comment
    /// through VehicleManager.
    /// </summary>
    public void OnHostageKilled()
    {
        TotalHostagesKilledInActiveMission++;
        VehicleManager.Instance.SetAngryComment(true, "[b]Hostage Killed![/b]\n[sup][c]Job penalty added![/c][/sup]", "Angry_");
    }

    /// <summary>
    /// The count only feeds the remaining-stats label. Wave completion comes from the IsAlive flags
    /// that GetActiveAI reads.
    /// </summary>
    public void OnEnemyKilled()
    {
        TotalEnemiesKilledInActiveMission++;
    }
    #endregion Mission Objective Logic

    #region General AI Logic
    /// <summary>
    /// Takes indexes into EnemyCharacterManager.CurrentActiveEnemies and uses the same index for
    /// the mission's EnemySpawnData. Both lists must therefore be in spawn order. Vehicles,
    /// hostages, enemies still walking and dead enemies are skipped.
    /// </summary>
    public void UpdateAIActions(List<int> ActiveEnemyIds)
    {
        if (ActiveEnemyIds == null || ActiveEnemyIds.Count <= 0)
            return;

        for (int i = 0; i < ActiveEnemyIds.Count; i++)
        {
            EnemyCharacterHandler EnemyHandler = EnemyCharacterManager.Instance.CurrentActiveEnemies[ActiveEnemyIds[i]].GetComponent<EnemyCharacterHandler>();
            // Vehicles and hostages never fire or hide, even if a caller passes their indexes in.
            if (EnemyHandler.Data.IsVehicle || EnemyHandler.Data.IsHostage)
                continue;

            if (!EnemyHandler.Data.HasReachedDestination || !EnemyHandler.Data.IsAlive)
                continue;

            // TimeSinceLineOfSightTarget counts seconds since the target was last seen and is
            // capped at 2. Below 2, the enemy counts as still seeing the target. At the moment it
            // reaches 2, one fresh raycast can reset it to 0.
            if (EnemyHandler.Data.TimeSinceLineOfSightTarget < 2f)
            {
                EnemyHandler.Data.TimeSinceLineOfSightTarget = (EnemyHandler.Data.TimeSinceLineOfSightTarget + Time.deltaTime >= 2f) ? 2f : EnemyHandler.Data.TimeSinceLineOfSightTarget + Time.deltaTime;
                if (EnemyHandler.Data.TimeSinceLineOfSightTarget >= 2f)
                {
                    switch (ActiveMissionType)
                    {
                        case MissionTypes.Escort_Car:
                            if (HasLineOfSightWithEscortedVehicle(EnemyHandler.NormalMuzzleFlash.transform.position))
                                EnemyHandler.Data.TimeSinceLineOfSightTarget = 0f;
                            break;
                        default:
                            if (HasLineOfSightWithPlayer(EnemyHandler.NormalMuzzleFlash.transform.position))
                                EnemyHandler.Data.TimeSinceLineOfSightTarget = 0f;
                            break;
                    }
                }
            }
            else
            {
                // Once sight is lost, raycasts are spaced to one per second per enemy instead of
                // one per frame.
                EnemyHandler.Data.TimeSinceLastOutOfVisionLineOfSightCheck += Time.deltaTime;

                if (EnemyHandler.Data.TimeSinceLastOutOfVisionLineOfSightCheck >= 1f)
                {
                    EnemyHandler.Data.TimeSinceLastOutOfVisionLineOfSightCheck = 0f;
                    
                    switch(ActiveMissionType)
                    {
                        case MissionTypes.Escort_Car:
                            if (HasLineOfSightWithEscortedVehicle(EnemyHandler.NormalMuzzleFlash.transform.position))
                                EnemyHandler.Data.TimeSinceLineOfSightTarget = 0f;
                            break;
                        default:
                            if (HasLineOfSightWithPlayer(EnemyHandler.NormalMuzzleFlash.transform.position))
                                EnemyHandler.Data.TimeSinceLineOfSightTarget = 0f;
                            break;
                    } 
                }
            }

            // Same index as the enemy list, so ActiveEnemyIds must hold CurrentActiveEnemies
            // indexes that line up with spawn data indexes.
            MissionEnemySpawnData CurrentMissionSpawnData;
            switch (ActiveMissionType)
            {
                case MissionTypes.Escort_Car:
                    CurrentMissionSpawnData = EscortMissionData[ActiveMissionId].EnemySpawnData[ActiveEnemyIds[i]];
                    break;
                default:
                    CurrentMissionSpawnData = MissionData[ActiveMissionId].EnemySpawnData[ActiveEnemyIds[i]];
                    break;
            }
            
            // Hiding enemies count time toward EnemyHideTime and crouch once within 0.5 units of
            // their HidePos. An enemy with no HidePos leaves cover right away.
            if (EnemyHandler.Data.IsHiding)
            {
                if (CurrentMissionSpawnData.HidePos != null)
                {
                    EnemyHandler.Data.TimeSinceEnemyToggleHide += Time.deltaTime;

                    if (Vector3.Distance(EnemyHandler.transform.position, CurrentMissionSpawnData.HidePos.position) <= 0.5f && !EnemyHandler.Data.IsCrouched)
                    {
                        EnemyHandler.Data.IsCrouched = true;
                        EnemyHandler.UpdatePosition();
                    }

                    if (EnemyHandler.Data.TimeSinceEnemyToggleHide >= EnemyHandler.Data.EnemyHideTime)
                        EnemyHandler.LeaveCover();
                }
                else
                    EnemyHandler.LeaveCover();
            }
            else
            {
                // Exposed enemies count time toward EnemyShowTime, then go back into cover.
                EnemyHandler.Data.TimeSinceEnemyToggleHide += Time.deltaTime;

                if (EnemyHandler.Data.TimeSinceEnemyToggleHide >= EnemyHandler.Data.EnemyShowTime)
                    EnemyHandler.EnterCover();
            }

            // Until the first weapon pull-out is done, the enemy only calls ChangeWeapon, and only
            // once per switch because IsSwitchingWeapon blocks repeats.
            if (EnemyHandler.Data.HasDoneInitialWeaponPullOut)
            {
                // An enemy out of cover for at least one second fires whenever it has seen the
                // target in the last 2 seconds and has ammo. An empty magazine starts a reload
                // instead.
                if (!EnemyHandler.Data.IsHiding && EnemyHandler.Data.TimeSinceEnemyToggleHide >= 1f)
                {
                    if (!EnemyHandler.Data.IsWaitingOnWeaponCooldown)
                    {
                        if (!EnemyHandler.Data.IsReloading && EnemyHandler.Data.AmmoRemaining > 0)
                        {
                            if (EnemyHandler.Data.TimeSinceLineOfSightTarget < 2f)
                            {
                                EnemyHandler.Data.IsWaitingOnWeaponCooldown = true;
                                EnemyHandler.FireWeapon();
                            }
                        }
                        else if (!EnemyHandler.Data.IsReloading)
                            EnemyHandler.ReloadWeapon();
                    }
                }
                else if (EnemyHandler.Data.TimeSinceLineOfSightTarget < 2f && !EnemyHandler.Data.IsWaitingOnWeaponCooldown)
                {
                    // Reached when the enemy is hiding or has been out of cover for under a
                    // second. It still fires or reloads, but only if the target was seen within 2
                    // seconds and no cooldown is pending.
                    if (!EnemyHandler.Data.IsReloading && EnemyHandler.Data.AmmoRemaining > 0)
                    {
                        EnemyHandler.Data.IsWaitingOnWeaponCooldown = true;
                        EnemyHandler.FireWeapon();
                    }
                    else if (!EnemyHandler.Data.IsReloading)
                        EnemyHandler.ReloadWeapon();
                }
            }
            else
            {
                // The initial weapon pull-out goes through ChangeWeapon;
                // HasDoneInitialWeaponPullOut is read here but not set in this class.
                if (!EnemyHandler.Data.IsSwitchingWeapon)
                    EnemyHandler.ChangeWeapon();
            }
        }
    }
    #endregion General AI Logic

    #region AI Actions
    /// <summary>
    /// Shortcut for the current wave that leaves out vehicles.
    /// </summary>
    public List<int> GetActiveAI(bool UseCurrentMissionEnemyIds = true)
    {
        return GetActiveAI(ActiveWaveId, false, UseCurrentMissionEnemyIds);
    }

    /// <summary>
    /// Walks CurrentActiveEnemies in order and returns the living non-hostage enemies whose spawn
    /// data WaveId equals ActiveWaveId. Vehicles are left out unless IncludeVehicles is set.
    /// Returns an empty list when no enemies exist.
    /// </summary>
    public List<int> GetActiveAI(int WaveId, bool IncludeVehicles = false, bool UseCurrentMissionEnemyIds = true)
    {
        List<int> EnemyIds = new List<int>();
        List<MissionEnemySpawnData> MissionEnemySpawnData = new List<MissionEnemySpawnData>();

        switch (ActiveMissionType)
        {
            case MissionTypes.Escort_Car:
                MissionEnemySpawnData = EscortMissionData[ActiveMissionId].EnemySpawnData;
                break;
            case MissionTypes.Shootout_Hostages:
            case MissionTypes.Shootout_NoHostages:
                MissionEnemySpawnData = MissionData[ActiveMissionId].EnemySpawnData;
                break;
        }

        // The enemy list and MissionEnemySpawnData are read with the same index j, so the spawn
        // coroutines must create exactly one enemy per spawn entry, in order.
        List<GameObject> CurrentActiveEnemies = EnemyCharacterManager.Instance.CurrentActiveEnemies;
        int CurrentMissionEnemyId = 0;

        if (CurrentActiveEnemies.Count > 0)
        {
            for (int j = 0; j < CurrentActiveEnemies.Count; j++)
            {
                // CurrentMissionEnemyId is incremented in step with j, so both always index the same
                // enemy. Spawn data index j is assumed to line up with CurrentActiveEnemies.
                EnemyCharacterHandler EnemyHandler = CurrentActiveEnemies[CurrentMissionEnemyId].GetComponent<EnemyCharacterHandler>();
                // For chase jobs neither switch case runs, so MissionEnemySpawnData stays empty
                // and any live enemy would index past its end.
                if (MissionEnemySpawnData[j].WaveId == ActiveWaveId && EnemyHandler.Data.IsAlive)
                {
                    if(IncludeVehicles || !EnemyHandler.Data.IsVehicle)
                    {
                        if(!EnemyHandler.Data.IsHostage)
                            EnemyIds.Add(UseCurrentMissionEnemyIds ? CurrentMissionEnemyId : j);
                    }
                    
                }

                CurrentMissionEnemyId++;
            }
        }

        return EnemyIds;
    }

    /// <summary>
    /// Counts every foot enemy, dead or alive, in all waves. It is called once right after spawning
    /// to cache the job's starting total.
    /// </summary>
    public int GetTotalEnemies()
    {
        List<GameObject> CurrentActiveEnemies = EnemyCharacterManager.Instance.CurrentActiveEnemies;
        int TotalHostiles = 0;

        for (int i = 0; i < CurrentActiveEnemies.Count; i++)
        {
            EnemyCharacterHandler EnemyHandler = CurrentActiveEnemies[i].GetComponent<EnemyCharacterHandler>();
            if (!EnemyHandler.Data.IsVehicle && !EnemyHandler.Data.IsHostage)
                TotalHostiles++;
        }

        return TotalHostiles;
    }

    /// <summary>
    /// Counts hostages in all waves. It is cached after spawning, and MissionComplete divides by
    /// this cached value when cutting the reward.
    /// </summary>
    public int GetTotalHostages()
    {
        List<GameObject> CurrentActiveEnemies = EnemyCharacterManager.Instance.CurrentActiveEnemies;
        int TotalHostages = 0;

        for (int i = 0; i < CurrentActiveEnemies.Count; i++)
        {
            EnemyCharacterHandler EnemyHandler = CurrentActiveEnemies[i].GetComponent<EnemyCharacterHandler>();
            if (EnemyHandler.Data.IsHostage)
                TotalHostages++;
        }

        return TotalHostages;
    }

    /// <summary>
    /// Moves each enemy along its spawn Bezier until it reaches the end, then turns it to face the
    /// player and makes small moves around the path's end or toward its hide point. The two lists
    /// are read in step: index i of each describes the same enemy.
    /// </summary>
    public void UpdateAIMovement(List<int> ActiveEnemyCurrentMissionIds, List<int> ActiveEnemySpawnDataIds)
    {
        // Enemies do not move or spawn in until the player has reached the job location.
        if (!IsPlayerAtMissionLocation)
            return;

        for (int i = 0; i < ActiveEnemyCurrentMissionIds.Count; i++)
        {
            EnemyCharacterHandler EnemyHandler 
                = EnemyCharacterManager.Instance.CurrentActiveEnemies[ActiveEnemyCurrentMissionIds[i]].GetComponent<EnemyCharacterHandler>();

            MissionEnemySpawnData CurrentMissionSpawnData = new MissionEnemySpawnData();

            switch (ActiveMissionType)
            {
                case MissionTypes.Escort_Car:
                    CurrentMissionSpawnData = EscortMissionData[ActiveMissionId].EnemySpawnData[ActiveEnemySpawnDataIds[i]];
                    break;
                case MissionTypes.Shootout_Hostages:
                case MissionTypes.Shootout_NoHostages:
                    CurrentMissionSpawnData = MissionData[ActiveMissionId].EnemySpawnData[ActiveEnemySpawnDataIds[i]];
                    break;
            }

            // The spawn data above is looked up before this skip. Hostages are passed in by the
            // caller but never moved.
            if (EnemyHandler.Data.IsHostage)
                continue;

            if (!EnemyHandler.Data.HasReachedDestination)
            {
                // An enemy waits out its RemainingDelay before appearing. If it is not flagged
                // WaitForSpawn and has seen the target recently, the delay is dropped at once.
                if (EnemyHandler.Data.RemainingDelay > 0f)
                {
                    EnemyHandler.Data.RemainingDelay -= Time.deltaTime;
                    EnemyHandler.Data.IsMoving = false;

                    // TimeSinceLineOfSightTarget is only updated for enemies that have reached
                    // their destination. An enemy still in its delay would need the value from its
                    // spawn setup to pass this check.
                    if (!EnemyHandler.Data.WaitForSpawn && EnemyHandler.Data.TimeSinceLineOfSightTarget < 2f)
                        EnemyHandler.Data.RemainingDelay = 0f;
                }
                else
                {
                    if (!EnemyHandler.Data.HasSpawned)
                    {
                        EnemyHandler.Data.HasSpawned = true;
                        EnemyHandler.gameObject.SetActive(true);
                    }

                    // The curve length is measured once and cached, because progress is kept as a
                    // 0-1 fraction of the path.
                    if (EnemyHandler.Data.BezierLength <= 0f)
                        EnemyHandler.Data.BezierLength = CurrentMissionSpawnData.Bezier.GetLength();

                    // Example: AISpeed 0.025, SpeedMultiplier 1, a curve 10 units long and a 0.02
                    // s step add 0.025 / 10 * 0.02 = 0.00005 to the fraction each step. Clamp01
                    // stops it exactly at 1.
                    if (EnemyHandler.Data.CurPercentFromDest < 1f)
                    {
                        EnemyHandler.Data.CurPercentFromDest = Mathf.Clamp01(EnemyHandler.Data.CurPercentFromDest
                                                               + (AISpeed * EnemyHandler.Data.SpeedMultiplier / EnemyHandler.Data.BezierLength * Time.deltaTime));
                    }

                    EnemyHandler.MoveRigidbody(CurrentMissionSpawnData.Bezier.GetPoint(EnemyHandler.Data.CurPercentFromDest)
                                               , CurrentMissionSpawnData.Bezier.GetDirection(EnemyHandler.Data.CurPercentFromDest), false);

                    // At the end of the path the enemy stops, and foot enemies turn once to face
                    // the player's camera or vehicle.
                    if (EnemyHandler.Data.CurPercentFromDest >= 1f)
                    {
                        EnemyHandler.Data.HasReachedDestination = true;
                        EnemyHandler.Data.IsMoving = false;
                        if (!EnemyHandler.Data.IsVehicle)
                        {
                            Vector3 DirectionToTarget;
                            if (!GameManager.Instance.IsInVehicleMode)
                                DirectionToTarget = CameraManager.Instance.MainCamera.transform.position - EnemyHandler.transform.position;
                            else
                                DirectionToTarget = VehicleManager.Instance.GetActiveVehicle().Container.transform.position - EnemyHandler.transform.position;

                            // Only the yaw of the look rotation is kept, so enemies turn flat and
                            // never tilt toward a target above or below them.
                            Quaternion TargetRotation = Quaternion.LookRotation(DirectionToTarget);
                            Vector3 TargetRotationEuler = TargetRotation.eulerAngles;
                            TargetRotationEuler.x = 0;
                            TargetRotationEuler.z = 0;

                            EnemyHandler.MoveRigidbody(EnemyHandler.transform.position, Quaternion.Euler(TargetRotationEuler), true);
                        }
                    }
                    else
                        EnemyHandler.Data.IsMoving = true;
                }
            }
            else
            {
                // Enemies at their destination keep turning every step to face the camera on foot,
                // or the vehicle while driving.
                if (!EnemyHandler.Data.IsVehicle)
                {
                    Vector3 DirectionToTarget;
                    if (!GameManager.Instance.IsInVehicleMode)
                        DirectionToTarget = CameraManager.Instance.MainCamera.transform.position - EnemyHandler.transform.position;
                    else
                        DirectionToTarget = VehicleManager.Instance.GetActiveVehicle().Container.transform.position - EnemyHandler.transform.position;

                    Quaternion TargetRotation = Quaternion.LookRotation(DirectionToTarget);
                    Vector3 TargetRotationEuler = TargetRotation.eulerAngles;
                    TargetRotationEuler.x = 0;
                    TargetRotationEuler.z = 0;

                    EnemyHandler.MoveRigidbody(EnemyHandler.transform.position, Quaternion.Euler(TargetRotationEuler), true);

                    // After the first weapon pull-out, a hiding enemy walks to its HidePos; any
                    // other enemy moves around a point near the end of its path.
                    if (EnemyHandler.Data.HasDoneInitialWeaponPullOut)
                    {
                        if (EnemyHandler.Data.IsHiding)
                        {
                            if (CurrentMissionSpawnData.HidePos != null)
                            {
                                if (Vector3.Distance(EnemyHandler.transform.position, CurrentMissionSpawnData.HidePos.position) > 0.1f)
                                {
                                    EnemyHandler.MoveTowardPosition(CurrentMissionSpawnData.HidePos.position, 2.0f);
                                    EnemyHandler.Data.IsMoving = true;
                                }
                                else
                                    EnemyHandler.Data.IsMoving = false;
                            }
                            else
                                EnemyHandler.Data.IsHiding = false;
                        }
                        else
                        {
                            // The wander target is the path's end point plus a random offset; 0.2
                            // units is close enough to count as arrived.
                            Vector3 PositionToGoTo = CurrentMissionSpawnData.Bezier.GetPoint(1) + EnemyHandler.Data.CurrentRandomMoveAmount;
                            if (Vector3.Distance(EnemyHandler.transform.position, PositionToGoTo) > 0.2f)
                            {
                                EnemyHandler.MoveTowardPosition(PositionToGoTo, 2.0f);
                                EnemyHandler.Data.IsMoving = true;
                            }
                            else
                            {
                                // Example offset: x picked from -1.5 to 1.5 and z from -0.5 to
                                // 0.5, so enemies move mostly sideways along their cover line.
                                EnemyHandler.Data.CurrentRandomMoveAmount = new Vector3(Random.Range(-1.5f, 1.5f),
                                                                                   0f, Random.Range(-0.5f, 0.5f));
                                EnemyHandler.Data.IsMoving = false;
                            }
                        }
                    }
                    else
                    {
                        EnemyHandler.Data.IsMoving = false;
                    }

                }
            }
        }
    }

    /// <summary>
    /// Overload for callers that do not need the raycast hit.
    /// </summary>
    public bool HasLineOfSightWithPlayer(Vector3 Position)
    {
        RaycastHit HitData;
        return HasLineOfSightWithPlayer(Position, out HitData);
    }

    /// <summary>
    /// Casts one ray that has some random spread. A true result means the first collider on
    /// LineOfSightLayerMask within 150 units is tagged "Player"; anything else, or nothing hit,
    /// gives false.
    /// </summary>
    public bool HasLineOfSightWithPlayer(Vector3 Position, out RaycastHit HitData)
    {
        // Raises the ray start 1.5 units so it leaves from about head height, not from the
        // muzzle's base position.
        Position += Vector3.up * 1.5f;

        Vector3 DirectionToTarget;
        if (!GameManager.Instance.IsInVehicleMode)
            DirectionToTarget = CameraManager.Instance.MainCamera.transform.position - Position;
        else
        {
            Transform ActiveVehicle = VehicleManager.Instance.GetActiveVehicle().Container.transform;
            DirectionToTarget = ActiveVehicle.position + ActiveVehicle.up - Position;
        }

        // Adding a random unit-length vector spreads the aim. Far targets are missed more often,
        // because the same offset is a larger angle at short range and a smaller one at long
        // range, but equal spread means nearby shots pass closer to the target.
        DirectionToTarget += Random.onUnitSphere;

        if (Physics.Raycast(Position, DirectionToTarget, out HitData, 150f, LineOfSightLayerMask))
        {
            // The hit must be tagged exactly "Player"; hitting an untagged part of the vehicle
            // counts as no line of sight.
            return HitData.collider.CompareTag("Player");
        }

        return false;
    }

    public bool HasLineOfSightWithEscortedVehicle(Vector3 Position)
    {
        RaycastHit HitData;
        return HasLineOfSightWithEscortedVehicle(Position, out HitData);
    }

    /// <summary>
    /// Same random-spread ray as the player check, aimed one unit above the escorted car, with a
    /// 100-unit range and the "PlayerEasierFallOff" tag as the hit test.
    /// </summary>
    public bool HasLineOfSightWithEscortedVehicle(Vector3 Position, out RaycastHit HitData)
    {
        Position += Vector3.up * 1.5f;

        Vector3 DirectionToTarget;
        Transform EscortedVehicle = EscortMissionData[ActiveMissionId].SpawnedAIVehicle.transform;
        DirectionToTarget = EscortedVehicle.position + EscortedVehicle.up - Position;


        DirectionToTarget += Random.onUnitSphere;

        if (Physics.Raycast(Position, DirectionToTarget, out HitData, 100f, LineOfSightLayerMask))
        {
            // Only the first collider on the layer mask counts, so the player or traffic between
            // the enemy and the car blocks the shot.
            return HitData.collider.CompareTag("PlayerEasierFallOff");
        }

        return false;
    }
    #endregion AI Actions

    #region Misc
    /// <summary>
    /// Tutorial ids index both lists, so TutorialsTouch and TutorialsController must hold the same
    /// number of entries in the same order.
    /// </summary>
    public bool IsTutorialActive(int Id)
    {
        if (InputManager.Instance.IsControllerActive)
            return TutorialsController[Id].activeSelf;
        else
            return TutorialsTouch[Id].activeSelf;
    }

    /// <summary>
    /// Activates a tutorial without hiding others; callers call HideTutorials first when only one
    /// should show.
    /// </summary>
    public void ShowTutorial(int Id)
    {
        if (InputManager.Instance.IsControllerActive)
            TutorialsController[Id].SetActive(true);
        else
            TutorialsTouch[Id].SetActive(true);
    }

    /// <summary>
    /// Hides every tutorial in both the touch and the controller lists, whichever input is active.
    /// </summary>
    public void HideTutorials()
    {
        foreach (GameObject TutorialGameObject in TutorialsTouch)
        {
            TutorialGameObject.SetActive(false);
        }

        foreach (GameObject TutorialGameObject in TutorialsController)
        {
            TutorialGameObject.SetActive(false);
        }
    }
    #endregion Misc

    #region GPS Related
    /// <summary>
    /// Gives the arrow angle and the distance from the player's vehicle, or from the player on
    /// foot, to TargetPos. The angle is measured in the ground plane and offset by the camera's yaw
    /// so the arrow turns with the view.
    /// </summary>
    private void TargetCalculations(out float TargetDistance, out float TargetDirection, Vector3 TargetPos)
    {
        Transform ActiveVehicle = (GameManager.Instance.IsInVehicleMode) ? VehicleManager.Instance.GetActiveVehicle().Container.transform : null;

        Vector3 MyPos = (GameManager.Instance.IsInVehicleMode) ? ActiveVehicle.position : PlayerHandler.Instance.GetPosition();

        // A Vector2 assigned to a Vector3 gets z = 0. Here y holds the world z difference, which
        // is why Atan2 below reads y and x.
        Vector3 DirectionToTarget = new Vector2(TargetPos.x, TargetPos.z) - new Vector2(MyPos.x, MyPos.z);
        // Example: a target due +X gives Atan2 = 0°. With camera yaw 90°, the angle is 0 + (90 -
        // 90) = 0°.
        TargetDirection = (Mathf.Atan2(DirectionToTarget.y, DirectionToTarget.x) * Mathf.Rad2Deg) + (CameraManager.Instance.MainCamera.transform.localEulerAngles.y - 90f);
        // Unlike the angle, the distance is measured in full 3D, so height differences count
        // toward the 40- and 30-unit arrival checks.
        TargetDistance = Vector3.Distance(MyPos, TargetPos);
    }
    #endregion GPS Related

    #region Mission Prompting
    /// <summary>
    /// Hides an offered job and returns the loop to idle while keeping ActiveMissionId and
    /// ActiveMissionType, so TempUnhidePrompt can show the same offer again.
    /// </summary>
    public void TempHidePrompt()
    {
        if (IsMissionPrompted)
        {
            IsMissionPrompted = false;
            MissionPromptContainer.SetActive(false);
            JobState = -1;

            HideTutorials();

            // Setting 70 meets both prompt thresholds, so a new prompt can fire on the next
            // eligible frame unless TempUnhidePrompt restores this one first (no prompt is
            // offered while paused).
            TimeSinceLastMissionPrompt = 70f;
            IsTempMissionPromptHidden = true;
        }
    }

    /// <summary>
    /// Only restores a prompt that TempHidePrompt hid. JobState returns to 0 so the idle prompt
    /// timer stops again.
    /// </summary>
    public void TempUnhidePrompt()
    {
        if (IsTempMissionPromptHidden)
        {
            IsTempMissionPromptHidden = false;

            IsMissionPrompted = true;
            MissionPromptContainer.SetActive(true);
            JobState = 0;
        }
    }

    /// <summary>
    /// Stops a second coroutine from starting while one is still picking a job. The pending flag is
    /// set partway through AsyncPromptMission and cleared at its end.
    /// </summary>
    public void PromptMission()
    {
        if (IsMissionPromptPending)
            return;

        StartCoroutine(AsyncPromptMission());
    }

    /// <summary>
    /// IsTempMissionPromptHidden is only read by TempUnhidePrompt. IsMissionPromptPending guards
    /// PromptMission.
    /// </summary>
    private bool IsTempMissionPromptHidden = false;
    private bool IsMissionPromptPending = false;

    /// <summary>
    /// Counts declines while the starter job is forced, is reported in the starter tracking events,
    /// and goes back to zero on accept.
    /// </summary>
    private int StarterTrackingDeclinedMissions = 0;

    /// <summary>
    /// Picks a job over several frames and then shows the prompt. It prefers job types never
    /// played, then levels not yet prompted whose type and level are not in the recent history. It
    /// then saves the history and plays a radio line.
    /// </summary>
    public IEnumerator AsyncPromptMission()
    {
        // Exits before any state changes, so the Update timer simply tries again on a later frame.
        if (VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed || ScreenManager.Instance.IsWeaponSelectionActive)
            yield break;

        bool ValidMissionFound = false;

        List<bool> MissionTypesPlayed = SaveDataManager.Instance.PlayerAnalytics.MissionTypesPlayed;
        List<bool> LevelsPrompted = SaveDataManager.Instance.PlayerAnalytics.LevelsPrompted;
        List<int> LastLevelsPrompted = SaveDataManager.Instance.PlayerAnalytics.LastLevelsPrompted;
        List<int> LastMissionTypePrompted = SaveDataManager.Instance.PlayerAnalytics.LastMissionTypePrompted;

        bool HasPlayedAllLevels = true;
        int AvailableModes = 0;

        // An unprompted level only counts as available if its type is not in the recent-type
        // history. When none are available, the whole level cycle restarts below even if some
        // levels were never prompted.
        for (int i = 0; i < LevelsPrompted.Count; i++)
        {
            if (!LevelsPrompted[i])
            {
                HasPlayedAllLevels = false;

                bool HasPlayedRecently = false;
                for (int e = 0; e < LastMissionTypePrompted.Count; e++)
                {
                    if ((int)MissionInfo[i].MissionType == LastMissionTypePrompted[e])
                    {
                        HasPlayedRecently = true;
                        break;
                    }
                }

                if (!HasPlayedRecently)
                    AvailableModes++;
            }
        }

        if (AvailableModes <= 0)
        {
            HasPlayedAllLevels = true;
        }

        // Resets every level to unprompted and saves, so the selection loop below has levels to
        // pick from again.
        if (HasPlayedAllLevels)
        {
            for (int i = 0; i < SaveDataManager.Instance.PlayerAnalytics.LevelsPrompted.Count; i++)
            {
                SaveDataManager.Instance.PlayerAnalytics.LevelsPrompted[i] = false;
            }

            LevelsPrompted = SaveDataManager.Instance.PlayerAnalytics.LevelsPrompted;
                
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        }

        // IsMissionPrompted is set before the selection loop, so Update's idle timer stops
        // counting while selection is spread across frames.
        IsMissionPromptPending = true;
        IsMissionPrompted = true;

        int TotalMissions = MissionInfo.Count;

        string MissionDescription = string.Empty;
        string MissionIcon = string.Empty;

        // After 500 rejected draws, a fully random job is accepted and a "Job Prompt Failed" event
        // is logged, so the loop cannot run forever.
        int Attempts = 0;
        while (!ValidMissionFound)
        {
            if (Attempts >= 500)
            {
                LastPromptedMissionId = Random.Range(0, TotalMissions);
                ActiveMissionType = MissionInfo[LastPromptedMissionId].MissionType;

                GoogleAnalytics.Instance.LogEvent("Job Prompt Failed", "Gave Random Job Type: " + ActiveMissionType.ToString(),"Job ID: " + LastPromptedMissionId.ToString());
                ValidMissionFound = true;
            }
            else
            {
                // While ForceStarterMission is set, MissionInfo index 2 is chosen every time and
                // accepted without checks.
                if (SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission)
                    LastPromptedMissionId = 2;
                else
                    LastPromptedMissionId = Random.Range(0, TotalMissions);
                
                ActiveMissionType = MissionInfo[LastPromptedMissionId].MissionType;

                bool HasPlayedAllMissionTypes = true;
                for (int i = 0; i < MissionTypesPlayed.Count; i++)
                {
                    if (!MissionTypesPlayed[i])
                    {
                        HasPlayedAllMissionTypes = false;
                        break;
                    }
                }

                if (!SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission)
                {
                    if (!HasPlayedAllMissionTypes)
                    {
                        // While some job type has never been played, only draws of an unplayed
                        // type are accepted. The level and recent-history rules are skipped.
                        if (MissionTypesPlayed[(int)ActiveMissionType])
                            ValidMissionFound = false;
                        else
                            ValidMissionFound = true;
                    }
                    else
                    {
                        // Once every type has been played, a draw passes only if its level has not
                        // been prompted in the current cycle, its type is not in
                        // LastMissionTypePrompted, and its level is not in LastLevelsPrompted.
                        if (LevelsPrompted[LastPromptedMissionId])
                            ValidMissionFound = false;
                        else
                        {
                            bool WasMissionTypePlayedRecently = false;
                            for (int i = 0; i < LastMissionTypePrompted.Count; i++)
                            {
                                if (LastMissionTypePrompted[i] == (int)ActiveMissionType)
                                {
                                    WasMissionTypePlayedRecently = true;
                                    break;
                                }
                            }

                            if (!WasMissionTypePlayedRecently)
                            {
                                bool WasMissionPlayedRecently = false;
                                for (int i = 0; i < LastLevelsPrompted.Count; i++)
                                {
                                    if (LastLevelsPrompted[i] == LastPromptedMissionId)
                                    {
                                        WasMissionPlayedRecently = true;
                                        break;
                                    }
                                }

                                if (WasMissionPlayedRecently)
                                    ValidMissionFound = false;
                                else
                                    ValidMissionFound = true;

                            }
                            else
                                ValidMissionFound = false;
                        }
                    }
                }
                else
                {
                    ValidMissionFound = true;
                }

                // Yields on attempts 0, 20, 40 and so on, so a long search spreads its random
                // draws over frames instead of stalling one.
                if (Attempts % 20 == 0)
                    yield return null;
            }

            Attempts++;
        }
        
        // MissionId indexes the list for the drawn type, not MissionInfo.
        ActiveMissionId = MissionInfo[LastPromptedMissionId].MissionId;
        // Turns the two-character sequence backslash-n from the data into real line breaks for the
        // label.
        MissionDescription = MissionInfo[LastPromptedMissionId].MissionDescription.Replace("\\n", "\n");
        MissionIcon = MissionInfo[LastPromptedMissionId].MissionIcon;

        // The history lists keep a fixed length: each entry shifts down one slot, the oldest falls
        // off, and the new value goes in slot 0. Example: [5, 3, 1] with new level 7 becomes [7,
        // 5, 3].
        LevelsPrompted[LastPromptedMissionId] = true;
        for (int i = LastLevelsPrompted.Count - 1; i > 0; i--)
        {
            LastLevelsPrompted[i] = LastLevelsPrompted[i - 1];
        }
        LastLevelsPrompted[0] = LastPromptedMissionId;

        for (int i = LastMissionTypePrompted.Count - 1; i > 0; i--)
        {
            LastMissionTypePrompted[i] = LastMissionTypePrompted[i - 1];
        }
        LastMissionTypePrompted[0] = (int)ActiveMissionType;

        SaveDataManager.Instance.PlayerAnalytics.LastLevelsPrompted = LastLevelsPrompted;
        SaveDataManager.Instance.PlayerAnalytics.LastMissionTypePrompted = LastMissionTypePrompted;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        yield return null;

        MissionPromptContainer.SetActive(true);

        yield return null;

        MissionPromptLabel.text = MissionDescription;
        MissionPromptIcon.spriteName = MissionIcon;

        GoogleAnalytics.Instance.LogEvent("Job Prompted", "Job Type: " + ActiveMissionType.ToString(), "Job ID: " + LastPromptedMissionId.ToString());

        if (SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial)
            ShowTutorial(0);

        // Half the time a generic radio line is played (variants 1 to 5, since the upper bound of
        // integer Random.Range is exclusive); otherwise a shootout or chase line (1 to 3), or a
        // generic line for escorts.
        int RandSoundGroup = Random.Range(0, 2);
        int RandSound = 0;
        switch (RandSoundGroup)
        {
            case 0:
                RandSound = Random.Range(1, 6);
                SoundManager.Instance.PlayOneShot("Radio_PromptJob_All_" + RandSound, VehicleManager.Instance.GetActiveVehicle().Container.transform);
                break;
            default:
                switch (ActiveMissionType)
                {
                    case MissionTypes.Shootout_NoHostages:
                    case MissionTypes.Shootout_Hostages:
                        RandSound = UnityEngine.Random.Range(1, 4);
                        SoundManager.Instance.PlayOneShot("Radio_PromptJob_Shootout_" + RandSound, VehicleManager.Instance.GetActiveVehicle().Container.transform);
                        break;
                    case MissionTypes.CarChase_Bike:
                    case MissionTypes.CarChase_Car:
                        RandSound = UnityEngine.Random.Range(1, 4);
                        SoundManager.Instance.PlayOneShot("Radio_PromptJob_Chase_" + RandSound, VehicleManager.Instance.GetActiveVehicle().Container.transform);
                        break;
                    default:
                        RandSound = UnityEngine.Random.Range(1, 6);
                        SoundManager.Instance.PlayOneShot("Radio_PromptJob_All_" + RandSound, VehicleManager.Instance.GetActiveVehicle().Container.transform);
                        break;
                }
                break;
        }
        
        // JobState 0 marks the job as offered but not accepted. The mission HUD stays hidden until
        // AcceptMission.
        JobState = 0;
        ActiveWaveId = 0;

        SetMissionUIActive(false);

        IsMissionPromptPending = false;
    }
    #endregion Mission Prompting

    #region Mission Acceptance/Functionality
    /// <summary>
    /// False while spawn coroutines run. Update only runs job logic, wave checks and the timer
    /// while it is true, and Cleanup sets it back to false.
    /// </summary>
    public bool IsMissionReady { get; set; }

    /// <summary>
    /// Starts the offered job: resets timers and counters, marks the type as played, spawns what
    /// the job needs, and sets the time limit from the starting distance to the target. The spawn
    /// coroutines show the rest of the HUD when they finish.
    /// </summary>
    public void AcceptMission()
    {
        MissionPromptContainer.SetActive(false);

        IsMissionPrompted = false;
        WasLastMissionDenied = false;

        IsInMission = true;
        TimeSinceLastMissionPrompt = 0f;
        TimeInMission = 0f;
        ActiveWaveId = 0;

        TotalHostagesKilledInActiveMission = 0;
        TotalEnemiesKilledInActiveMission = 0;

        HideTutorials();
        GoogleAnalytics.Instance.LogEvent("Job Accepted", "Job Type: " + ActiveMissionType.ToString(), "Job ID: " + LastPromptedMissionId.ToString());
        if (SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission)
        {
            GoogleAnalytics.Instance.LogEvent("Starter Job Tracking", "(Accepted) Declined " + StarterTrackingDeclinedMissions.ToString() + " previous jobs");
            StarterTrackingDeclinedMissions = 0;
        }

        int RandAcceptSound = Random.Range(0, 2);
        // JobState 1 and IsPlayerAtMissionLocation = false put every job type into its
        // drive-to-target phase.
        LastPlayedMissionId = LastPromptedMissionId;

        JobState = 1;
        IsPlayerAtMissionLocation = false;

        switch (RandAcceptSound)
        {
            case 0:
                SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_AcceptJob1, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
                break;
            case 1:
                SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_AcceptJob2, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
                break;
        }
        
        ActiveWaveId = 0;

        float Distance = 0f;
        Vector3 ArrowRotation = Vector3.zero;

        // Marks the type as played only in memory; the change is stored by the next SaveSingle
        // call.
        SaveDataManager.Instance.PlayerAnalytics.MissionTypesPlayed[(int)ActiveMissionType] = true;

        switch (ActiveMissionType)
        {
            case MissionTypes.Escort_Car:
                // The escorted car is created at once because the distance below reads its
                // position. Its enemies spawn over several frames, and all ambient traffic is
                // removed.
                SpawnEscortAI(EscortMissionData[ActiveMissionId]);

                StartCoroutine(AsyncSpawnEscortEnemies(EscortMissionData[ActiveMissionId]));
                TrafficLaneManager.Instance.DespawnAllTraffic();

                TargetCalculations(out Distance, out ArrowRotation.z,
                EscortMissionData[ActiveMissionId].SpawnedAIVehicle.transform.position
                    );
                // Escort and chase time limits run from 60 s at distance 0 to 200 s at 2000 units
                // and more, because Mathf.Lerp clamps its fraction to [0, 1]. Example: 1000 units
                // gives 130 s.
                MissionTotalTime = Mathf.Lerp(60f, 200f, Distance / 2000f);

                SoundManager.Instance.FadeInAudio(SoundManager.SoundList.MissionMusic_Escort, 1f, 1f, true);
                break;
            case MissionTypes.CarChase_Bike:
            case MissionTypes.CarChase_Car:
                StartCoroutine(AsyncSpawnAIVehicle(ChaseMissionData[ActiveMissionId]));
                TrafficLaneManager.Instance.DespawnAllTraffic();

                int CurrentTrafficAttempts = 0;
                // Refills traffic right after despawning it, adding vehicles until the manager
                // reports 50.
                while (TrafficLaneManager.Instance.TotalAIVehicles < 50)
                {
                    TrafficLaneManager.Instance.SpawnRandomTrafficVehicle();
                    CurrentTrafficAttempts++;
                }

                TargetCalculations(out Distance, out ArrowRotation.z,
                ChaseMissionData[ActiveMissionId].SpawnedAIVehicle.transform.position
                );
                MissionTotalTime = Mathf.Lerp(60f, 200f, Distance / 2000f);

                SoundManager.Instance.FadeInAudio(SoundManager.SoundList.MissionMusic_Chase, 1f, 1f, true);
                break;
            case MissionTypes.Shootout_NoHostages:
            case MissionTypes.Shootout_Hostages:
            default:
                StartCoroutine(AsyncSpawnEnemies(MissionData[ActiveMissionId]));

                TargetCalculations(out Distance, out ArrowRotation.z,
                MissionData[ActiveMissionId].WaveData[ActiveWaveId].GPSTransform.position
                    );
                // Shootouts get 30 to 120 s over the same 0-2000 range, tripled for the forced
                // starter job. Example: 500 units gives 52.5 s, or 157.5 s for the starter.
                MissionTotalTime = Mathf.Lerp(30f, 120f, Distance / 2000f) * (SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission ? 3f : 1f);

                SoundManager.Instance.FadeInAudio(SoundManager.SoundList.MissionMusic_ShooterIntro, 1f, 1f, true);
                break;
        }

        MissionArrowTransform.localEulerAngles = ArrowRotation;

        // Label written once here so it has a value before Update's HUD refresh begins.
        MissionDistanceLabel.text = Distance >= 1000f ? Distance.ToString("F0") : Distance.ToString("F1");
        MissionBriefLabel.text = "Receiving task details..";

        MissionBriefContainer.SetActive(true);
    }

    /// <summary>
    /// Instantiates the escort car and keeps its AICarAnimation so escort states can read its
    /// damage, arrival and crash flags.
    /// </summary>
    private void SpawnEscortAI(EscortMissionEventData InMissionData)
    {
        InMissionData.SpawnedAIVehicle = Instantiate(InMissionData.AIVehicleTemplate);
        InMissionData.CarAnimation = InMissionData.SpawnedAIVehicle.GetComponent<AICarAnimation>();
    }

    /// <summary>
    /// Creates one enemy, vehicle or hostage per spawn entry, in order, so enemy list positions
    /// match spawn data indexes. Once all are created it caches the totals, shows the timer and
    /// mission UI, and marks the job ready.
    /// </summary>
    private IEnumerator AsyncSpawnEscortEnemies(EscortMissionEventData InMissionData)
    {
        IsMissionReady = false;

        for (int i = 0; i < InMissionData.EnemySpawnData.Count; i++)
        {
            if (InMissionData.EnemySpawnData[i].IsVehicle)
            {
                EnemyCharacterManager.Instance.CreateVehicle(InMissionData.EnemySpawnData[i]);
            }
            else if (InMissionData.EnemySpawnData[i].IsHostage)
            {
                EnemyCharacterManager.Instance.CreateHostage(InMissionData.EnemySpawnData[i]);
            }
            else
            {
                // Escort enemies pick a character variant from completed minus failed jobs.
                // Example: a net of 8 gives a range of 0.8 to 2, so variant 0 or 1 (or 2 at the
                // exact upper end). At a net of 40 or more, only variant 4 is possible.
                float MinRange = Mathf.Clamp(((TotalJobsCompleted - TotalJobsFailed)) / 40f * 4f, 0, 4);
                float MaxRange = Mathf.Clamp((TotalJobsCompleted - TotalJobsFailed) / 4f, 0f, 4f);

                int RandChar = Mathf.FloorToInt(Random.Range(MinRange, MaxRange));
                EnemyCharacterManager.Instance.CreateEnemy(InMissionData.EnemySpawnData[i], RandChar, InMissionData.EnemySpawnData[i].EnemySeed, InMissionData.EnemySpawnData[i].EnemyHeadSeed);
            }

            // Waits up to 50 frames for each spawn to finish before starting the next, which keeps
            // creation order fixed while bounding the wait.
            int WaitFrames = 0;
            while (WaitFrames < 50 && EnemyCharacterManager.Instance.IsEnemyBeingSpawned)
            {
                yield return null;
                WaitFrames++;
            }
        }

        // Totals are cached after every spawn call has returned, so the remaining-stats label and
        // hostage reward cut start from the full count.
        ActiveMissionCachedTotalHostages = GetTotalHostages();
        ActiveMissionCachedTotalEnemies = GetTotalEnemies();

        SetMissionTimerUIActive(true);
        SetMissionUIActive(true);

        IsMissionReady = true;
    }

    /// <summary>
    /// Instantiates the chase suspect and keeps its bike or car animation for health and arrest
    /// checks, then waits one frame before showing the suspect health panel.
    /// </summary>
    private IEnumerator AsyncSpawnAIVehicle(ChaseMissionEventData InMissionData)
    {
        IsMissionReady = false;

        switch (ActiveMissionType)
        {
            case MissionTypes.CarChase_Bike:
            case MissionTypes.CarChase_Car:
            default:
                InMissionData.SpawnedAIVehicle = Instantiate(InMissionData.AIVehicleTemplate);

                if (ActiveMissionType == MissionTypes.CarChase_Bike)   
                    InMissionData.BikeAnimation = InMissionData.SpawnedAIVehicle.GetComponentInChildren<AIBikeAnimation>();

                if (ActiveMissionType == MissionTypes.CarChase_Car)
                    InMissionData.CarAnimation = InMissionData.SpawnedAIVehicle.GetComponent<AICarAnimation>();

                break;
        }

        // One frame passes before the suspect panel is shown and IsMissionReady is set, so chase
        // logic first runs on the frame after the spawn.
        yield return null;

        SetMissionSuspectStatus(true);
        SetMissionUIActive(true);

        IsMissionReady = true;
    }

    /// <summary>
    /// Shootout counterpart of the escort spawner. It creates entries one by one in spawn-data
    /// order, caches the totals and then shows the timer.
    /// </summary>
    private IEnumerator AsyncSpawnEnemies(MissionEventData InMissionData)
    {
        IsMissionReady = false;

        switch (ActiveMissionType)
        {
            case MissionTypes.Shootout_NoHostages:
            case MissionTypes.Shootout_Hostages:
            default:
                for (int i = 0; i < InMissionData.EnemySpawnData.Count; i++)
                {
                    if (InMissionData.EnemySpawnData[i].IsVehicle)
                        EnemyCharacterManager.Instance.CreateVehicle(InMissionData.EnemySpawnData[i]);
                    else if (InMissionData.EnemySpawnData[i].IsHostage)
                        EnemyCharacterManager.Instance.CreateHostage(InMissionData.EnemySpawnData[i]);
                    else
                    {
                        // Unlike escorts, shootout variants scale with completed jobs only.
                        // Example: 12 completed gives a range of 1.2 to 3, so variants 1 or 2 (or
                        // 3 at the exact top).
                        float MinRange = Mathf.Clamp((TotalJobsCompleted / 40f) * 4f, 0f, 4f);
                        float MaxRange = Mathf.Clamp(TotalJobsCompleted / 4f, 0f, 4f);

                        int RandChar = Mathf.FloorToInt(Random.Range(MinRange, MaxRange));
                        EnemyCharacterManager.Instance.CreateEnemy(InMissionData.EnemySpawnData[i], RandChar, InMissionData.EnemySpawnData[i].EnemySeed, InMissionData.EnemySpawnData[i].EnemyHeadSeed);
                    }

                    int WaitFrames = 0;
                    while (WaitFrames < 50 && EnemyCharacterManager.Instance.IsEnemyBeingSpawned)
                    {
                        yield return null;
                        WaitFrames++;
                    }
                }

                break;
        }

        ActiveMissionCachedTotalHostages = GetTotalHostages();
        ActiveMissionCachedTotalEnemies = GetTotalEnemies();

        SetMissionTimerUIActive(true);
        SetMissionUIActive(true);

        IsMissionReady = true;
    }

    /// <summary>
    /// Closes the offer, logs the decline, and returns to idle with the prompt timer at zero.
    /// WasLastMissionDenied makes the next offer wait 70 seconds.
    /// </summary>
    public void DeclineMission()
    {
        MissionPromptContainer.SetActive(false);

        IsMissionPrompted = false;

        HideTutorials();
        GoogleAnalytics.Instance.LogEvent("Job Declined", "Job Type: " + ActiveMissionType.ToString(), "Job ID: " + LastPromptedMissionId.ToString());
        if (SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission)
        {
            GoogleAnalytics.Instance.LogEvent("Starter Job Tracking", "(Declined) Declined " + StarterTrackingDeclinedMissions.ToString() + " previous jobs");
            StarterTrackingDeclinedMissions += 1;
        }
        JobState = -1;

        WasLastMissionDenied = true;
        IsInMission = false;

        TimeSinceLastMissionPrompt = 0f;

        SetMissionUIActive(false);
    }

    /// <summary>
    /// Ends the job as a failure. It shows the reason unless Silent is set, updates and saves
    /// failure counters, and sets JobState 7 for Update's end-of-job handling. Only OutOfTime and
    /// EscortTargetDestroyed run cleanup from here.
    /// </summary>
    public void MissionFailed(FailReason Reason, bool Silent = false)
    {
        IsInMissionEndStage = true;

        if(!Silent)
            SoundManager.Instance.PlaySound(SoundManager.SoundList.ErrorSelect);

        string FailReasonStr = string.Empty;

        switch (Reason)
        {
            case FailReason.QuitToMenu:
                FailReasonStr = "Quit to menu";
                break;
            case FailReason.QuitToVehicleSelect:
                FailReasonStr = "Quit to vehicle selection";
                break;
            case FailReason.VehicleDestroyed:
                FailReasonStr = "You died! (Vehicle destroyed)";
                break;
            case FailReason.PlayerKilled:
                FailReasonStr = "You died!";
                break;
            case FailReason.OutOfTime:
                FailReasonStr = "Ran out of time to reach destination";
                break;
            case FailReason.RespawnedVehicle:
                FailReasonStr = "Player respawned vehicle";
                break;
            case FailReason.EscortTargetDestroyed:
                FailReasonStr = "Escorted vehicle was destroyed!";
                break;
        }

        if (!Silent)
            IngameMessageManager.Instance.ShowMessage("Job Failed!\n" + FailReasonStr, 5f, 1f, false);

        // Two failures in a row, with no completion between, switch the initial tutorial back on
        // and save that.
        MissionFailsInRow++;
        if (MissionFailsInRow >= 2)
        {
            GoogleAnalytics.Instance.LogEvent("Mission Fails In Row", MissionFailsInRow.ToString() + " Fails in a row");
            SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial = true;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        }

        GoogleAnalytics.Instance.LogEvent("Job Failed", "Job Type: " + ActiveMissionType.ToString(), "Job ID: " + LastPromptedMissionId + " Reason: " + Reason.ToString());
        GoogleAnalytics.Instance.LogEvent("Job Failed (Reasons)", "Reason: " + Reason.ToString(), "Job Type: " + ActiveMissionType.ToString() + " Job ID: " + LastPromptedMissionId);

        TotalJobsFailed++;
        SaveDataManager.Instance.PlayerAnalytics.TotalJobsFailed = TotalJobsFailed;
        // A player death ends the forced starter job, so the next prompt can be any job. Other
        // failures leave the starter forced.
        if (Reason == FailReason.PlayerKilled)
        {
            if (SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission)
                SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission = false;
        }
        else
        {
            // Timeouts and escort losses clean up at once. Other reasons leave enemies and
            // vehicles in place and do not call Cleanup here.
            switch (Reason)
            {
                case FailReason.EscortTargetDestroyed:
                case FailReason.OutOfTime:
                    OnMissionEndButtonPress();
                    break;
            }
        }
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        JobState = 7;
    }

    /// <summary>
    /// Ends the job as a success. It pays a reward that depends on the job type, shows a popup
    /// whose button runs OnMissionEndButtonPress, saves, and sets JobState 6. JobState is read for
    /// the bike reward before being overwritten.
    /// </summary>
    public void MissionComplete()
    {
        IsInMissionEndStage = true;
        SoundManager.Instance.PlaySound(SoundManager.SoundList.HighSelect);

        GoogleAnalytics.Instance.LogEvent("Job Complete", "Job Type: " + ActiveMissionType.ToString(), "Job ID: " + LastPromptedMissionId + " State: " + JobState);

        MissionFailsInRow = 0;

        TotalJobsCompleted++;
        SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted = TotalJobsCompleted;

        float Reward = 0f;
        switch (ActiveMissionType)
        {
            case MissionTypes.Escort_Car:
                // Escort pay drops from 2000 at no damage to 1000 at 1000 damage or more, then
                // grows 5% per completed job. Example: 500 damage on the 10th completion gives
                // 1500 * 1.5 = 2250.
                Reward = Mathf.Lerp(2000f, 1000, Mathf.Clamp01(EscortMissionData[ActiveMissionId].CarAnimation.AgentScript.DamageAmount / 1000f));
                Reward *= 1f + (TotalJobsCompleted * 0.05f);

                PlayerManager.Instance.AdjustPlayerCash(Mathf.RoundToInt(Reward));
                MessagePopupManager.Instance.ShowMessage("Mission Complete!", "Nice job! You successfully escorted the vehicle to its destination safely " +
                                              "and earned [b]" + Mathf.RoundToInt(Reward) + " money[/b] as a reward!", OnMissionEndButtonPress, 0.5f);
                break;
            case MissionTypes.CarChase_Bike:
                // Chase and shootout pay drop from 2000 to 1000 as TimeInMission reaches
                // CompletionBonusTime. Example: half the bonus time gives 1500 before the
                // job-count multiplier.
                Reward = Mathf.Lerp(2000f, 1000, TimeInMission / ChaseMissionData[ActiveMissionId].CompletionBonusTime);
                Reward *= 1f + (TotalJobsCompleted * 0.05f);

                // A bike chase pays in full only when it ended in state 3; any other ending halves
                // it.
                Reward = Reward * (JobState == 3 ? 1f : 0.5f);

                PlayerManager.Instance.AdjustPlayerCash(Mathf.RoundToInt(Reward));

                if (JobState == 3)
                    MessagePopupManager.Instance.ShowMessage("Mission Complete!", "Nice job! You arrested the dangerous " +
                                                  "driver and earned [b]" + Mathf.RoundToInt(Reward) + " money[/b] as a reward!", OnMissionEndButtonPress, 0.5f);
                else
                    MessagePopupManager.Instance.ShowMessage("Mission Complete!", "The rider was stopped.. however you also killed them! Your earnings have been cut by [FF5500]" + Mathf.RoundToInt(Reward) + "[-] so you earned [b]" + Mathf.RoundToInt(Reward) + " money[/b]. Next time use your handcuffs!", OnMissionEndButtonPress, 0.5f);
                break;
            case MissionTypes.CarChase_Car:
                Reward = Mathf.Lerp(2000f, 1000, TimeInMission / ChaseMissionData[ActiveMissionId].CompletionBonusTime);
                Reward *= 1f + (TotalJobsCompleted * 0.05f);

                PlayerManager.Instance.AdjustPlayerCash(Mathf.RoundToInt(Reward));
                MessagePopupManager.Instance.ShowMessage("Mission Complete!", "Nice job! You stopped the dangerous " +
                                              "driver and earned [b]" + Mathf.RoundToInt(Reward) + " money[/b] as a reward!", OnMissionEndButtonPress, 0.5f);
                break;
            case MissionTypes.Shootout_NoHostages:
            case MissionTypes.Shootout_Hostages:
                Reward = Mathf.Lerp(2000f, 1000, TimeInMission / MissionData[ActiveMissionId].CompletionBonusTime);
                Reward *= 1f + (TotalJobsCompleted * 0.05f);

                // RewardDecrease starts as the full reward and keeps only the amount removed, for
                // the popup text.
                float RewardDecrease = Reward;
                if(ActiveMissionCachedTotalHostages > 0)
                {
                    // Each killed hostage removes an equal share of up to half the reward.
                    // Example: 4 hostages with 1 killed multiplies by 1 - 0.25 * 0.5 = 0.875;
                    // killing all 4 gives 0.5.
                    Reward *= 1f - ((float)TotalHostagesKilledInActiveMission / ActiveMissionCachedTotalHostages * 0.5f);
                    RewardDecrease -= Reward;
                }

                PlayerManager.Instance.AdjustPlayerCash(Mathf.RoundToInt(Reward));

                // The popup text depends on whether there were hostages, none were killed, all
                // were killed, or some were killed.
                if (ActiveMissionCachedTotalHostages <= 0)
                    MessagePopupManager.Instance.ShowMessage("Mission Complete!", "Nice job! You've earned [b]" + Mathf.RoundToInt(Reward) + " money[/b] " +
                                                        "as a reward!", OnMissionEndButtonPress, 0.5f);
                else if (TotalHostagesKilledInActiveMission <= 0)
                    MessagePopupManager.Instance.ShowMessage("Mission Complete!", "You've earned [b]" + Mathf.RoundToInt(Reward) + " money[/b] " +
                                       "and " + (ActiveMissionCachedTotalHostages == 1 ? "the hostage was successfully rescued too!" : "all " + ActiveMissionCachedTotalHostages + " hostages were successfully rescued too!"), OnMissionEndButtonPress, 0.5f);
                else if (TotalHostagesKilledInActiveMission >= ActiveMissionCachedTotalHostages)
                    MessagePopupManager.Instance.ShowMessage("Mission Complete!", "You killed " + (ActiveMissionCachedTotalHostages > 1 ? "all " + ActiveMissionCachedTotalHostages + " hostages" : "the hostage")
                                        + "! Your earning have been cut by [FF5500]" + Mathf.RoundToInt(RewardDecrease) +
                                       "[-]. You've earned [b]" + Mathf.RoundToInt(Reward) + " money[/b] as a job completion reward!", OnMissionEndButtonPress, 0.5f);
                else
                    MessagePopupManager.Instance.ShowMessage("Mission Complete!", "You only managed to rescue " + (ActiveMissionCachedTotalHostages - TotalHostagesKilledInActiveMission) + " hostages out of "
                                       + ActiveMissionCachedTotalHostages + " and your earning have been cut by [FF5500]" + Mathf.RoundToInt(RewardDecrease) +
                                       "[-]. You've earned [b]" + Mathf.RoundToInt(Reward) + " money[/b] as a job completion reward!", OnMissionEndButtonPress, 0.5f);
                break;
        }

        // Any completion ends the forced starter job.
        if (SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission)
            SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission = false;

        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        // With the initial tutorial on, Update turns state 6 into the post-job tutorial; otherwise
        // state 6 stays until the player is back in a vehicle.
        JobState = 6;
    }

    /// <summary>
    /// Called from the end-of-job popup button and directly by some failures. It may show an
    /// interstitial ad if one is loaded and enough time has passed, then always cleans up.
    /// </summary>
    public void OnMissionEndButtonPress()
    {
        if (AdMob_Manager.Instance.IntIsReady)
        {
            if (GameManager.Instance.TimeSinceLastInterstitial >= GameManager.Instance.MinTimeBetweenInterstitials)
                AdMob_Manager.Instance.ShowInterstitial(true);
        }

        Cleanup();
    }

    /// <summary>
    /// Returns the world to free roam: clears job flags, hides the HUD, removes enemies, fades
    /// every mission music track, destroys spawned chase and escort vehicles, and spawns traffic
    /// again. JobState is left for Update to reset.
    /// </summary>
    public void Cleanup()
    {
        IsInMission = false;
        IsInMissionEndStage = false;
        IsMissionPrompted = false;
        IsMissionReady = false;
        SetMissionUIActive(false);

        EnemyCharacterManager.Instance.RemoveAllEnemies();

        SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MissionMusic_ShooterIntro);
        SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MissionMusic_ShooterMain);
        SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MissionMusic_Chase);
        SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MissionMusic_Escort);

        // Every chase and escort entry is checked, not just the active one, so any vehicle a job
        // spawned is removed. The bike animation object is destroyed separately as well.
        for (int i = 0; i < ChaseMissionData.Count; i++)
        {
            if (ChaseMissionData[i].SpawnedAIVehicle != null)
                DestroyWrapper.DestroyObj(ChaseMissionData[i].SpawnedAIVehicle);

            if (ChaseMissionData[i].BikeAnimation != null)
                DestroyWrapper.DestroyObj(ChaseMissionData[i].BikeAnimation.gameObject);
        }

        for (int i = 0; i < EscortMissionData.Count; i++)
        {
            if (EscortMissionData[i].SpawnedAIVehicle != null)
                DestroyWrapper.DestroyObj(EscortMissionData[i].SpawnedAIVehicle);
        }

        // Brings back ambient traffic, which escort and chase jobs removed when they were
        // accepted.
        GameManager.Instance.SpawnAITraffic();

        HideTutorials();
    }

    #region UI Related Functions
    /// <summary>
    /// Switches the arrow and brief panels together. Turning them off also hides all three status
    /// panels; turning them on leaves the status panels as they are.
    /// </summary>
    private void SetMissionUIActive(bool WantActive)
    {
        MissionArrowContainer.SetActive(WantActive);
        MissionBriefContainer.SetActive(WantActive);

        if(!WantActive)
        {
            SetMissionTimerUIActive(false);
            SetMissionRemainingStatsUIActive(false);
            SetMissionSuspectStatus(false);
        }
    }

    /// <summary>
    /// The timer, remaining-stats and suspect-status panels are exclusive: turning one on hides the
    /// other two, while turning one off touches only that panel.
    /// </summary>
    public void SetMissionTimerUIActive(bool WantActive)
    {
        MissionTimeContainer.SetActive(WantActive);
        if (WantActive)
        {
            MissionRemainingStats.SetActive(false);
            MissionSuspectStatusContainer.SetActive(false);
        }
    }

    public void SetMissionRemainingStatsUIActive(bool WantActive)
    {
        MissionRemainingStats.SetActive(WantActive);
        if (WantActive)
        {
            MissionTimeContainer.SetActive(false);
            MissionSuspectStatusContainer.SetActive(false);
        }
    }

    public void SetMissionSuspectStatus(bool WantActive)
    {
        MissionSuspectStatusContainer.SetActive(WantActive);
        if (WantActive)
        {
            MissionTimeContainer.SetActive(false);
            MissionRemainingStats.SetActive(false);
        }

    }
    #endregion UI Related Functions

    /// <summary>
    /// Formats seconds as two-digit minutes and seconds. Example: 125.7 gives 2 minutes and
    /// floor(5.7) = 5 seconds, which is "02:05".
    /// </summary>
    private string FormatTime(float InTime)
    {
        string Mins = Mathf.FloorToInt(InTime / 60f).ToString();
        string Secs = Mathf.FloorToInt(InTime % 60f).ToString();

        // Pads to at least two digits only, so 6000 seconds give "100:00", not a wrapped value.
        while (Mins.Length < 2)
            Mins = "0" + Mins;

        while (Secs.Length < 2)
            Secs = "0" + Secs;

        return Mins + ":" + Secs;
    }
    #endregion Mission Acceptance/Functionality
}
