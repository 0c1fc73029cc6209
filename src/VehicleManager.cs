/*
 * Runs the player's vehicles as a scene singleton; ActiveVehicleId indexes both Vehicles and
 * SaveDataManager.Instance.PlayerVehicleData, so both lists must share one order. Each in-game
 * Update advances the active vehicle's status (engine temperature and health, hydrolock, smoke,
 * fire, warning widgets), and about every ten frames it turns summed speed into miles, drains fuel
 * and checks grounding or walking distance. DamageVehicle maps a hit angle onto part damage that
 * UpdateVehicleDamageUI colours. Mesh deformation is queued, packed into bytes by a coroutine and
 * replayed by RestoreVehicleDamage on spawn. Purchase, repair, destruction and siren changes write
 * the same save records and mostly save at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Vehicle ids taken by the public methods are positions in Vehicles, and many of them index it
/// without a range check, so an id must be below Vehicles.Count.
/// </summary>
public class VehicleManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake only while still null, so the first instance to wake keeps it; later
    /// instances stay alive but are not reachable through it.
    /// </summary>
    public static VehicleManager Instance;

    // Stores all vehicles the player can select
    public List<VehicleData> Vehicles = new List<VehicleData>();

    /// <summary>
    /// Index into both Vehicles and the save records; GetActiveVehicle does no range check, so it
    /// must always be a valid index.
    /// </summary>
    public int ActiveVehicleId { get; set; }
    /// <summary>
    /// Miles across all sessions: loaded from the PlayerPrefs key in Start, written back by
    /// SaveDriveDistance and compared with each vehicle's MilageNeededToUse.
    /// </summary>
    public float TotalDriveDistance { get; set; }
    /// <summary>
    /// Grows by the same amount as TotalDriveDistance at each flush in Update, but this class never
    /// loads or saves it.
    /// </summary>
    public float TotalDriveDistanceSession { get; set; }
    /// <summary>
    /// Approximate seconds with no drivable wheel grounded, added in ten-frame steps; reaching 3
    /// shows the ResetVehicle button, and grounding resets it to 0.
    /// </summary>
    public float TotalTimeNotGrounded { get; set; }

    // UI
    public UILabel               IngameSpeedometerLabel;         // Vehicle Speedometer Label
    public UILabel               IngameTotalDriveDistanceLabel;  // Total distance driven label UI
    public UIWidget              IngameSpeedometerInnerBar;      // Inner bar of the speedometer representing vehicle speed
    public GameObject            AngryComment;                   // Angry comment that displays when the vehicle is at top speed for a certain amount of time
    public UILabel               AngryCommentLabel;              // Angry comment label
    public UISpriteAnimation     AngryCommentAnimation;          // Angry comment animation
    public VehicleStatusUIParts  VehicleStatusUI = new VehicleStatusUIParts(); // Vehicle status colour handlers
    public GameObject            RepairButtonWrench;             // Repair button wrench
    /// <summary>
    /// This button and WalkingReturnToVehicleSelectionButton are switched as a pair: the first
    /// while the active vehicle is intact, the second once it is destroyed.
    /// </summary>
    public GameObject            WalkingReturnToVehicleButton;
    public GameObject            WalkingReturnToVehicleSelectionButton;

    /// <summary>
    /// Start gives every vehicle's player model one randomly chosen entry, so the list needs at
    /// least one material or the indexer throws.
    /// </summary>
    public List<Material> PlayerSkinMaterials =
        new List<Material>(); // Player skin materials to use to set the player an random material 

    /// <summary>
    /// Seconds since the last warning beep; PlayWarningTone adds deltaTime on each call and beeps
    /// when this reaches 0.5.
    /// </summary>
    private float TimeSinceLastWarningTone;
    /// <summary>
    /// Seconds left before another cooldown-using hit counts; DamageVehicle sets it to 1 and Update
    /// counts it down to 0.
    /// </summary>
    private float DamageCooldown;
    private int   LastSpeed                    = -1;
    /// <summary>
    /// Seconds since the angry comment was last shown or hidden; starting at 20 lets the first
    /// collision show it at once.
    /// </summary>
    private float TimeSinceAngryOnScreen       = 20f;
    private string LastDriveDistance;
    /// <summary>
    /// Rigidbody state captured in each in-game FixedUpdate, so RestoreLastPlayerVelocities can put
    /// the vehicle back to the last physics step.
    /// </summary>
    private Vector3 LastVelocity,LastAngularVelocity,LastPosition;
    /// <summary>
    /// Sum of per-frame speeds in mph since the last flush; Update converts it to miles and zeroes
    /// it every ten frames.
    /// </summary>
    private float DriveDistanceSinceLastFlush;
    /// <summary>
    /// Update frame counter: even values refresh the speedometer, and reaching 10 runs the flush
    /// that updates distance, fuel, grounding and the angry comment timers.
    /// </summary>
    private int FramesSinceLastFlush;
    /// <summary>
    /// Remembers whether the walking player was within 5 units at the last check, so the
    /// ReturnVehicle tween group is toggled only when that changes.
    /// </summary>
    private bool IsNearVehicle;
    /// <summary>
    /// Counts seconds while the comment is shown and hides it at 5; IsAngryOnScreen blocks a new
    /// comment while one is up.
    /// </summary>
    private float AngryOnScreenTime;
    private bool IsAngryOnScreen;
    /// <summary>
    /// Vehicle id from the last purchase prompt; the confirm and cancel callbacks given to the
    /// popup take no arguments, so they read it from here.
    /// </summary>
    private int LastPromptedVehiclePurchaseId;

    /// <summary>
    /// Called once per frame while the engine burns; the accumulator makes the tone sound every
    /// half second instead of every frame. It needs the active vehicle's CarScript and
    /// SelfVehicleAudio to exist.
    /// </summary>
    public void PlayWarningTone()
    {
        TimeSinceLastWarningTone += Time.deltaTime;
        if (TimeSinceLastWarningTone >= 0.5f)
        {
            TimeSinceLastWarningTone = 0f;

            AudioSource WarningToneSound = GetActiveVehicle().CarScript.SelfVehicleAudio.WarningTone;
            if (WarningToneSound != null)
            {
                WarningToneSound.Play();
            }
        }
    }

    /// <summary>
    /// Picks the group of part widgets UpdateVehicleDamageUI recolours. Wheels belong to two
    /// groups, for example FLWheel to both Front and Left, so either refresh updates them.
    /// </summary>
    public enum DamageSections
    {
        Front,
        Left,
        Rear,
        Right
    };

    /// <summary>
    /// NextSiren and CycleNextSirenType step through these in the order None, Stinger, Wail, Yelp
    /// and back to None.
    /// </summary>
    public enum SirenTypes
    {
        None,
        Stinger,
        Wail,
        Yelp
    };

    /// <summary>
    /// Copies the active vehicle's stored part health into the colour of each status widget in one
    /// section. It only reads save data, so callers run it after changing a part value. Rear is the
    /// only section that refreshes LeftBumper, RightBumper, Exhaust and FuelTank.
    /// </summary>
    public void UpdateVehicleDamageUI(DamageSections Section)
    {
        // GetActiveVehicleSaveData returns null when no record exists for ActiveVehicleId, and the
        // member access on this line then throws.
        VehicleStatusData BikeDamage = GetActiveVehicleSaveData().VehicleDamage;
        switch (Section)
        {
            case DamageSections.Front:
                VehicleStatusUI.FrontBumper.color = CalculateDamageColour(BikeDamage.FrontBumper);
                VehicleStatusUI.Radiator.color    = CalculateDamageColour(BikeDamage.Radiator);
                VehicleStatusUI.Engine.color      = CalculateDamageColour(BikeDamage.Engine);
                VehicleStatusUI.FLWheel.color     = CalculateDamageColour(BikeDamage.FLWheel);
                VehicleStatusUI.FRWheel.color     = CalculateDamageColour(BikeDamage.FRWheel);

                break;

            case DamageSections.Left:
                VehicleStatusUI.FLWheel.color    = CalculateDamageColour(BikeDamage.FLWheel);
                VehicleStatusUI.LeftDoor.color   = CalculateDamageColour(BikeDamage.LeftDoor);
                VehicleStatusUI.RLWheel.color    = CalculateDamageColour(BikeDamage.RLWheel);
                break;

            case DamageSections.Rear:
                VehicleStatusUI.RLWheel.color     = CalculateDamageColour(BikeDamage.RLWheel);
                VehicleStatusUI.LeftBumper.color  = CalculateDamageColour(BikeDamage.LeftBumper);
                VehicleStatusUI.Exhaust.color     = CalculateDamageColour(BikeDamage.Exhaust);
                VehicleStatusUI.FuelTank.color    = CalculateDamageColour(BikeDamage.FuelTank);
                VehicleStatusUI.RightBumper.color = CalculateDamageColour(BikeDamage.RightBumper);
                VehicleStatusUI.RRWheel.color     = CalculateDamageColour(BikeDamage.RRWheel);
                break;

            case DamageSections.Right:
                VehicleStatusUI.FRWheel.color     = CalculateDamageColour(BikeDamage.FRWheel);
                VehicleStatusUI.RightDoor.color   = CalculateDamageColour(BikeDamage.RightDoor);
                VehicleStatusUI.RRWheel.color     = CalculateDamageColour(BikeDamage.RRWheel);
                break;
        }
    }

    /// <summary>
    /// Per-frame status step for the active vehicle, called from Update while in game. A destroyed
    /// vehicle is skipped entirely, so nothing here runs again until RepairVehicle clears
    /// IsDestroyed.
    /// </summary>
    private void UpdateVehicleStatus()
    {
        VehicleData  Vehicle    = GetActiveVehicle();
        VehicleStore SaveData   = GetActiveVehicleSaveData();
        VehicleStatusData Bike         = SaveData.VehicleDamage;

        // Vehicle radiators and engine details - --------------------

        if (SaveData.IsDestroyed)
            return;

        // Cooling: a fully working radiator removes 10 degrees per second, and any hydrolock
        // removes a further flat 0.5 on each frame.
        Bike.EngineTemperature -= Bike.Radiator * 10f * Time.deltaTime + (Bike.Hyrolock > 0f ? 0.5f : 0f);
        // Heating follows the share of top speed: Lerp clamps the ratio to 0..1, giving -7 per
        // second when stopped and +5 at top speed. With Radiator 1 the net at top speed is -5 per
        // second, so the engine only heats at full speed once Radiator drops below 0.5; at
        // Radiator 0.4 the net is 5 - 4 = +1 per second.
        Bike.EngineTemperature +=
            Mathf.Lerp(-7f, 5f, Vehicle.CarScript.GetSpeed() / Vehicle.CarScript.GetRawMaxSpeed()) * Time.deltaTime;
        // The 0..150 clamp bounds how far the engine can overheat, so cooling back under the 100
        // threshold takes at most 50 degrees.
        Bike.EngineTemperature = Mathf.Clamp(Bike.EngineTemperature, 0f, 150f);

        // Overheating costs engine health at 1/60 per second, so a full engine at 1 reaches 0
        // after a minute spent at 100 degrees or more.
        if (Bike.EngineTemperature >= 100f)
        {
            // One-time hint: the analytics flag is set and saved right away, so the tip does not
            // come back in later sessions.
            if (!SaveDataManager.Instance.PlayerAnalytics.HasHadEngineTemperatureHint)
            {
                IngameMessageManager.Instance.ShowMessage(
                    "Tip: [c]The engine is overheating![/c] The radiator is badly damaged and you've drove at full speed for a while! Stop the vehicle and let it cool down!",
                    7f, .5f, true);
                SaveDataManager.Instance.PlayerAnalytics.HasHadEngineTemperatureHint = true;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            }
            // The tween's enabled flag doubles as the warning state, so PlayForward starts the
            // flashing once instead of restarting it each frame.
            if (!VehicleStatusUI.TemperatureWarningTween.enabled)
            {
                VehicleStatusUI.TemperatureWarningTween.PlayForward();
            }
            Bike.Engine -= (Time.deltaTime / 60f);
            UpdateVehicleDamageUI(DamageSections.Front);
        }
        else
        {
            if (VehicleStatusUI.TemperatureWarningTween.enabled)
            {
                // Stopping the tween leaves the widget at whatever colour it had reached, so the
                // colour is set back to the dim idle white by hand. The engine, fuel and traction
                // warnings below follow the same pattern.
                VehicleStatusUI.TemperatureWarningTween.enabled = false;
                // Reset temperature warning colour
                VehicleStatusUI.TemperatureWarning.color = new Color(1f, 1f, 1f, 0.196f);
            }
        }

        // Below zero the engine loses another 1/30 per second on its own, so from 0 it reaches
        // -0.5 in 15 seconds even without overheating; -0.5 is where the explosion check below
        // fires.
        if (Bike.Engine <= 0f)
        {
            Bike.Engine -= (Time.deltaTime / 30f);
        }

        // Showing visual effects when damaged
        if (Vehicle.DamageSmoke != null && Bike.Engine <= .75f)
        {
            // Smoke grows as health falls: Engine 0.5 gives DamageAlpha 0.5, an emission rate of 1
            // per second and a colour halfway from white to grey; at 0 or below the rate is 2 and
            // the colour is fully grey.
            float DamageAlpha = Mathf.Clamp01(1f - Bike.Engine);
            Vehicle.DamageSmokeEmission.rateOverTime = new ParticleSystem.MinMaxCurve {constant = DamageAlpha * 2f};
            Vehicle.DamageSmokeMain.startColor       = new ParticleSystem.MinMaxGradient
            {
                color = Color.Lerp(Color.white, Color.gray, DamageAlpha)
            };
        }

        if (Vehicle.DamageFire != null && Bike.Engine <= 0f)
        {
            // FireAlpha runs from 0 at Engine 0 to 1 at Engine -0.5; at -0.25 it is 0.5, giving a
            // burning volume of 0.5 and 2.5 fire particles per second.
            float FireAlpha = Mathf.InverseLerp(0f, -.5f, Bike.Engine);

            // Fire burning noise
            if (Vehicle.CarScript.SelfVehicleAudio.BurningSound != null)
            {
                if (!Vehicle.CarScript.SelfVehicleAudio.BurningSound.isPlaying)
                {
                    Vehicle.CarScript.SelfVehicleAudio.BurningSound.Play();
                }

                Vehicle.CarScript.SelfVehicleAudio.BurningSound.volume = FireAlpha;
            }

            PlayWarningTone();

            Vehicle.DamageFireEmission.rateOverTime = new ParticleSystem.MinMaxCurve {constant = FireAlpha * 5f};
        }

        // Vehicle explodes
        if (Vehicle.DamageExplosion != null && Bike.Engine <= -.5f)
        {
            // OnVehicleDestroyed sets IsDestroyed, so the early return stops this method from the
            // next frame on; the remaining checks below still run for this frame. Without a
            // DamageExplosion object the vehicle is not destroyed here, however low Engine goes.
            OnVehicleDestroyed(Vehicle);
        }

        // Detect low engine status
        if (Bike.Engine <= 0f)
        {
            if (!VehicleStatusUI.EngineWarningTween.enabled)
            {
                VehicleStatusUI.EngineWarningTween.PlayForward();
            }
        }
        else
        {
            if (VehicleStatusUI.EngineWarningTween.enabled)
            {
                VehicleStatusUI.EngineWarningTween.enabled = false;
                // Reset engine warning colour
                VehicleStatusUI.EngineWarning.color = new Color(1f, 1f, 1f, 0.196f);
            }
        }

        // Detect Fuel running out!
        if (FuelManager.Instance.RemainingFuel <= .1f)
        {
            // Fuel at or below 0.1 flashes the fuel warning; the value belongs to FuelManager and
            // is only read here.
            if (!VehicleStatusUI.FuelWarningTween.enabled)
            {
                VehicleStatusUI.FuelWarningTween.PlayForward();
            }
        }
        else
        {
            if (VehicleStatusUI.FuelWarningTween.enabled)
            {
                VehicleStatusUI.FuelWarningTween.enabled = false;
                // Reset fuel warning colour
                VehicleStatusUI.FuelWarning.color = new Color(1f, 1f, 1f, 0.196f);
            }
        }

        // The traction warning passes 0.1 to IsTiresSkidding, while the camera override in Update
        // passes 0, so the two can disagree.
        if (Vehicle.CarScript.SelfVehicleTireEffects.IsTiresSkidding(0.1f))
        {
            if (!VehicleStatusUI.TractionControlWarningTween.enabled)
            {
                VehicleStatusUI.TractionControlWarningTween.PlayForward();
            }
        }
        else
        {
            if (VehicleStatusUI.TractionControlWarningTween.enabled)
            {
                VehicleStatusUI.TractionControlWarningTween.enabled = false;
                // Reset tracion warning colour
                VehicleStatusUI.TractionControlWarning.color = new Color(1f, 1f, 1f, 0.196f);
            }
        }

        // Show the repair button
        if (!PoliceMissionManager.Instance.IsInMission)
        {
            // The wrench appears at the same 0.75 engine level at which smoke starts, and it stays
            // hidden during police missions whatever the damage.
            if (Bike.Engine <= 0.75f)
            {
                if (!SaveDataManager.Instance.PlayerAnalytics.HasHadIngameRepairHint)
                {
                    IngameMessageManager.Instance.ShowMessage(
                        "Tip: [c]Your vehicle is badly damaged![/c] Quick repair by tapping the flashing wrench on the vehicle status! (Not available during missions!)",
                        7f, .5f, true);
                    SaveDataManager.Instance.PlayerAnalytics.HasHadIngameRepairHint = true;
                    SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                }

                if (!RepairButtonWrench.activeSelf)
                {
                    RepairButtonWrench.SetActive(true);
                }
            }
            else
            {
                if (RepairButtonWrench.activeSelf)
                {
                    RepairButtonWrench.SetActive(false);
                }
            }
        }
        else
        {
            if (RepairButtonWrench.activeSelf)
            {
                RepairButtonWrench.SetActive(false);
            }
        }

        // Hydrolocking calculations
        if (Bike.Hyrolock >= 1f)
        {
            // Full hydrolock destroys the vehicle with DoExplosion false, so there is no
            // explosion, no burnt material swap and no armor tip.
            IngameMessageManager.Instance.ShowMessage("Vehicle hydrolocked!\n[c]Engine destroyed by water![/c]", 3f, 0f,
                true);
            OnVehicleDestroyed(Vehicle, false);
        }
        else if (Bike.Hyrolock > 0f)
        {
            // Shown on every frame with a short duration, so the message stays up and tracks the
            // value; Hyrolock 0.63 reads as 63%.
            IngameMessageManager.Instance.ShowMessage(
                "Vehicle hydrolocking! (" + Mathf.RoundToInt(Bike.Hyrolock * 100) +
                "%)\n[c]Exit the water immediately![/c]", .5f, 0f, true);
            // Hydrolock drains at 0.25 per second and stops at 0, so a value of 1 would take 4
            // seconds to clear once HydrolockVehicle stops adding to it.
            Bike.Hyrolock = Bike.Hyrolock - Time.deltaTime * .25f <= 0f ? 0f : Bike.Hyrolock - Time.deltaTime * .25f;
        }

    }

    /// <summary>
    /// Adds water damage to the active vehicle, capped at 1; once it reaches 1, the next
    /// UpdateVehicleStatus destroys the vehicle.
    /// </summary>
    public void HydrolockVehicle(float Amount)
    {
        VehicleStatusData Bike = GetActiveVehicleSaveData().VehicleDamage;
        Bike.Hyrolock = Bike.Hyrolock + Amount >= 1f ? 1f : Bike.Hyrolock + Amount;
    }

    /// <summary>
    /// Applies a hit to the active vehicle's part values. Going by the parts each range damages,
    /// DamageAngle is in degrees with 0 at the front, about 90 on the right, 180 at the rear and
    /// 270 on the left. Parts are clamped to 0..1, but Engine is only lowered, so it can go
    /// negative and drive the fire and explosion logic in UpdateVehicleStatus.
    /// </summary>
    public void DamageVehicle(float DamageAngle, float DamageAmount, bool UseCooldown = false)
    {
        // Damage cooldown - Used for generic collisions
        if (UseCooldown)
        {
            // With UseCooldown, at most one such hit per second counts; hits without the flag are
            // never blocked and do not start the cooldown.
            if (DamageCooldown > 0f) return;
            DamageCooldown = 1f;
        }

        // DamageAmount is next divided by Strength times 1.5, so a Strength of 2 turns a hit of
        // 0.6 into 0.2.
        VehicleData  Vehicle  = GetActiveVehicle();
        VehicleStatusData Bike = GetActiveVehicleSaveData().VehicleDamage;

        // Adjust damage based on vehicle stats
        DamageAmount /= Vehicle.Strength * 1.5f;

        // --------------------------------- FRONT BUMPER DAMAGE -------------------------------------
        if (DamageAngle < 0f)
            DamageAngle += 360f;
        // Each check wraps only once, so angles from -360 to 720 end up in 0..360; for example,
        // -30 becomes 330, a front-left hit.
        if (DamageAngle > 360f)
            DamageAngle -= 360f;

        // Sector bounds: front covers 290..360 and 0..70, right 70..110, rear 110..250 and left
        // 250..290, with the boundary angles going to front or rear.
        if ((DamageAngle >= 290f && DamageAngle <= 360f) || (DamageAngle >= 0f && DamageAngle <= 70f))
        {
            // Every value here is read before the bumper is lowered at the end, so this hit is
            // shielded by the bumper as it was before it. An intact bumper (1) blocks all engine
            // and radiator damage; with FrontBumper 0.5, Radiator 0.5 and an amount of 0.35, the
            // engine loses 0.5 x 0.5 x 0.35 / 1.75 = 0.05.
            Bike.Engine -= ((1f - Bike.FrontBumper) * (1f - Bike.Radiator) * DamageAmount) / 1.75f;
            Bike.Radiator -= (1f - Bike.FrontBumper) * DamageAmount;
            // A wheel's share grows toward its side: at 325 degrees LeftLerp is 0.5, at 290 it is
            // 1, and at 0 or 360 both shares are 0, so no wheel is hurt.
            float LeftLerp = (DamageAngle >= 290f) ? Mathf.InverseLerp(360f, 290f, DamageAngle) : 0f;
            float RightLerp = (DamageAngle <= 70f) ? Mathf.InverseLerp(0f, 70f, DamageAngle) : 0f;
            // A full bumper halves wheel damage: the factor is 1 - 1/2 = 0.5, rising to 1 once the
            // bumper is gone.
            Bike.FLWheel   -= (1f - (Bike.FrontBumper / 2f)) * DamageAmount * LeftLerp;
            Bike.FRWheel   -= (1f - (Bike.FrontBumper / 2f)) * DamageAmount * RightLerp;
            Bike.FrontBumper -= DamageAmount;

            // Engine is not clamped, so repeated front hits can push it below 0.
            Bike.Radiator     = Mathf.Clamp01(Bike.Radiator);
            Bike.FLWheel      = Mathf.Clamp01(Bike.FLWheel);
            Bike.FRWheel      = Mathf.Clamp01(Bike.FRWheel);
            Bike.FrontBumper = Mathf.Clamp01(Bike.FrontBumper);
            UpdateVehicleDamageUI(DamageSections.Front);
        }
        // LEFT DAMAGE --------
        else if ((DamageAngle > 250f && DamageAngle < 290f))
        {
            // The wheel shares meet at 270, where neither wheel is hurt and only the door takes
            // damage; at 285 the front wheel gets 0.75 of the hit.
            float FrontWheelLerp = Mathf.InverseLerp(270f, 290f, DamageAngle);
            float RearWheelLerp  = Mathf.InverseLerp(270f, 250f, DamageAngle);
            Bike.FLWheel    -= (1f - (Bike.FrontBumper / 2f)) * DamageAmount * FrontWheelLerp;
            Bike.RLWheel    -= (1f - (Bike.LeftBumper    / 2f)) * DamageAmount * RearWheelLerp;
            Bike.LeftDoor   -= DamageAmount;

            // Damage beyond a part's zero spills into the engine: the negative remainders are
            // summed before clamping and then divided by 30. A door at 0.1 hit for 0.4 ends at
            // -0.3, costing the engine 0.01.
            float SideEngineDamage = 0f;
            if (Bike.FLWheel < 0f) SideEngineDamage += Mathf.Abs(Bike.FLWheel);
            if (Bike.RLWheel < 0f) SideEngineDamage += Mathf.Abs(Bike.RLWheel);
            if (Bike.LeftDoor < 0f) SideEngineDamage += Mathf.Abs(Bike.LeftDoor);

            Bike.FLWheel = Mathf.Clamp01(Bike.FLWheel);
            Bike.RLWheel = Mathf.Clamp01(Bike.RLWheel);
            Bike.LeftDoor = Mathf.Clamp01(Bike.LeftDoor);

            UpdateVehicleDamageUI(DamageSections.Left);

            if (SideEngineDamage > 0f)
            {
                Bike.Engine -= SideEngineDamage / 30f;
                UpdateVehicleDamageUI(DamageSections.Front);
            }
        }
        // REAR DAMAGE -----------
        else if (DamageAngle >= 110f && DamageAngle <= 250f)
        {
            // The fuel tank is measured against the exhaust before the exhaust is lowered at the
            // end, so an intact exhaust (1) shields it completely.
            Bike.FuelTank              -= (1f - Bike.Exhaust) * DamageAmount;
            // Bumper shares are 0 at the dead rear (180) and rise to 1 at 250 for the left bumper
            // and at 110 for the right.
            float LeftBumperLerp  = Mathf.InverseLerp(180f, 250f, DamageAngle);
            float RightBumperLerp = Mathf.InverseLerp(180f, 110f, DamageAngle);
            Bike.LeftBumper       -= DamageAmount * LeftBumperLerp;
            Bike.RightBumper      -= DamageAmount * RightBumperLerp;
            // The bumpers were already lowered above, so here the rear wheels are shielded by each
            // bumper as it stands after this hit.
            Bike.RLWheel          -= (1f - (Bike.LeftBumper  / 2f)) * DamageAmount * LeftBumperLerp;
            Bike.RRWheel          -= (1f - (Bike.RightBumper / 2f)) * DamageAmount * RightBumperLerp;
            // The exhaust takes the hit weighted by how central it is: at 180 both shares are 0,
            // so it takes twice the amount; at 250 or 110 the factor is 1.
            Bike.Exhaust          -= DamageAmount * ((1f - LeftBumperLerp) + (1f - RightBumperLerp));

            // The same spill rule as the left side applies, over all six rear parts.
            float SideEngineDamage = 0f;
            if (Bike.FuelTank   < 0f) SideEngineDamage += Mathf.Abs(Bike.FuelTank);
            if (Bike.LeftBumper < 0f) SideEngineDamage += Mathf.Abs(Bike.LeftBumper);
            if (Bike.RightBumper< 0f) SideEngineDamage += Mathf.Abs(Bike.RightBumper);
            if (Bike.RLWheel    < 0f) SideEngineDamage += Mathf.Abs(Bike.RLWheel);
            if (Bike.RRWheel    < 0f) SideEngineDamage += Mathf.Abs(Bike.RRWheel);
            if (Bike.Exhaust    < 0f) SideEngineDamage += Mathf.Abs(Bike.Exhaust);

            Bike.FuelTank   = Mathf.Clamp01(Bike.FuelTank);
            Bike.LeftBumper = Mathf.Clamp01(Bike.LeftBumper);
            Bike.RightBumper = Mathf.Clamp01(Bike.RightBumper);
            Bike.RLWheel    = Mathf.Clamp01(Bike.RLWheel);
            Bike.RRWheel    = Mathf.Clamp01(Bike.RRWheel);
            Bike.Exhaust    = Mathf.Clamp01(Bike.Exhaust);

            UpdateVehicleDamageUI(DamageSections.Rear);

            if (SideEngineDamage > 0f)
            {
                Bike.Engine -= SideEngineDamage / 30f;
                UpdateVehicleDamageUI(DamageSections.Front);
            }
        }
        // RIGHT DAMAGE ------
        else if (DamageAngle > 70f && DamageAngle < 110f)
        {
            // Mirror of the left case: the front wheel share is 1 at 70 and the rear share is 1 at
            // 110, both 0 at 90. The front wheel is shielded by FrontBumper and the rear wheel by
            // RightBumper.
            float FrontWheelLerp = Mathf.InverseLerp(90f, 70f, DamageAngle);
            float RearWheelLerp  = Mathf.InverseLerp(90f, 110f, DamageAngle);
            Bike.FRWheel    -= (1f - (Bike.FrontBumper / 2f)) * DamageAmount * FrontWheelLerp;
            Bike.RRWheel    -= (1f - (Bike.RightBumper / 2f)) * DamageAmount * RearWheelLerp;
            Bike.RightDoor  -= DamageAmount;

            float SideEngineDamage = 0f;
            if (Bike.FRWheel   < 0f) SideEngineDamage += Mathf.Abs(Bike.FRWheel);
            if (Bike.RRWheel   < 0f) SideEngineDamage += Mathf.Abs(Bike.RRWheel);
            if (Bike.RightDoor < 0f) SideEngineDamage += Mathf.Abs(Bike.RightDoor);

            Bike.FRWheel = Mathf.Clamp01(Bike.FRWheel);
            Bike.RRWheel = Mathf.Clamp01(Bike.RRWheel);
            Bike.RightDoor = Mathf.Clamp01(Bike.RightDoor);
            UpdateVehicleDamageUI(DamageSections.Right);
            if (SideEngineDamage > 0f)
            {
                Bike.Engine -= SideEngineDamage / 30f;
                UpdateVehicleDamageUI(DamageSections.Front);
            }
        }
    }

    /// <summary>
    /// Maps part health from 0 to 1 onto a widget colour whose red is always 1. With damage d = 1 -
    /// Health, Lerp(.25, 1.25, d) - .25 equals d, so green is just Health, while blue drops to 0 by
    /// 25% damage. Health 0.9 gives (1, 0.9, 0.6), 0.75 gives (1, 0.75, 0), and 0 gives pure red.
    /// </summary>
    private Color CalculateDamageColour(float HealthAmount)
    {
        float GreenColour = Mathf.Lerp(1f, 0f, Mathf.Lerp(.25f, 1.25f, 1f - HealthAmount) - .25f);
        float BlueColour  = Mathf.Lerp(1f, 0f, Mathf.InverseLerp(0f, .25f, 1f - HealthAmount));

        return new Color(1f, GreenColour, BlueColour);
    }

    void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    // Use this for initialization
    void Start()
    {
        // Reads the stored odometer, with 0 as the fallback when the key is absent.
        TotalDriveDistance = PlayerPrefs.GetFloat("DriveDistance", 0);

        // Random.Range with int bounds excludes the upper bound, so any index from 0 to Count-1
        // can be picked; the same material then goes to every vehicle.
        Material PlayerMaterial = PlayerSkinMaterials[Random.Range(0, PlayerSkinMaterials.Count)];
        for (int i = 0; i < Vehicles.Count; i++)
        {
            // Auto unlocking of vehicles
            if (!Vehicles[i].IsUnlocked && CanUseVehicle(i))
            {
                // Unlocks any vehicle the player may now use, such as a purchased one or any
                // vehicle on a premium build; the flag is not written to save data here.
                Vehicles[i].IsUnlocked = true;
            }

            if (PlayerMaterial != null && Vehicles[i].PlayerModelRenderer != null)
            {
                Vehicles[i].PlayerModelRenderer.material = PlayerMaterial;
            }
        }

        // Applies the last saved vehicle id without moving the vehicle or saving again;
        // SaveDataManager must already hold its records at this point.
        LoadSavedVehicleSelection();
    }

    /// <summary>
    /// Linear search for the first vehicle whose store product id matches; returns -1 when none
    /// does.
    /// </summary>
    public int GetVehicleIDFromProductID(string ProductID)
    {
        for (int i = 0; i < Vehicles.Count; i++)
        {
            if (Vehicles[i].InAppPurchaseProductId == ProductID)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Saves the odometer on quit; SaveDriveDistance itself skips a total of zero.
    /// </summary>
    void OnApplicationQuit()
    {
        SaveDriveDistance();
    }

    /// <summary>
    /// Runs on both pause and resume, because isPaused is not checked.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if (TotalDriveDistance > 0.0f)
            SaveDriveDistance();
    }

    /// <summary>
    /// Writes the odometer to PlayerPrefs, then saves the vehicle record, optionally
    /// asynchronously, and the analytics record. A total of 0 or less returns early, so in that
    /// case none of these records is saved.
    /// </summary>
    public void SaveDriveDistance(bool DoAsyncSave = false)
    {
        if (TotalDriveDistance <= 0.0f)
            return;

        PlayerPrefs.SetFloat("DriveDistance", TotalDriveDistance);
        PlayerPrefs.Save();

        if (DoAsyncSave)
        {
            SaveDataManager.Instance.SaveSingleAsync(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
        }
        else
        {
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
        }
        
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics); // Save play time
    }

    /// <summary>
    /// Speed arrives already formatted; Update passes whole mph such as "45", which shows as "45
    /// mph".
    /// </summary>
    public void UpdateSpeedLabel(string Speed)
    {
        if (IngameSpeedometerLabel == null) return;
        IngameSpeedometerLabel.text = Speed + " mph";
    }

    public void UpdateSpeedBar(float Speed, float MaxSpeed)
    {
        if (IngameSpeedometerInnerBar == null) return;
        // The bar's right edge is set as a fraction of its anchor target: 30 of 120 gives 0.25,
        // and speeds above the maximum stay at 1.
        IngameSpeedometerInnerBar.rightAnchor.Set(Mathf.Clamp01(Speed / MaxSpeed), 0f);
        IngameSpeedometerInnerBar.ResetAndUpdateAnchors();
    }

    public void UpdateDriveDistanceLabel(string Distance)
    {
        if (IngameTotalDriveDistanceLabel == null) return;
        // Update passes two decimals, so 12.3 miles shows as "12.30mi".
        IngameTotalDriveDistanceLabel.text = Distance + "mi";
    }
    
    /// <summary>
    /// Puts the active vehicle back to the state captured in the last in-game FixedUpdate and moves
    /// it one more frame along the saved velocity.
    /// </summary>
    public void RestoreLastPlayerVelocities()
    {
        var VehicleRigidbody = GetActiveVehicle().SelfRigidbody;
        VehicleRigidbody.velocity        = LastVelocity;
        VehicleRigidbody.angularVelocity = LastAngularVelocity;
        VehicleRigidbody.transform.position = LastPosition + (LastVelocity * Time.deltaTime);
    }

    /// <summary>
    /// Captures the active vehicle's physics state on every physics step while in game, for
    /// RestoreLastPlayerVelocities.
    /// </summary>
    void FixedUpdate()
    {
        if (ScreenManager.Instance.IsIngame())
        {
            var Vehicle = GetActiveVehicle();
            Rigidbody VehicleRigidbody = null;
            // The assignment is tested with Unity's object truth check, so a missing or destroyed
            // rigidbody skips the capture.
            if ((VehicleRigidbody = Vehicle.SelfRigidbody))
            {
                LastVelocity        = VehicleRigidbody.velocity;
                LastAngularVelocity = VehicleRigidbody.angularVelocity;
                LastPosition        = VehicleRigidbody.transform.position;
            }
        } 
    }

    /// <summary>
    /// Bit weights for FloatToByte and ByteToFloat; only the first seven entries are used, so a
    /// stored magnitude is built from 128 down to 2.
    /// </summary>
    private int[] BinaryMultiTable = {128, 64, 32, 16, 8, 4, 2, 1};
    /// <summary>
    /// Largest mesh displacement the byte encoding represents; bigger magnitudes saturate at this
    /// value.
    /// </summary>
    private float MaxValue = 5.0f;
    /// <summary>
    /// Vehicle whose mesh the bullet collider currently holds, or -1 when it holds none.
    /// </summary>
    private int BulletColliderVehicleId = -1;
    /// <summary>
    /// Set by SetBulletCollider; while true, Update copies the active vehicle's pose onto the
    /// collider every frame.
    /// </summary>
    private bool VehicleBulletColliderFollowVehicle = false;
    public MeshCollider VehicleBulletCollider = null;
    /// <summary>
    /// Parallel queues of vertex ids and their displacements waiting for AsyncRecordVehicleDamage;
    /// item i of one belongs to item i of the other.
    /// </summary>
    private List<int> PendingVertIds = new List<int>();
    private List<Vector3> PendingMeshDamage = new List<Vector3>();
    /// <summary>
    /// True while a record coroutine runs; AttemptRecordVehicleDamage starts a new one only when
    /// this is false, so batches do not overlap.
    /// </summary>
    private bool IsDamageCalculationRunning = false;
    private Coroutine DamageRoutine = null;

    // Update is called once per frame
    void Update()
    {
        // Outside the game screen nothing here runs, including the status step, the cooldown and
        // the frame counter.
        if (ScreenManager.Instance.IsIngame() == false)
            return;

        var Vehicle = GetActiveVehicle();
        // The collider is a separate object, so its position and rotation are copied from the
        // vehicle container each frame.
        if (VehicleBulletColliderFollowVehicle)
        {
            VehicleBulletCollider.transform.position = Vehicle.Container.transform.position;
            VehicleBulletCollider.transform.rotation = Vehicle.Container.transform.rotation;
        }

        UpdateVehicleStatus();

        // Counts the collision cooldown down to 0 without going negative.
        if (DamageCooldown > 0f) DamageCooldown = DamageCooldown - Time.deltaTime <= 0f ? 0f : DamageCooldown - Time.deltaTime;

        // In main menu
        if (GameManager.Instance.IsInVehicleMode == false)
        {
            // On foot, the proximity and destroyed checks run only when the counter reaches 10,
            // about every tenth frame.
            if (FramesSinceLastFlush >= 10)
            {
                if (GetActiveVehicleSaveData().IsDestroyed == false)
                {
                    // Within 5 units the ReturnVehicle group is switched on once; leaving that
                    // range switches it off once.
                    if (Vector3.Distance(PlayerHandler.Instance.GetPosition(), Vehicle.Container.transform.position) <= 5f)
                    {
                        // Player near vehicle, show return button
                        if (!IsNearVehicle)
                        {
                            if (!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
                            {
                                UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);
                            }

                            IsNearVehicle = true;
                        }
                    }
                    else
                    {
                        // Player far away from vehicle, hide return button
                        if (IsNearVehicle)
                        {
                            if (UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
                            {
                                UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", false);
                            }
                        }

                        IsNearVehicle = false;
                    }
                }
                else
                {
                    // Vehicle destroyed, show buttons
                    if (!UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
                    {
                        // A destroyed vehicle cannot be returned to, so the vehicle selection
                        // group is shown instead.
                        UITweenManager.Instance.SetTweenGroupActive("VehicleSelect", true);
                    }
                }

                FramesSinceLastFlush = 0;
            }
        }
        else
        {
            // Player currently riding in Bike

            // Prepare speed values for display
            float CurrentSpeed = Mathf.Abs(VehicleManager.Instance.GetSpeed());

            // Speed is taken as an absolute value, so driving backwards still counts toward
            // distance and the speedometer.
            if (Vehicle.CarScript != null)
            {
                // One speed sample per frame; the flush below turns this sum into miles.
                DriveDistanceSinceLastFlush += CurrentSpeed;

                // Any skid at threshold 0 hands the camera the vehicle's forward direction;
                // otherwise the override is released.
                if (Vehicle.CarScript.SelfVehicleTireEffects.IsTiresSkidding(0f))
                {
                    CameraManager.Instance.EnableOverrideVelocity(Vehicle.Camera3rdPersonTransform.forward, true);
                }
                else
                {
                    CameraManager.Instance.DisableOverrideVelocity(true);
                }

                // Every other frame, showing speed rounded to whole mph.
                if ((FramesSinceLastFlush % 2 == 0) && GameManager.Instance.IsInVehicleMode)
                {
                    float RawMaxSpeed = Vehicle.CarScript.GetRawMaxSpeed();
                    
                    UpdateSpeedLabel(CurrentSpeed.ToString("F0"));

                    UpdateSpeedBar(CurrentSpeed, RawMaxSpeed);
                }

                // Update in-game totals
                {
                    if (FramesSinceLastFlush >= 10)
                    {
                        // Summed mph samples times deltaTime over 3600 gives miles, assuming the
                        // frames were the same length. Ten frames at 60 mph and 0.02 s give 600 /
                        // 3600 x 0.02 = 0.00333 miles, which matches 60 mph for 0.2 s.
                        DriveDistanceSinceLastFlush = DriveDistanceSinceLastFlush / 60 / 60 * Time.deltaTime;


                        TotalDriveDistance += DriveDistanceSinceLastFlush;
                        TotalDriveDistanceSession += DriveDistanceSinceLastFlush;
                        // Per-vehicle mileage goes into that vehicle's save record, which the
                        // vehicle data save in SaveDriveDistance persists.
                        SaveDataManager.Instance.PlayerVehicleData[ActiveVehicleId].MilesDriven += DriveDistanceSinceLastFlush;

                        UpdateDriveDistanceLabel(TotalDriveDistance.ToString("F2"));

                        //if paid then check for gas
                        if (
                            GameManager.Instance.IsAndroidTVBuild == false &&
                            SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything == false &&
                            GameManager.Instance.IsPremiumBuild == false
                           )
                        { 
                            // Fuel drains only on non-Android-TV, non-premium builds for players
                            // who have bought nothing, by the miles of this flush.
                            FuelManager.Instance.DrainFuel(DriveDistanceSinceLastFlush);
                        }

                        // Get TimeNot On Screen - Used for resetting
                            if (!Vehicle.CarScript.IsAnyDrivableWheelsGrounded())
                            {
                                // deltaTime times the frame count stands in for the time since the
                                // last flush. After 3 seconds without a grounded drivable wheel
                                // the reset button shows, and the first time ever a hint appears
                                // as well.
                                TotalTimeNotGrounded += Time.deltaTime * FramesSinceLastFlush;
                                if (TotalTimeNotGrounded >= 3f)
                                {
                                    if (!UITweenManager.Instance.IsTweenGroupActive("ResetVehicle"))
                                    {
                                        UITweenManager.Instance.SetTweenGroupActive("ResetVehicle", true);
                                        if (!SaveDataManager.Instance.PlayerAnalytics.HasHadResetVehicleHint)
                                        {
                                            IngameMessageManager.Instance.ShowMessage(
                                                "Stuck? Tap the reset vehicle button to respawn!\n[c]Resetting will fail any active jobs!",
                                                4f, .5f, true);
                                            SaveDataManager.Instance.PlayerAnalytics.HasHadResetVehicleHint = true;
                                            SaveDataManager.Instance.SaveSingle(
                                                SaveDataManager.SaveDataTypes.SavedData_Analytics);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Touching ground resets the timer and hides the reset button, but
                                // only if the timer had been counting.
                                if (TotalTimeNotGrounded > 0f)
                                {
                                    TotalTimeNotGrounded = 0f;
                                    if (UITweenManager.Instance.IsTweenGroupActive("ResetVehicle"))
                                    {
                                        UITweenManager.Instance.SetTweenGroupActive("ResetVehicle", false);
                                    }
                                }
                            }

                        // Angry comment system
                        {
                            if (IsAngryOnScreen)
                            {
                                // The comment stays up about 5 seconds, measured in the same
                                // ten-frame steps; while none is shown, the time since the last
                                // one grows toward the 20 seconds PlayerCollisionRegistered needs.
                                AngryOnScreenTime += Time.deltaTime * FramesSinceLastFlush;
                                if (AngryOnScreenTime >= 5f)
                                {
                                    SetAngryComment(false);
                                }
                            }
                            else
                            {
                                TimeSinceAngryOnScreen += Time.deltaTime * FramesSinceLastFlush;
                            }
                        }

                        // Resetting here starts the next ten-frame window; the increment below
                        // makes its first frame count 1.
                        DriveDistanceSinceLastFlush = 0;
                        FramesSinceLastFlush        = 0;
                    }
                }
            }
        }

        // Runs on every in-game frame, in both walking and driving modes.
        FramesSinceLastFlush++;
    }

    /// <summary>
    /// Called on a collision: it shows the car hazard comment only if none is up and 20 seconds
    /// have passed since the last one was shown or hidden.
    /// </summary>
    public void PlayerCollisionRegistered()
    {
        if ((TimeSinceAngryOnScreen >= 20f) && !IsAngryOnScreen)
        {
            SetAngryComment(true, "[b]Alert![/b]\n[sup][c]Avoid hitting cars![/c][/sup]", "CarHazard_");
        }
    }

    /// <summary>
    /// Shows or hides the angry comment and resets both timers either way, so hiding it also
    /// restarts the 20-second gap. The label and animation prefix are set only when showing.
    /// </summary>
    public void SetAngryComment(bool WantActive, string CommentLabel = "", string SpriteAnimationNamePrefix = "")
    {
        IsAngryOnScreen = WantActive;
        AngryOnScreenTime = 0f;
        TimeSinceAngryOnScreen = 0f;

        if (WantActive)
        {
            AngryCommentLabel.text = CommentLabel;
            AngryCommentAnimation.namePrefix = SpriteAnimationNamePrefix;
            AngryCommentAnimation.Play();
        }

        AngryComment.SetActive(WantActive);
    }

    /// <summary>
    /// Vehicle 0 is always usable; any other vehicle needs a purchase record, the unlock-everything
    /// purchase or a premium build. For any id other than 0, the save record at that id must exist,
    /// because it is read first.
    /// </summary>
    public bool CanUseVehicle(int VehicleId)
    {
        return
            VehicleId == 0 ||
            SaveDataManager.Instance.PlayerVehicleData[VehicleId].VehiclePurchased == true ||
            SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything == true ||
            GameManager.Instance.IsPremiumBuild;
    }

    /// <summary>
    /// Does nothing for vehicles that are already usable. With enough cash it stores the id and
    /// opens a confirm popup; otherwise it shows the shortfall, so a price of 5,000 with 3,200 cash
    /// reads NEED 1,800 MORE.
    /// </summary>
    public void PromptPurchaseVehicle(int VehicleId)
    {
        if (CanUseVehicle(VehicleId) == false)
        {
            if(PlayerManager.Instance.GetPlayerCash() >= Vehicles[VehicleId].Price)
            {
                LastPromptedVehiclePurchaseId = VehicleId;

                MessagePopupManager.Instance.ShowMessage(
                    "Purchase vehicle?",
                    "Do you want to purchase the [b]" + Vehicles[VehicleId].BikeName + "[/b] for " +
                    Vehicles[VehicleId].Price.ToString("N0") + "?",
                    ConfirmPurchaseVehicle,
                    CancelPurchaseVehicle,
                    "Purchase Vehicle",
                    "Cancel",
                    0.5f);
            }
            else
            {
                MoreCoinsScreenManager.Instance.ShowMessage(
                    "[b]NOT ENOUGH MONEY TO PURCHASE[/b]\n" +
                    Vehicles[VehicleId].BikeName.ToUpperInvariant() + " [b][FFAA00](NEED " +
                    (Vehicles[VehicleId].Price - PlayerManager.Instance.GetPlayerCash()).ToString("N0") + " MORE)[-][/b]"
                    );
            }
        }
    }
    
    /// <summary>
    /// Popup callback for LastPromptedVehiclePurchaseId: it marks the vehicle unlocked and
    /// purchased, saves, and then charges the price. The cash check happened earlier, in
    /// PromptPurchaseVehicle.
    /// </summary>
    public void ConfirmPurchaseVehicle()
    {
        if (SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect == false)
        {
            SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect = true;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        }

        Vehicles[LastPromptedVehiclePurchaseId].IsUnlocked = true;
        SaveDataManager.Instance.PlayerVehicleData[LastPromptedVehiclePurchaseId].VehiclePurchased = true;
        // The unlock time is stored as whole seconds since GameManager.Instance.EpochStart,
        // truncated to int.
        SaveDataManager.Instance.PlayerVehicleData[LastPromptedVehiclePurchaseId].UnlockTimestamp = (int)(DateTime.UtcNow - GameManager.Instance.EpochStart).TotalSeconds;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);

        SoundManager.Instance.PlaySound(SoundManager.SoundList.BikeUnlock, 1f, 1f, false); // Play sound

        // Charge player
        PlayerManager.Instance.AdjustPlayerCash(-Vehicles[LastPromptedVehiclePurchaseId].Price);

        GoogleAnalytics.Instance.LogEvent("Vehicle Purchases", "Success", "Vehicle ID: " + LastPromptedVehiclePurchaseId, 0);
        GameManager.Instance.TotalBikesPurchased++;

        BikeSelectionHandler.Instance.ChangeSelection(0);
        BikeSelectionHandler.Instance.UpdateLockOverlays();
        MessagePopupManager.Instance.ShowMessage("Vehicle Purchase Successful!",
                                                 "Successfully purchased [b]" +
                                                 Vehicles[LastPromptedVehiclePurchaseId].BikeName + "[/b] for " +
                                                 Vehicles[LastPromptedVehiclePurchaseId].Price.ToString("N0") + "!");
    }

    /// <summary>
    /// Only logs the cancellation; LastPromptedVehiclePurchaseId stays as it was.
    /// </summary>
    public void CancelPurchaseVehicle()
    {
        GoogleAnalytics.Instance.LogEvent("Vehicle Purchases", "Cancelled", "Vehicle ID: " + LastPromptedVehiclePurchaseId, 0);
    }

    /// <summary>
    /// Builds the lock text. A usable vehicle reads as owned; otherwise the text shows the missing
    /// amount or the full price, depending on cash.
    /// </summary>
    public string GetLockedReason(int VehicleId)
    {
        string Output = string.Empty;
        if (CanUseVehicle(VehicleId) == false)
        {
            if (PlayerManager.Instance.GetPlayerCash() < Vehicles[VehicleId].Price)
            {
                Output = "You need [FFFF00]" + (Vehicles[VehicleId].Price - PlayerManager.Instance.GetPlayerCash()).ToString("N0") + "[-] more money to purchase this vehicle!";
            } else
            {
                Output = "Purchase this vehicle for [FFFF00]" + Vehicles[VehicleId].Price.ToString("N0") + " money[-] to drive it now!";
            }
        } else
        {
            Output = "You already own this vehicle!";
        }
        return Output;
    }

    /// <summary>
    /// Compares the lifetime odometer, not the session total.
    /// </summary>
    public bool HasEnoughMiles(int VehicleId)
    {
        return TotalDriveDistance >= Vehicles[VehicleId].MilageNeededToUse;
    }

    public bool HasEnoughJobs(int VehicleId)
    {
        return PoliceMissionManager.Instance.TotalJobsCompleted >= Vehicles[VehicleId].JobsNeededToUse;
    }

    /// <summary>
    /// True when the vehicle needs no pro status, or when the player has bought anything or is on a
    /// premium build.
    /// </summary>
    public bool HasNeededProStatus(int VehicleId)
    {
        return Vehicles[VehicleId].ProNeededToUse == false || (SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything || GameManager.Instance.IsPremiumBuild);
    }

    /// <summary>
    /// This and JobsNeededVehicle subtract without clamping, so a met requirement gives 0 or a
    /// negative number.
    /// </summary>
    public float MilesNeededVehicle(int VehicleId)
    {
        return Vehicles[VehicleId].MilageNeededToUse - TotalDriveDistance;
    }

    public int JobsNeededVehicle(int VehicleId)
    {
        return Vehicles[VehicleId].JobsNeededToUse - PoliceMissionManager.Instance.TotalJobsCompleted;
    }

    /// <summary>
    /// Restores the saved selection at startup without moving the vehicle or saving again the id it
    /// just read.
    /// </summary>
    public void LoadSavedVehicleSelection()
    {
        int LastId = SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID;

        OnVehicleChanged(LastId, false, false); 
    }

    /// <summary>
    /// Deactivates every vehicle container; SpawnVehicle calls this first so only one vehicle is
    /// active.
    /// </summary>
    public void HideAllVehicles()
    {
        for(int i = 0; i < Vehicles.Count; i++)
        {
            Vehicles[i].Container.SetActive(false);
        }
    }

    /// <summary>
    /// Places a vehicle (the active one when null) at a pose, caches its effect modules and
    /// original body materials, and hands it to traffic tracking and the camera.
    /// </summary>
    public void SpawnVehicle(VehicleData Vehicle, Vector3 Position, Quaternion Rotation)
    {
        HideAllVehicles();

        if(Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }

        // return to position
        Vehicle.SelfRigidbody.velocity        = Vector3.zero;
        Vehicle.SelfRigidbody.angularVelocity = Vector3.zero;
        // The body is kinematic with zeroed velocities while it is moved, and physics resumes
        // after activation with the velocities zeroed again, so the vehicle starts at rest.
        Vehicle.SelfRigidbody.isKinematic     = true;
        Vehicle.Container.transform.position  = Position;
        Vehicle.Container.transform.rotation  = Rotation;

        Vehicle.Container.SetActive(true);

        // Reset bike
        Vehicle.SelfRigidbody.isKinematic     = false;
        Vehicle.SelfRigidbody.velocity        = Vector3.zero;
        Vehicle.SelfRigidbody.angularVelocity = Vector3.zero;

        // Reset effects
        if (Vehicle.DamageSmoke != null)
        {
            // ParticleSystem module properties are struct handles onto the system; they are
            // fetched here, and UpdateVehicleStatus and RepairVehicle later set rates and colours
            // through them.
            Vehicle.DamageSmokeEmission = Vehicle.DamageSmoke.emission;
            Vehicle.DamageSmokeMain     = Vehicle.DamageSmoke.main;
        }

        if (Vehicle.DamageFire != null)
        {
            Vehicle.DamageFireEmission = Vehicle.DamageFire.emission;
        }

        // Cache the vehicle body materials
        if (Vehicle.VehicleBodyRenderer != null)
        {
            // Renderer.materials returns per-renderer instances. They are cached only the first
            // time, before any burnt materials are applied, so RepairVehicle can put them back.
            if (Vehicle.VehicleBodyMaterials == null || Vehicle.VehicleBodyMaterials.Count <= 0)
            {
                Vehicle.VehicleBodyMaterials = new List<Material>();
                for (int i = 0; i < Vehicle.VehicleBodyRenderer.materials.Length; i++)
                {
                    Vehicle.VehicleBodyMaterials.Add(Vehicle.VehicleBodyRenderer.materials[i]);
                }
            }
        }

        // Track vehicle
        TrafficLaneManager.Instance.AddMonitoredTransform(Vehicle.Container.transform);

        // Apply camera following
        CameraManager.Instance.SetFollowTarget(Vehicle.Camera3rdPersonTransform);
    }

    /// <summary>
    /// Marks the active vehicle destroyed and saves. With DoExplosion it also spawns the explosion,
    /// swaps every body material for the burnt one and shows the armor tip once. In vehicle mode it
    /// queues a hospital respawn, resets health, fails any mission and returns to bike select after
    /// a delay; on foot it swaps the return buttons.
    /// </summary>
    public void OnVehicleDestroyed(VehicleData ActiveVehicle, bool DoExplosion = true)
    {
        // Do the explosion!
        if (DoExplosion)
        {
            // The position comes from the active vehicle rather than from ActiveVehicle; the
            // callers in this class pass the active vehicle, so the two match.
            GameManager.Instance.DoExplosionAtPosition(GetActiveVehicle().Container.transform.position, ActiveVehicle.DamageExplosion, 15f, 5f, false, true, true, true, true);
        }

        // Setting IsDestroyed stops UpdateVehicleStatus from the next frame on and makes Update
        // show vehicle selection.
        GetActiveVehicleSaveData().IsDestroyed = true;

        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);

        // Body materials are swapped only once the originals are cached, so RepairVehicle can
        // restore them.
        if (DoExplosion && ActiveVehicle.VehicleBodyRenderer != null && ActiveVehicle.VehicleBodyMaterials.Count > 0)
        {
            Material[] Mats = new Material[ActiveVehicle.VehicleBodyRenderer.materials.Length];
            for (int j = 0; j < Mats.Length; j++)
            {
                Mats[j] = TrafficLaneManager.Instance.BurntMaterial;
            }
            ActiveVehicle.VehicleBodyRenderer.materials = Mats;
        }

        if (GameManager.Instance.IsInVehicleMode)
        {
            GameManager.Instance.RespawnHospitalNextPlay = true;
            FuelManager.Instance.ResetHealth();

            // A running mission fails and is cleaned up when the vehicle is destroyed.
            if(PoliceMissionManager.Instance.IsInMission)
            {
                PoliceMissionManager.Instance.MissionFailed(PoliceMissionManager.FailReason.VehicleDestroyed, true);
                PoliceMissionManager.Instance.Cleanup();
            }
        }

        if (DoExplosion)
        {
            if (!SaveDataManager.Instance.PlayerAnalytics.HasShownVehicleArmorTip)
            {
                IngameMessageManager.Instance.ShowMessage(
                    "Tip: Different vehicles have different armor ratings allowing them to take more damage!", 4f,
                    .5f, true);
                SaveDataManager.Instance.PlayerAnalytics.HasShownVehicleArmorTip = true;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            }
        }

        if (GameManager.Instance.IsInVehicleMode)
        {
            StartCoroutine(VehicleDestroyedMenuReturn());
        }
        else
        {
            WalkingReturnToVehicleButton.SetActive(false);
            WalkingReturnToVehicleSelectionButton.SetActive(true);
        }
    }

    /// <summary>
    /// Waits 6 seconds of scaled game time, then opens bike select with ReturnToGameFromBikeSelect
    /// cleared and pauses the game.
    /// </summary>
    private IEnumerator VehicleDestroyedMenuReturn()
    {
        yield return new WaitForSeconds(6f);
        GameManager.Instance.ReturnToGameFromBikeSelect = false;
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect, true);
        GameManager.Instance.SetPausedState(true);
    }

    /// <summary>
    /// Switches ActiveVehicleId after a range check against Vehicles. The siren is turned off
    /// first, while ActiveVehicleId still points at the old vehicle, and then the old container is
    /// hidden. With ChangePos the new vehicle spawns at the old pose and gets its saved mesh damage
    /// back. The UI then shows the new vehicle's damage and destroyed state.
    /// </summary>
    public void OnVehicleChanged(int NewVehicleId, bool ChangePos = true, bool UpdateSaveData = true)
    {
        SaveDriveDistance(true); // Always save the drive distance just to be safe

        // Kept so the old container can be hidden after ActiveVehicleId changes.
        int OldID = ActiveVehicleId;

        // Disable siren first - clean up
        ChangeSirenType(SirenTypes.None, false);

        if (Vehicles.Count > NewVehicleId)
        {
            ActiveVehicleId = NewVehicleId;
            
            // On the first call from Start, OldID is 0 by default, so vehicle 0's container is
            // hidden and, with ChangePos false, nothing is spawned.
            if (OldID >= 0)
            {
                // Setup overlay
                VehicleData Bike = GetActiveVehicle();
                VehicleData OldBike = Vehicles[OldID]; // Shouldn't be null since OldID is greater than zero.
                OldBike.Container.SetActive(false);
                if (ChangePos)
                {
                    SpawnVehicle(Bike, OldBike.Container.transform.position, OldBike.Container.transform.rotation);
                    RestoreVehicleDamage(NewVehicleId);
                }
            }

            // Saves the selected id plus the vehicle records; LoadSavedVehicleSelection passes
            // false because it just read that id.
            if (UpdateSaveData)
            {
                SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID = NewVehicleId;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
            }

            UpdateAllVehicleDamageUI();

            // An intact vehicle turns the walking return button on and hides selection; a
            // destroyed one does the reverse.
            if (GetActiveVehicleSaveData().IsDestroyed == false)
            {
                WalkingReturnToVehicleButton.SetActive(true);
                WalkingReturnToVehicleSelectionButton.SetActive(false);

                if (UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
                {
                    UITweenManager.Instance.SetTweenGroupActive("VehicleSelect", false);
                }
            }
            else
            {
                WalkingReturnToVehicleButton.SetActive(false);
                WalkingReturnToVehicleSelectionButton.SetActive(true);

                if (!UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
                {
                    UITweenManager.Instance.SetTweenGroupActive("VehicleSelect", true);
                }
            }
        } else
        {
            Debug.LogWarning("Selected player vehicle does not exist in the PlayerVehicles list!");
        }
    }

    /// <summary>
    /// Refreshes all four sections; wheels shared by two sections are simply set twice.
    /// </summary>
    public void UpdateAllVehicleDamageUI()
    {
        UpdateVehicleDamageUI(DamageSections.Front);
        UpdateVehicleDamageUI(DamageSections.Left);
        UpdateVehicleDamageUI(DamageSections.Rear);
        UpdateVehicleDamageUI(DamageSections.Right);
    }

    /// <summary>
    /// No range check: ActiveVehicleId must be a valid Vehicles index.
    /// </summary>
    public VehicleData GetActiveVehicle()
    {
        return Vehicles[ActiveVehicleId];
    }

    /// <summary>
    /// Returns null when SaveDataManager is missing or holds no record for ActiveVehicleId; many
    /// callers here use the result directly.
    /// </summary>
    public VehicleStore GetActiveVehicleSaveData()
    {
        if ((SaveDataManager.Instance != null) && (SaveDataManager.Instance.PlayerVehicleData.Count > ActiveVehicleId))
        {
            return SaveDataManager.Instance.PlayerVehicleData[ActiveVehicleId];
        }
        return null;
    }

    /// <summary>
    /// Steps the active vehicle's siren to the next mode with a notification; CycleNextSirenType
    /// follows the same order.
    /// </summary>
    public void NextSiren()
    {
        switch(GetActiveVehicle().ActiveSirenType)
        {
            case SirenTypes.Stinger:
                ChangeSirenType(SirenTypes.Wail);
            break;
            case SirenTypes.Wail:
                ChangeSirenType(SirenTypes.Yelp);
            break;
            case SirenTypes.Yelp:
                ChangeSirenType(SirenTypes.None);
            break;
            case SirenTypes.None:
                ChangeSirenType(SirenTypes.Stinger);
            break;
        }
    }

    public bool IsActiveVehicleSirenOn()
    {
        return (GetActiveVehicle().ActiveSirenType != SirenTypes.None);
    }

    /// <summary>
    /// A vehicle counts as having a siren only if its stinger source exists; the wail and yelp
    /// sources are not checked.
    /// </summary>
    public bool HasActiveVehicleGotSiren()
    {
        VehicleData Bike = GetActiveVehicle();
        return (Bike.CarScript.SelfVehicleAudio.StingerSiren != null);
    }

    public void CycleNextSirenType()
    {
        switch (GetActiveVehicle().ActiveSirenType)
        {
            case SirenTypes.None:
                ChangeSirenType(SirenTypes.Stinger);
            break;

            case SirenTypes.Stinger:
                ChangeSirenType(SirenTypes.Wail);
            break;

            case SirenTypes.Wail:
                ChangeSirenType(SirenTypes.Yelp);
            break;

            case SirenTypes.Yelp:
                ChangeSirenType(SirenTypes.None);
            break;
        }
    }

    /// <summary>
    /// Sets the active vehicle's siren mode, stops every siren source on every vehicle, then plays
    /// the chosen one and turns the siren lights on, or turns them off for None. A vehicle without
    /// a stinger source is forced to None.
    /// </summary>
    public void ChangeSirenType(SirenTypes Type, bool ShowNotification = true)
    {
        // disable all other siren
        VehicleData Vehicle         = GetActiveVehicle();

        if (HasActiveVehicleGotSiren() == false)
        {
            Type = SirenTypes.None; 
        }

        Vehicle.ActiveSirenType = Type;

        // The default only matters for Stinger, since None skips playback below.
        SoundManager.SoundList SirenToPlay = SoundManager.SoundList.SirenStinger;

        switch(Type)
        {
            case SirenTypes.Stinger:
                SirenToPlay = SoundManager.SoundList.SirenStinger;
                if (ShowNotification)
                {
                    IngameMessageManager.Instance.ShowMessage("Siren set to stinger mode", 1f, 0.5f, true);
                }
            break;

            case SirenTypes.Wail:
                SirenToPlay = SoundManager.SoundList.SirenWail;
                if (ShowNotification)
                {
                    IngameMessageManager.Instance.ShowMessage("Siren set to wail mode", 1f, 0.5f, true);
                }
            break;

            case SirenTypes.Yelp:
                SirenToPlay = SoundManager.SoundList.SirenYelp;
                if (ShowNotification)
                {
                    IngameMessageManager.Instance.ShowMessage("Siren set to yelp mode", 1f, 0.5f, true);
                }
            break;

            case SirenTypes.None:
                if (ShowNotification)
                {
                    IngameMessageManager.Instance.ShowMessage("Police siren disabled", 1f, 0.5f, true);
                }
            break;
        }

        // Clears the siren label whenever the mode changes.
        if (IngameLabelManager.Instance != null)
        {
            IngameLabelManager.Instance.UpdateLabel(IngameLabelManager.LabelType.Siren, string.Empty);
        }

        // Stops the sirens on all vehicles, not just the active one, so no other vehicle's siren
        // keeps playing after a switch.
        for (int i = 0; i < Vehicles.Count; i++)
        {
            if (Vehicles[i].CarScript != null)
            {
                VehicleHandler CurrentHandler = Vehicles[i].CarScript;
                if (CurrentHandler.SelfVehicleAudio != null)
                {
                    if (CurrentHandler.SelfVehicleAudio.StingerSiren != null)
                    {
                        CurrentHandler.SelfVehicleAudio.StingerSiren.Stop();
                    }

                    if (CurrentHandler.SelfVehicleAudio.WailSiren != null)
                    {
                        CurrentHandler.SelfVehicleAudio.WailSiren.Stop();
                    }

                    if (CurrentHandler.SelfVehicleAudio.YelpSiren != null)
                    {
                        CurrentHandler.SelfVehicleAudio.YelpSiren.Stop();
                    }
                }

            }
        }

        if (Type != SirenTypes.None)
        {
            switch (SirenToPlay)
            {
                case SoundManager.SoundList.SirenStinger:
                    if (Vehicle.CarScript.SelfVehicleAudio.StingerSiren != null)
                    {
                        Vehicle.CarScript.SelfVehicleAudio.StingerSiren.Play();
                        // The lights go on only when the chosen source exists; a missing wail or
                        // yelp source leaves the mode set with no sound and the lights unchanged.
                        Vehicle.Siren.SetSirenState(true);
                    }
                break;

                case SoundManager.SoundList.SirenWail:
                    if (Vehicle.CarScript.SelfVehicleAudio.WailSiren != null)
                    {
                        Vehicle.CarScript.SelfVehicleAudio.WailSiren.Play();
                        Vehicle.Siren.SetSirenState(true);
                    }
                break;

                case SoundManager.SoundList.SirenYelp:
                    if (Vehicle.CarScript.SelfVehicleAudio.YelpSiren != null)
                    {
                        Vehicle.CarScript.SelfVehicleAudio.YelpSiren.Play();
                        Vehicle.Siren.SetSirenState(true);
                    }
                break;
            }   
        } else
        {
            Vehicle.Siren.SetSirenState(false);
        }
    }

    /// <summary>
    /// Signed speed from the active vehicle's CarScript, or 0 without one; Update takes the
    /// absolute value.
    /// </summary>
    public float GetSpeed()
    {
        VehicleData Vehicle         = GetActiveVehicle();
        float       CurrentSpeed    = 0f;

        if (Vehicle.CarScript != null)
        {
            CurrentSpeed    = Vehicle.CarScript.GetSpeed();
        }

        return CurrentSpeed;
    }

    /// <summary>
    /// Resets the vehicle by cleaning up the level with the FlipVehicle reason and entering the
    /// game again; skipped when there is no CarScript.
    /// </summary>
    public void FlipVehicle()
    {
        VehicleData Vehicle = GetActiveVehicle();
        if (Vehicle.CarScript != null)
        {
            GameManager.Instance.CleanupLevel(GameManager.CleanupReason.FlipVehicle);
            GameManager.Instance.EnterGame();
        }
    }

    /// <summary>
    /// Parameterless overload for the in-game repair button, charging money.
    /// </summary>
    public void IngameRepairVehicle()
    {
        IngameRepairVehicle(true);
    }

    /// <summary>
    /// Repairs the active vehicle, refreshes the damage widgets and unpauses, then shows an
    /// interstitial when the minimum gap has passed and one is loaded.
    /// </summary>
    public void IngameRepairVehicle(bool ChargeMoney)
    {
        RepairVehicle(ActiveVehicleId, ChargeMoney);
        UpdateAllVehicleDamageUI();
        GameManager.Instance.SetPausedState(false);

        // Show an interstitial ad if enough time has passed
        if (GameManager.Instance.TimeSinceLastInterstitial >= GameManager.Instance.MinTimeBetweenInterstitials)
        {
            if (AdMob_Manager.Instance.IntIsReady)
            {
                AdMob_Manager.Instance.ShowInterstitial(true);
            }
        }
    }

    /// <summary>
    /// Repairs the vehicle highlighted on the selection screen with the default charge, then starts
    /// play.
    /// </summary>
    public void RepairSelectedVehicleAndPlay()
    {
        RepairVehicle(BikeSelectionHandler.Instance.ActiveSelectedID);
        GameManager.Instance.OnVehicleSelected();
    }

    /// <summary>
    /// Resets the part values, effects, materials, mesh damage, decals and fuel of the given
    /// vehicle. The cost is scaled by that vehicle's engine. If the player cannot afford it,
    /// the repair still happens with no charge.
    /// </summary>
    public void RepairVehicle(int VehicleId, bool ChargeMoney = true)
    {
        VehicleData Vehicle = Vehicles[VehicleId];

        if (ChargeMoney)
        {
            // Charge player depending on damage - Max discount is 50%
            int AdjustedCost = Mathf.RoundToInt((Vehicle.RepairCost) *
                                                Mathf.InverseLerp(1f, -.5f,
                                                                  SaveDataManager.Instance.PlayerVehicleData[VehicleId].VehicleDamage.Engine));
            // The cost scales with engine damage: InverseLerp(1, -0.5, Engine) is 0 at full health
            // and 1 at -0.5. With RepairCost 1000 and Engine 0.25 the factor is 0.5, so 500 is
            // charged.
            if (PlayerManager.Instance.GetPlayerCash() >= AdjustedCost)
            {
                PlayerManager.Instance.AdjustPlayerCash(-AdjustedCost);
            }
        }

        // Reset related effects
        if (Vehicle.DamageExplosion != null)
        {
            Vehicle.DamageExplosion.SetActive(false);
        }

        // Effect handles are reset only when VehicleBodyMaterials exists, which SpawnVehicle
        // creates for vehicles with a body renderer.
        if(Vehicle.VehicleBodyMaterials != null)
        { 
            if (Vehicle.DamageFire != null)
            {
                Vehicle.DamageFireEmission.rateOverTime = new ParticleSystem.MinMaxCurve {constant = 0f};
            }

            if (Vehicle.DamageSmoke != null)
            {
                Vehicle.DamageSmokeEmission.rateOverTime = new ParticleSystem.MinMaxCurve {constant = 0f};
                Vehicle.DamageSmokeMain.startColor       = new ParticleSystem.MinMaxGradient {color = Color.white};
            }
        }

        if (Vehicle.CarScript.SelfVehicleAudio.BurningSound != null)
        {
            Vehicle.CarScript.SelfVehicleAudio.BurningSound.Stop();
            Vehicle.CarScript.SelfVehicleAudio.BurningSound.volume = 0f;
        }

        // Restores the original material instances cached in SpawnVehicle, undoing the burnt swap
        // made in OnVehicleDestroyed.
        if (Vehicle.VehicleBodyRenderer != null && Vehicle.VehicleBodyMaterials != null && Vehicle.VehicleBodyMaterials.Count > 0)
        {
            Vehicle.VehicleBodyRenderer.materials = Vehicle.VehicleBodyMaterials.ToArray();
        }

        // Clear up save data
        VehicleStore State = SaveDataManager.Instance.PlayerVehicleData[VehicleId];
        State.IsDestroyed = false;
        // A new VehicleStatusData replaces the stored part values and mesh damage lists with that
        // type's defaults.
        State.VehicleDamage = new VehicleStatusData();

        if (Vehicle.CarScript != null)
        {
            Vehicle.CarScript.RepairVehicle();

            // Remove mesh damage; the fresh status above already holds none for another vehicle
            if (VehicleId == ActiveVehicleId)
            {
                ClearVehicleDamage();
            }
        }   

        // Removes bullet hole decals parented to the vehicle container.
        DecalManager.CleanupDecalsWithParent("BulletHole", Vehicle.Container.transform);

        FuelManager.Instance.ResetFuel(); // Refill the petrol of any damaged bike.

        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
    }

    /// <summary>
    /// Copies the active vehicle's body mesh into the shared bullet collider. The mesh is
    /// reassigned only when the active vehicle changes, or after a deactivation that cleared it.
    /// Deactivating also removes decals parented to the collider.
    /// </summary>
    public void SetBulletCollider(bool WantActive)
    {
        var Vehicle = GetActiveVehicle();

        // The mesh is swapped only when the collider holds a different vehicle. With
        // BulletColliderVehicleId -1 and vehicle 2 active, activating copies vehicle 2's mesh and
        // records 2; a later activation for vehicle 2 only re-places the collider.
        if (BulletColliderVehicleId != ActiveVehicleId)
        {
            // Activating needs a MeshFilter on the same object as the body renderer.
            VehicleBulletCollider.sharedMesh = WantActive ? Vehicle.VehicleBodyRenderer.GetComponent<MeshFilter>().sharedMesh : null;
            VehicleBulletColliderFollowVehicle = WantActive;
            BulletColliderVehicleId = WantActive ? ActiveVehicleId : -1;
        }

        if (WantActive)
        {
            VehicleBulletCollider.transform.position   = Vehicle.Container.transform.position;
            VehicleBulletCollider.transform.rotation   = Vehicle.Container.transform.rotation;
            // Scale is copied only here, since Update follows position and rotation alone.
            VehicleBulletCollider.transform.localScale = Vehicle.Container.transform.localScale;
        } else
        {
            DecalManager.CleanupDecalsWithParent(VehicleBulletCollider.transform);
        }
    }

    /// <summary>
    /// Queues vertex displacements and starts processing if idle; VertIds and MeshDamage must have
    /// the same length, paired by index.
    /// </summary>
    public void RecordVehicleDamage(List<int> VertIds, List<Vector3> MeshDamage)
    {
        PendingVertIds.AddRange(VertIds);
        PendingMeshDamage.AddRange(MeshDamage);
        AttemptRecordVehicleDamage();
    }

    private void AttemptRecordVehicleDamage()
    {
        if ((IsDamageCalculationRunning == false) && (PendingVertIds.Count > 0))
        {
            IsDamageCalculationRunning = true;
            // The coroutine receives the pending lists themselves, so items queued during a run
            // sit after the batch length it captured and are picked up by the next run.
            DamageRoutine = StartCoroutine(AsyncRecordVehicleDamage(PendingVertIds, PendingMeshDamage));
        }
    }

    /// <summary>
    /// Stops a running batch and drops everything queued, so nothing is written after the mesh
    /// records are cleared.
    /// </summary>
    private void ForceCancelVehicleDamageRecord()
    {
        if ((IsDamageCalculationRunning == true) && (DamageRoutine != null))
        {
            StopCoroutine(DamageRoutine);
            IsDamageCalculationRunning = false;
            PendingVertIds.Clear();
            PendingMeshDamage.Clear();
        }
    }

    /// <summary>
    /// Packs a displacement into one byte: bit 0 holds the sign and bits 1 to 7 a magnitude scaled
    /// to 0..254 of MaxValue. For 2.5, 254 x 2.5 / 5 = 127; the loop stores 64+32+16+8+4+2 = 126,
    /// because weight 1 has no bit, so odd values drop by one.
    /// </summary>
    private byte FloatToByte(float InFloat)
    {
        System.Collections.BitArray Bits = new System.Collections.BitArray(8);
        byte[] Result = new byte[1];
        // Mathf.Sign gives 1 for zero and for positive input, so 0 is stored as positive.
        Bits.Set(0, Mathf.Sign(InFloat) == 1.0f ? true : false);
        int ByteValue = Mathf.RoundToInt(254.0f * (Mathf.Abs(InFloat) / MaxValue));

        // Greedy fill from 128 down to 2: the stored weights sum to at most 254, so any input
        // above MaxValue saturates; 6.0 scales to 305 and keeps 254.
        for (int i = 1; i < 8; i++)
        {
            var BitOccupied = ByteValue >= BinaryMultiTable[i - 1];
            Bits.Set(i, BitOccupied);
            if (BitOccupied)
            {
                ByteValue -= BinaryMultiTable[i - 1];
            }
        }

        // BitArray.CopyTo puts index 0 in the lowest bit, so the byte holds this packed layout and
        // not the plain scaled value.
        Bits.CopyTo(Result, 0);
        return Result[0];
    }

    /// <summary>
    /// Inverse of FloatToByte: sums the weights of bits 1 to 7, scales the sum by MaxValue / 254
    /// and applies bit 0 as the sign. A sum of 126 decodes to 2.48; adjacent stored sums are 2
    /// apart, about 0.039 after decoding.
    /// </summary>
    private float ByteToFloat(byte InByte)
    {
        System.Collections.BitArray Bits = new System.Collections.BitArray(new byte[1] { InByte });
        int Value = 0;

        for(int i = 1; i < 8; i++)
        {
            Value += Bits.Get(i) ? BinaryMultiTable[i - 1] : 0;
        }

        var Result = (Value / 254.0f) * MaxValue;
        Result *= Bits.Get(0) ? 1.0f : -1.0f;

        return Result;
    }

    /// <summary>
    /// Writes one queued batch into the active vehicle's save record, a few hundred entries per
    /// frame. EVPMainMeshId maps a vertex id to a slot, and slot i indexes the parallel X, Y and Z
    /// byte lists; a new vertex gets the next slot and appends to all three lists, while a known
    /// one overwrites its slot.
    /// </summary>
    public IEnumerator AsyncRecordVehicleDamage(List<int> VertIds, List<Vector3> MeshDamage)
    {
        // Waits a frame before touching save data, so the batch is handled after the call that
        // queued it.
        yield return null;

        // Save data is read after that wait, so it belongs to whichever vehicle is active at that
        // point.
        var StatusData = GetActiveVehicleSaveData().VehicleDamage;
        // Slots are dense from 0, so the next free slot equals the current count.
        int CachedMeshIdCount = StatusData.EVPMainMeshId.Count;

        var VectorLength  = VertIds.Count;
        var CachedMainMeshDictionary = StatusData.EVPMainMeshId;
        var Key = -1;
        var CurMeshDamage = Vector3.zero;

        for (int i = 0; i < VectorLength; i++)
        {
            try
            {
                Key = GetKeyByVertId(CachedMainMeshDictionary, VertIds[i]);
                CurMeshDamage = MeshDamage[i];
                if (Key >= 0)
                {
                    StatusData.EVPMainMeshDamageX[Key] = FloatToByte(CurMeshDamage.x);
                    StatusData.EVPMainMeshDamageY[Key] = FloatToByte(CurMeshDamage.y);
                    StatusData.EVPMainMeshDamageZ[Key] = FloatToByte(CurMeshDamage.z);
                }
                else
                {
                    // Adding to the dictionary and to all three lists together keeps each slot
                    // index valid for every one of them.
                    CachedMainMeshDictionary.Add(VertIds[i], CachedMeshIdCount);
                    StatusData.EVPMainMeshDamageX.Add(FloatToByte(CurMeshDamage.x));
                    StatusData.EVPMainMeshDamageY.Add(FloatToByte(CurMeshDamage.y));
                    StatusData.EVPMainMeshDamageZ.Add(FloatToByte(CurMeshDamage.z));
                    CachedMeshIdCount++;
                }
            }
            catch (ArgumentOutOfRangeException e)
            {
                // An out-of-range index is only logged, and the loop moves on to the next entry.
                Debug.LogError("Argument out of range! " + e.Message);
            }

            // The test is true at i = 0 too, so a 1000-entry batch yields after entries 0, 300,
            // 600 and 900.
            if ((i % 300) == 0)
            {
                yield return null;
            }
        }

        // Removes only the entries this run handled; anything queued in the meantime remains.
        PendingVertIds.RemoveRange(0, VectorLength);
        PendingMeshDamage.RemoveRange(0, VectorLength);

        yield return null;

        // The flag is cleared before retrying, so a leftover queue can start a new run.
        IsDamageCalculationRunning = false;
        AttemptRecordVehicleDamage();
    }

    /// <summary>
    /// Slot for a vertex id, or -1 when the id has none.
    /// </summary>
    private int GetKeyByVertId(Dictionary<int, int> VertIds, int VertId)
    {
        if (VertIds.ContainsKey(VertId))
        {
            return VertIds[VertId];
        }
        return -1;
    }

    /// <summary>
    /// Inverts the vertex-to-slot map into an array indexed by slot, so {17: 0, 42: 1} becomes [17,
    /// 42]. CachedLength must equal the map's count, and the slots must cover 0 to count-1.
    /// </summary>
    private int[] DictionaryToArray(Dictionary<int, int> VertDictionary, int CachedLength)
    {
        var Output = new int[CachedLength];
        foreach(var KeyPair in VertDictionary)
        {
            Output[KeyPair.Value] = KeyPair.Key;
        }

        return Output;
    }

    /// <summary>
    /// Replays a vehicle's stored mesh damage: vertex ids from the inverted map and the decoded
    /// displacements, both ordered by slot, go to the vehicle's damage component. Nothing happens
    /// when there is no save record or no entries.
    /// </summary>
    public void RestoreVehicleDamage(int VehicleId)
    {
        if ((SaveDataManager.Instance != null) && (SaveDataManager.Instance.PlayerVehicleData.Count > VehicleId))
        {
            var StatusData          = SaveDataManager.Instance.PlayerVehicleData[VehicleId].VehicleDamage;
            int MainMeshVertCount   = StatusData.EVPMainMeshId.Count;

            if (MainMeshVertCount > 0)
            {
                var Vertices = DictionaryToArray(StatusData.EVPMainMeshId, MainMeshVertCount);
                var DamageRecord = new Vector3[MainMeshVertCount];

                for(int i = 0; i < MainMeshVertCount; i++)
                {
                    DamageRecord[i] = new Vector3(ByteToFloat(StatusData.EVPMainMeshDamageX[i]), ByteToFloat(StatusData.EVPMainMeshDamageY[i]), ByteToFloat(StatusData.EVPMainMeshDamageZ[i]));
                }

                // Requires that vehicle to have a CarScript with SelfVehicleDamage.
                Vehicles[VehicleId].CarScript.SelfVehicleDamage.RestoreDamage(Vertices, DamageRecord);
            }
        }
    }

    /// <summary>
    /// Wipes the active vehicle's mesh damage records and saves.
    /// </summary>
    public void ClearVehicleDamage()
    {
        // Cancels a running batch first, so it cannot refill the lists after they are cleared.
        ForceCancelVehicleDamageRecord();
        var StatusData = GetActiveVehicleSaveData().VehicleDamage;
        StatusData.EVPMainMeshId.Clear();
        StatusData.EVPMainMeshDamageX.Clear();
        StatusData.EVPMainMeshDamageY.Clear();
        StatusData.EVPMainMeshDamageZ.Clear();
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
    }

}
