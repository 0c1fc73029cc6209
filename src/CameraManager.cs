/*
 * Moves one main camera through a slow menu sweep, a vehicle chase view, a first-person vehicle
 * view and a walking view copied from the player. SetCameraMode records the mode and retunes
 * Unity's physics step and frame-time caps for the graphics tier, and UpdateFixedDeltaTime then
 * nudges the physics step once a second from the measured frame count. The chase view is built in
 * FixedUpdate by CalculateWantedPosition and CalculateWantedRotation, which carry last-call
 * history in shared fields. Manual zoom, height and angle input restarts a timer, and LateUpdate
 * counts it down before clearing the manual angle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityStandardAssets.ImageEffects;

public class CameraManager : MonoBehaviour
{
	public enum CameraMode
	{
		Menu,
		Cutscene,
		IngameDriving,
		IngameWalking
	}

	/// <summary>
	/// Set by the first Awake only; any later instance leaves it pointing at the first.
	/// </summary>
	public static CameraManager Instance;

	public Camera MainCamera;

	public Grayscale CCTVGrayscale;

	public int CameraAngle;

	/// <summary>
	/// Heading in degrees from Atan2(x, z) of ground velocity, so a velocity of (1, 0, 0) gives 90;
	/// it is kept unchanged while the target barely moves.
	/// </summary>
	private float LastTargetAngle;

	private bool IsHalfFOVMode;

	private Transform ActiveFollowTarget;

	public Transform SkyboxTransform;

	public float ManualZoomChange;

	public float ManualHeightChange;

	private float ManualAngleChange;

	/// <summary>
	/// Seconds left before the manual angle is dropped; while positive, CalculateWantedPosition
	/// adds ManualAngleChange to the target heading.
	/// </summary>
	private float ManualControlTimer;

	/// <summary>
	/// Captured in Awake and restored whenever Menu mode is entered; the menu sweep also keeps this
	/// pitch and roll.
	/// </summary>
	private Vector3 OriginalCameraPosition;

	private Quaternion OriginalCameraRotation;

	/// <summary>
	/// Menu yaw in degrees, swept back and forth between 38 and 220.
	/// </summary>
	private float CurMenuCamProgress;

	public UIPanel MainUIPanel;

	public UIPanel IngameUIPanel;

	public Camera MainUICamera;

	public UIWidget CrosshairWidget;

	public UILabel DebugTimescaleLabel;

	/// <summary>
	/// Physics step chosen by SetCameraMode before its Tier1 or fast-graphics override, and the
	/// floor that UpdateFixedDeltaTime shrinks back to.
	/// </summary>
	private float BaseFixedDeltaTime;

	/// <summary>
	/// Unscaled time and frame count gathered since the last adjustment; both reset once at least a
	/// second has passed.
	/// </summary>
	private float TimeSinceLastFDTUpdate;

	private int FramesSinceLastFDTUpdate;

	private Vector3 VelocityOverride;

	private bool UseVelocityOverride;

	/// <summary>
	/// Pitch bias kept between -1 and 0.3; it adds 10 degrees of pitch and 3 units of height per
	/// unit.
	/// </summary>
	private float LookChangePercent;

	private bool VeloFromTireSkid;

	/// <summary>
	/// Height adjustment and distance from the previous chase-camera call, eased toward their
	/// targets and seeded by SetCameraAngle.
	/// </summary>
	private float LastWantedHeightAdjustment;

	private float LastFPDistance;

	private Vector3 LastPosition = Vector3.zero;

	private Vector3 LastVelocity = Vector3.zero;

	private float ActiveFOVFull = 60f;

	public float WaitTimeForAutoControl = 5f;

	public float LerpSpeed = 10f;

	private bool IsMenuCamInc = true;

	public WaterDetectionHandler MainCameraWaterDetectionHandler
	{
		get;
		set;
	}

	public CameraMode CurrentCameraMode
	{
		get;
		set;
	}

	/// <summary>
	/// Runs before Start, so the original pose is stored before SetCameraMode(Menu) restores it.
	/// </summary>
	private void Awake()
	{
		Instance = (Instance == null ? this : Instance);
		MainCameraWaterDetectionHandler = MainCamera.GetComponent<WaterDetectionHandler>();
		OriginalCameraPosition = MainCamera.transform.position;
		OriginalCameraRotation = MainCamera.transform.rotation;
	}

	private void Start()
	{
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySound(SoundManager.SoundList.MenuMusic, 1f, 1f, hasLoop: true);
		}
		// The saved value is written by SetCameraAngle after clamping, so it is 0 or 1.
		if (PlayerPrefs.HasKey("CameraAngle"))
		{
			CameraAngle = PlayerPrefs.GetInt("CameraAngle");
		}
		SetQuality();
		SetCameraMode(CameraMode.Menu);
	}

	/// <summary>
	/// Tier1 leaves the quality level as it is; other tiers get level 0 in fast graphics mode and
	/// level 1 otherwise.
	/// </summary>
	private void SetQuality()
	{
		if (GameManager.Instance.ActiveGraphicsTier != GraphicsTier.Tier1)
		{
			QualitySettings.SetQualityLevel((!SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode) ? 1 : 0);
		}
	}

	public void ForceUpdateUI()
	{
		MainUIPanel.Refresh();
		MainUIPanel.RebuildAllDrawCalls();
		MainUIPanel.ResetAndUpdateAnchors();
		IngameUIPanel.ResetAndUpdateAnchors();
		// The panel is toggled 20 times and then returned to its earlier state, so an inactive
		// panel ends inactive.
		bool WasPanelActive = IngameUIPanel.cachedGameObject.activeSelf;
		for (int i = 0; i < 20; i++)
		{
			NGUITools.SetActive(IngameUIPanel.cachedGameObject, state: false);
			NGUITools.SetActive(IngameUIPanel.cachedGameObject, state: true);
		}
		if (!WasPanelActive)
		{
			NGUITools.SetActive(IngameUIPanel.cachedGameObject, state: false);
		}
	}

	public void SetCameraFarViewDistance(float WantedDistance)
	{
		MainCamera.farClipPlane = WantedDistance;
	}

	public void SetSkyboxScale(Vector3 WantedScale)
	{
		SkyboxTransform.localScale = WantedScale;
	}

	/// <summary>
	/// Only the part above 60 degrees is halved: a full FOV of 80 gives 70 in half mode and 80
	/// otherwise, while 60 gives 60 either way.
	/// </summary>
	public void UpdateFOV(bool UseHalfed)
	{
		float FOVExcess = ActiveFOVFull - 60f;
		IsHalfFOVMode = UseHalfed;
		MainCamera.fieldOfView = 60f + FOVExcess * ((!UseHalfed) ? 1f : 0.5f);
	}

	/// <summary>
	/// Reruns quality selection and mode setup for the current mode, so a changed FastGraphicsMode
	/// setting takes effect.
	/// </summary>
	public void RefreshCameraMode()
	{
		SetQuality();
		SetCameraMode(CurrentCameraMode);
	}

	/// <summary>
	/// Every call resets the near plane and full FOV, which undoes the first-person settings from
	/// SetCameraAngle until it is called again. Cutscene has no case, so it keeps the previous time
	/// settings.
	/// </summary>
	public void SetCameraMode(CameraMode RequestedMode)
	{
		CurrentCameraMode = RequestedMode;
		MainCamera.nearClipPlane = 0.1f;
		UpdateFOV(UseHalfed: false);
		bool IsFastGraphics = SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode;
		switch (RequestedMode)
		{
		case CameraMode.Menu:
			Time.fixedDeltaTime = 0.05f;
			Time.maximumDeltaTime = 0.1f;
			MainCamera.transform.position = OriginalCameraPosition;
			MainCamera.transform.rotation = OriginalCameraRotation;
			switch (GameManager.Instance.ActiveGraphicsTier)
			{
			case GraphicsTier.Tier1:
				CCTVGrayscale.enabled = false;
				break;
			case GraphicsTier.Tier2:
			case GraphicsTier.Tier3:
				CCTVGrayscale.enabled = !IsFastGraphics;
				break;
			}
			TrafficLaneManager.Instance.ClearMonitoredTransforms();
			TrafficLaneManager.Instance.AddMonitoredTransform(MainCamera.transform);
			if (SoundManager.Instance != null)
			{
				SoundManager.Instance.UnPauseSound(SoundManager.SoundList.MenuMusic);
				SoundManager.Instance.StopSound(SoundManager.SoundList.BirdAmbience);
			}
			break;
		case CameraMode.IngameWalking:
			switch (GameManager.Instance.ActiveGraphicsTier)
			{
			case GraphicsTier.Tier1:
				Time.fixedDeltaTime = 0.04f;
				Time.maximumDeltaTime = 0.05f;
				break;
			case GraphicsTier.Tier2:
			case GraphicsTier.Tier3:
				Time.fixedDeltaTime = 0.03f;
				Time.maximumDeltaTime = ((!IsFastGraphics) ? 0.1f : 0.075f);
				break;
			}
			CCTVGrayscale.enabled = false;
			TrafficLaneManager.Instance.RemoveMonitoredTransform(MainCamera.transform);
			if (SoundManager.Instance != null)
			{
				SoundManager.Instance.PauseSound(SoundManager.SoundList.MenuMusic);
				SoundManager.Instance.PlaySound(SoundManager.SoundList.BirdAmbience, 1f, 1f, hasLoop: true);
			}
			break;
		case CameraMode.IngameDriving:
			switch (GameManager.Instance.ActiveGraphicsTier)
			{
			case GraphicsTier.Tier1:
				Time.fixedDeltaTime = 0.03f;
				Time.maximumDeltaTime = ((!IsFastGraphics) ? 0.05f : 0.045f);
				break;
			default:
				Time.fixedDeltaTime = 0.02f;
				Time.maximumDeltaTime = ((!IsFastGraphics) ? 0.05f : 0.045f);
				break;
			}
			CCTVGrayscale.enabled = false;
			TrafficLaneManager.Instance.RemoveMonitoredTransform(MainCamera.transform);
			if (SoundManager.Instance != null)
			{
				SoundManager.Instance.PauseSound(SoundManager.SoundList.MenuMusic);
				SoundManager.Instance.PlaySound(SoundManager.SoundList.BirdAmbience, 1f, 1f, hasLoop: true);
			}
			break;
		}
		// The base is recorded before the override below, so on Tier1 driving the base is 0.03 but
		// the step starts at 0.04 and can later shrink toward 0.03.
		BaseFixedDeltaTime = Time.fixedDeltaTime;
		// Particles are capped at half the frame-time cap, for example 0.025 when the cap is 0.05.
		Time.maximumParticleDeltaTime = Time.maximumDeltaTime * 0.5f;
		if (GameManager.Instance.ActiveGraphicsTier == GraphicsTier.Tier1 || IsFastGraphics)
		{
			Time.fixedDeltaTime = 0.04f;
		}
	}

	private void UpdateFixedDeltaTime()
	{
		// While an interstitial was shown within the last 5 seconds, nothing is counted and the
		// counters hold their values.
		if (GameManager.Instance.TimeSinceLastInterstitial > 5f)
		{
			TimeSinceLastFDTUpdate += Time.unscaledDeltaTime;
			FramesSinceLastFDTUpdate++;
			if (TimeSinceLastFDTUpdate >= 1f)
			{
				float FixedStep = Time.fixedDeltaTime;
				int SlowFrameLimit = ((GameManager.Instance.ActiveGraphicsTier == GraphicsTier.Tier1) ? 25 : 35);
				int VerySlowFrameLimit = ((GameManager.Instance.ActiveGraphicsTier == GraphicsTier.Tier1) ? 20 : 25);
				int FastFrameLimit = ((GameManager.Instance.ActiveGraphicsTier == GraphicsTier.Tier1) ? 30 : 40);
				// Below SlowFrameLimit frames the physics step grows: by 0.0015 below
				// VerySlowFrameLimit, otherwise by 0.0005, and never above 0.04. At FastFrameLimit
				// frames or more it shrinks by 0.0005, down to BaseFixedDeltaTime. Between the two
				// limits it stays as it is. For example, on Tier2 20 frames adds 0.0015, 30 frames
				// adds 0.0005, and 45 frames subtracts 0.0005.
				if (FramesSinceLastFDTUpdate < SlowFrameLimit)
				{
					if (FramesSinceLastFDTUpdate < VerySlowFrameLimit)
					{
						if (FixedStep + 0.0015f <= 0.04f)
						{
							FixedStep += 0.0015f;
							Time.fixedDeltaTime = FixedStep;
						}
					}
					else if (FixedStep + 0.0005f <= 0.04f)
					{
						FixedStep += 0.0005f;
						Time.fixedDeltaTime = FixedStep;
					}
				}
				else if (FramesSinceLastFDTUpdate >= FastFrameLimit && FixedStep - 0.0005f >= BaseFixedDeltaTime)
				{
					FixedStep -= 0.0005f;
					Time.fixedDeltaTime = FixedStep;
				}
				if (SaveDataManager.Instance.PlayerAnalytics.DebugMode)
				{
					DebugTimescaleLabel.text = FixedStep.ToString("F3");
				}
				TimeSinceLastFDTUpdate = 0f;
				FramesSinceLastFDTUpdate = 0;
			}
		}
	}

	/// <summary>
	/// The chase view (angle 0) is placed in the physics step with a 1.5 unit upward offset, so
	/// ActiveFollowTarget must be set through SetFollowTarget before driving at that angle.
	/// </summary>
	private void FixedUpdate()
	{
		switch (CurrentCameraMode)
		{
		case CameraMode.IngameDriving:
			switch (CameraAngle)
			{
			case 0:
				MainCamera.transform.position = CalculateWantedPosition(MainCamera.transform, ActiveFollowTarget, new Vector3(0f, 1.5f, 0f));
				MainCamera.transform.rotation = CalculateWantedRotation(MainCamera.transform, ActiveFollowTarget, new Vector3(0f, 1.5f, 0f));
				break;
			}
			break;
		}
	}

	private void LateUpdate()
	{
		UpdateFixedDeltaTime();
		switch (CurrentCameraMode)
		{
		case CameraMode.Menu:
		{
			// Sweeps at 5 degrees per second of scaled time; after clamping, the direction flips
			// at 38 and at 220.
			float YawChange = ((!IsMenuCamInc) ? -Time.deltaTime : Time.deltaTime) * 5f;
			CurMenuCamProgress += YawChange;
			CurMenuCamProgress = Mathf.Clamp(CurMenuCamProgress, 38f, 220f);
			if (!IsMenuCamInc && CurMenuCamProgress <= 38f)
			{
				IsMenuCamInc = true;
			}
			else if (IsMenuCamInc && CurMenuCamProgress >= 220f)
			{
				IsMenuCamInc = false;
			}
			Quaternion WantedRotation = MainCamera.transform.localRotation;
			WantedRotation.eulerAngles = new Vector3(OriginalCameraRotation.eulerAngles.x, CurMenuCamProgress, OriginalCameraRotation.eulerAngles.z);
			// Eases toward the sweep angle instead of snapping, by a fraction of 5 times the frame
			// time.
			MainCamera.transform.localRotation = Quaternion.Lerp(MainCamera.transform.localRotation, WantedRotation, Time.deltaTime * 5f);
			break;
		}
		case CameraMode.IngameDriving:
			switch (CameraAngle)
			{
			case 0:
				break;
			case 1:
				// Position snaps to the vehicle's first-person point, while rotation eases at 8
				// times the frame time.
				MainCamera.transform.position = VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform.position;
				MainCamera.transform.rotation = Quaternion.Lerp(MainCamera.transform.rotation, VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform.rotation, 8f * Time.deltaTime);
				break;
			}
			break;
		case CameraMode.IngameWalking:
			MainCamera.transform.position = GameManager.Instance.Player.GetCameraPosition();
			MainCamera.transform.rotation = GameManager.Instance.Player.GetCameraRotation();
			break;
		}
		// Counts down in unscaled time; on expiry the reset passes no user flag, so zoom and
		// height stay and only the angle is cleared.
		if (ManualControlTimer > 0f)
		{
			ManualControlTimer -= Time.unscaledDeltaTime;
			if (ManualControlTimer <= 0f)
			{
				ResetManualCameraMovement();
			}
		}
	}

	/// <summary>
	/// Reads and updates LastPosition, LastTargetAngle, LastWantedHeightAdjustment and
	/// LastFPDistance, so it must run once per step for one target. Ground velocity is the per-call
	/// movement on the XZ plane.
	/// </summary>
	public Vector3 CalculateWantedPosition(Transform CameraTransform, Transform Target, Vector3 Offset)
	{
		Vector3 TargetGroundPosition = Target.position + Offset;
		TargetGroundPosition.y = 0f;
		Vector3 LastGroundPosition = LastPosition;
		LastGroundPosition.y = 0f;
		// Blend weight toward the override is 5 times the frame time for a plain override, 1 times
		// for a tire-skid override and 0 with none; at 0.02 seconds that is 0.1, 0.02 or 0.
		Vector3 GroundVelocity = Vector3.Lerp(TargetGroundPosition - LastGroundPosition, VelocityOverride, ((UseVelocityOverride && !VeloFromTireSkid) ? 5f : (UseVelocityOverride ? 1f : 0f)) * Time.unscaledDeltaTime);
		GroundVelocity.y = 0f;
		LastPosition = TargetGroundPosition;
		VehicleData ActiveVehicle = VehicleManager.Instance.GetActiveVehicle();
		// Small movements under 0.1 units keep the previous heading, so a stopped target does not
		// turn the camera.
		if (GroundVelocity.magnitude > 0.1f)
		{
			LastVelocity = GroundVelocity;
			LastTargetAngle = Mathf.Atan2(LastVelocity.x, LastVelocity.z) * Mathf.Rad2Deg;
		}
		float WantedHeight = Target.position.y + Offset.y;
		float HeightAdjustment = ManualHeightChange;
		switch (CameraAngle)
		{
		case 0:
			HeightAdjustment += ActiveVehicle.CameraHeightAdjustment;
			break;
		case 2:
			HeightAdjustment += 6.5f;
			break;
		case 3:
		case 4:
			HeightAdjustment += 9f;
			break;
		}
		if (CameraAngle == 0)
		{
			// At angle 0 the height moves 1 unit per second toward its target, or 20 while a
			// manual height change is held; for example, from a seeded 5 toward a vehicle value of
			// 3 at 0.02 seconds it goes to 4.98.
			HeightAdjustment = Mathf.MoveTowards(LastWantedHeightAdjustment, HeightAdjustment, ((ManualHeightChange == 0f) ? 1f : 20f) * Time.unscaledDeltaTime);
		}
		WantedHeight += HeightAdjustment;
		LastWantedHeightAdjustment = HeightAdjustment;
		float Yaw = CameraTransform.eulerAngles.y;
		// Yaw eases toward the heading plus any manual angle at 2 times the frame time, taking the
		// short way round the circle.
		Yaw = Mathf.LerpAngle(Yaw, LastTargetAngle + ((ManualControlTimer > 0f) ? ManualAngleChange : 0f), 2f * Time.unscaledDeltaTime);
		Quaternion YawRotation = Quaternion.Euler(0f, Yaw, 0f);
		float WantedDistance = ActiveVehicle.CameraDistance + ManualZoomChange;
		if (CameraAngle == 0)
		{
			WantedDistance = Mathf.MoveTowards(LastFPDistance, WantedDistance, ((ManualZoomChange == 0f) ? 1f : 20f) * Time.unscaledDeltaTime);
		}
		LastFPDistance = WantedDistance;
		Vector3 WantedPosition = Target.position;
		switch (CameraAngle)
		{
		case 0:
			WantedPosition += YawRotation * (Vector3.back * WantedDistance);
			break;
		case 2:
			// Angle 2 sits at a fixed 4.5 units left and 6.5 units behind the vehicle's
			// third-person transform and ignores the yaw.
			WantedPosition += -ActiveVehicle.Camera3rdPersonTransform.right * 4.5f + -ActiveVehicle.Camera3rdPersonTransform.forward * 6.5f;
			break;
		case 3:
		case 4:
			WantedPosition += YawRotation * (Vector3.back * 15f);
			break;
		}
		// The pitch bias raises the camera by 0.9 at 0.3 and lowers it by 3 at -1.
		WantedPosition.y = WantedHeight + LookChangePercent * 3f;
		return WantedPosition;
	}

	public Quaternion CalculateWantedRotation(Transform CameraTransform, Transform Target, Vector3 Offset)
	{
		float Yaw = CameraTransform.eulerAngles.y;
		// Aims at the target plus offset, and another 1.5 units up, or 0.75 at angle 2.
		Quaternion WantedRotation = Quaternion.LookRotation(Target.position + Offset + Vector3.up * ((CameraAngle == 2) ? 0.75f : 1.5f) - CameraTransform.position);
		float TargetPitch = Target.rotation.eulerAngles.x;
		// When the camera yaw is within 90 degrees of the target's heading the bias follows the
		// pitch directly; otherwise the two targets swap.
		float YawDifference = Mathf.Abs(Mathf.DeltaAngle(Target.rotation.eulerAngles.y, Yaw));
		float TiltStep = 2f * Time.unscaledDeltaTime;
		// The threshold is 15 degrees while the bias is zero and 5 once it is nonzero, so a tilt
		// must reach 15 to start the bias, which then holds until the pitch is back within 5
		// degrees of level.
		float TiltThreshold = ((LookChangePercent == 0f) ? 15f : 5f);
		if (YawDifference <= 90f)
		{
			if (TargetPitch >= TiltThreshold && TargetPitch <= 180f)
			{
				LookChangePercent = Mathf.MoveTowards(LookChangePercent, 0.3f, TiltStep);
			}
			else if (TargetPitch <= 360f - TiltThreshold && TargetPitch > 180f)
			{
				LookChangePercent = Mathf.MoveTowards(LookChangePercent, -1f, TiltStep);
			}
			else
			{
				LookChangePercent = Mathf.MoveTowards(LookChangePercent, 0f, TiltStep);
			}
		}
		else if (TargetPitch >= TiltThreshold && TargetPitch <= 180f)
		{
			LookChangePercent = Mathf.MoveTowards(LookChangePercent, -1f, TiltStep);
		}
		else if (TargetPitch <= 360f - TiltThreshold && TargetPitch > 180f)
		{
			LookChangePercent = Mathf.MoveTowards(LookChangePercent, 0.3f, TiltStep);
		}
		else
		{
			LookChangePercent = Mathf.MoveTowards(LookChangePercent, 0f, TiltStep);
		}
		// Adds 10 degrees of pitch per unit of bias: 3 at 0.3 and -10 at -1.
		WantedRotation *= Quaternion.Euler(new Vector3(LookChangePercent * 10f, 0f, 0f));
		return WantedRotation;
	}

	public void MoveAngleDelta(float Delta)
	{
		// Input is scaled by 2850 and the frame time and subtracted, and each call restarts the
		// timer at WaitTimeForAutoControl.
		ManualAngleChange -= Delta * 2850f * Time.deltaTime;
		ManualControlTimer = WaitTimeForAutoControl;
		OnManualCameraAction();
	}

	public void MoveZoomDelta(float Delta)
	{
		ManualZoomChange += Delta * 90f * Time.deltaTime;
		// Kept between -2 and 10, and added to the vehicle's CameraDistance.
		ManualZoomChange = Mathf.Clamp(ManualZoomChange, -2f, 10f);
		ManualControlTimer = WaitTimeForAutoControl;
		OnManualCameraAction();
	}

	public void MoveHeightDelta(float Delta)
	{
		ManualHeightChange -= Delta * 50f * Time.deltaTime;
		// Input is subtracted, and the result is kept between -2 and 5.
		ManualHeightChange = Mathf.Clamp(ManualHeightChange, -2f, 5f);
		ManualControlTimer = WaitTimeForAutoControl;
		OnManualCameraAction();
	}

	private void OnManualCameraAction()
	{
		// The hint is shown once, and the flag is saved at once so it stays set across sessions.
		if (!SaveDataManager.Instance.PlayerAnalytics.HasHadCameraDoubleTapHint)
		{
			IngameMessageManager.Instance.ShowMessage("Tip: You've manually rotated the camera, you can reset it by double tapping the screen!", 5f, 0.5f, autoHide: true);
			SaveDataManager.Instance.PlayerAnalytics.HasHadCameraDoubleTapHint = true;
			SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		}
	}

	/// <summary>
	/// The timer path passes false and clears only the angle; passing true also clears zoom and
	/// height.
	/// </summary>
	public void ResetManualCameraMovement(bool UserControlled = false)
	{
		ManualControlTimer = 0f;
		ManualAngleChange = 0f;
		if (UserControlled)
		{
			ManualZoomChange = 0f;
			ManualHeightChange = 0f;
		}
	}

	public void SeamlessTeleport(Vector3 Movement)
	{
		// Shifting LastPosition too keeps the next ground velocity from taking the jump as
		// movement and swinging the heading.
		LastPosition += Movement;
		MainCamera.transform.position += Movement;
	}

	/// <summary>
	/// Forces the vehicle's forward direction as the velocity for one frame plus 2 seconds, then
	/// releases it.
	/// </summary>
	public void SetInitialCamera(Transform VehicleTransform)
	{
		EnableOverrideVelocity(VehicleTransform.forward);
		StartCoroutine(WaitToDisableVelocityOverride());
	}

	private IEnumerator WaitToDisableVelocityOverride()
	{
		yield return null;
		yield return new WaitForSeconds(2f);
		DisableOverrideVelocity();
	}

	public void EnableOverrideVelocity(Vector3 WantedVelocity, bool TireSkid = false)
	{
		UseVelocityOverride = true;
		VelocityOverride = WantedVelocity;
		VeloFromTireSkid = TireSkid;
	}

	public void DisableOverrideVelocity(bool TireSkid = false)
	{
		// A tire-skid disable only cancels an override set as tire skid; a plain disable cancels
		// any override.
		if (!TireSkid || VeloFromTireSkid)
		{
			UseVelocityOverride = false;
		}
	}

	public void SetFollowTarget(Transform Target)
	{
		if (Target != null)
		{
			ActiveFollowTarget = Target;
			return;
		}
		// On null the previous target is kept and only an error is logged.
		Debug.LogError("Error camera target was null! Make sure the Camera 3rd Person Transform in the inspector of VehicleManager.cs has been set");
	}

	public void SetCameraAngle(int AngleID, bool IsUserSet = false)
	{
		// The requested angle is stored, and kept between 0 and 1. A NextCameraAngle call made
		// from 1 therefore wraps back to 0.
		CameraAngle = AngleID;
		if (CameraAngle < 0 || CameraAngle > 1)
		{
			CameraAngle = 0;
		}
		// Outside driving mode the angle is only stored; at angle 0 distance and height are seeded
		// at 9 and 5, and angle 1 uses a 0.01 near plane and the halved FOV.
		if (CurrentCameraMode == CameraMode.IngameDriving)
		{
			switch (CameraAngle)
			{
			case 0:
				MainCamera.nearClipPlane = 0.1f;
				UpdateFOV(UseHalfed: false);
				LastFPDistance = 9f;
				LastWantedHeightAdjustment = 5f;
				if (IsUserSet)
				{
					IngameMessageManager.Instance.ShowMessage("Full View Camera", 1f, 0.2f, autoHide: true);
				}
				break;
			case 1:
				MainCamera.nearClipPlane = 0.01f;
				UpdateFOV(UseHalfed: true);
				LastFPDistance = 9.5f;
				LastWantedHeightAdjustment = 0f;
				if (IsUserSet)
				{
					IngameMessageManager.Instance.ShowMessage("1st Person Camera", 1f, 0.2f, autoHide: true);
				}
				break;
			}
		}
		PlayerPrefs.SetInt("CameraAngle", CameraAngle);
	}

	public void NextCameraAngle()
	{
		CameraAngle++;
		SetCameraAngle(CameraAngle, IsUserSet: true);
	}
}
