/*
 * Drives the running game through taps, held presses and timed waits on the shared `S` and
 * `Scene`, then checks world behaviour: traffic keeping to lanes, the barrier, the car alarm,
 * props, culling, ragdoll copying, the sun secret, lights, labels, timed removal, tweens, loading
 * tips and material swaps by graphics tier. Small helpers build objects and poses for these tests.
 * `Spawn` configures components before they wake, `OffLane` measures a car's distance from its
 * lane, `BackUpAndDriveTurning` scripts a drive from the station, and `Skeleton` builds a bone
 * tree.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
	/// <summary>
	/// A prefab as the engine instantiates it: components added and fields set before it wakes.
	/// </summary>
	private static GameObject Spawn(string Name, Action<GameObject> Setup)
	{
		GameObject Go = new GameObject(Name);
		// Components added to an inactive object do not run Awake or OnEnable until it is
		// activated, so Setup's field values are in place when they do.
		Go.SetActive(false);
		Setup(Go);
		Go.SetActive(true);
		return Go;
	}

	/// <summary>
	/// How far the car stands from the nearest stretch of its lane.
	/// </summary>
	private static float OffLane(AICarHandler Car)
	{
		// An empty lane leaves the result at float.MaxValue.
		float Nearest = float.MaxValue;
		for (int i = 0; i < Car.Lane.childCount; i++)
		{
			// The lane's children are taken as a closed loop of waypoints, and the modulo joins
			// the last one back to the first.
			Vector3 From = Car.Lane.GetChild(i).position, To = Car.Lane.GetChild((i + 1) % Car.Lane.childCount).position;
			// T is the car's projection onto the segment, clamped to its ends. For example, From
			// (0,0,0), To (10,0,0) and a car at (4,0,3) give T 0.4, nearest point (4,0,0) and
			// distance 3.
			float T = Mathf.Clamp01(Vector3.Dot(Car.transform.position - From, To - From) / (To - From).sqrMagnitude);
			Nearest = Mathf.Min(Nearest, Vector3.Distance(Car.transform.position, From + (To - From) * T));
		}
		return Nearest;
	}

	[Fact]
	public void TrafficCarsStandOnTheirLanesAndDriveAlongThem()
	{
		S.Wait(1);
		// Only cars whose objects are active are checked.
		List<VehicleTrafficData> Near = S.Traffic.GetCarData().FindAll(Data => Data.CarHandler.gameObject.activeSelf);
		List<Vector3> Start = Near.ConvertAll(Data => Data.CarHandler.transform.position);
		Assert.NotEmpty(Near);
		Assert.All(Near, Data => Assert.True(OffLane(Data.CarHandler) < 0.01f));
		S.Wait(10);
		// Start holds positions in the same order as Near, so IndexOf pairs each car with its own
		// start. At least one car must have covered 40 m in the ten seconds.
		Assert.Contains(Near, Data => Vector3.Distance(Start[Near.IndexOf(Data)], Data.CarHandler.transform.position) > 40f);
		Assert.All(Near, Data => Assert.True(OffLane(Data.CarHandler) < 0.01f));
	}

	[Fact]
	public void BarrierOpensWhenThePlayerWalksWithinFifteenMetresAndClosesAfter()
	{
		EnterGame();
		S.Tap("ExitVehicle");
		Transform Arm = Scene.Find("BarrierArm").transform;
		AudioSource Motor = Scene.Find("Barrier").GetComponent<AudioSource>();
		S.Wait(1);
		Assert.False(Motor.isPlaying);
		S.Press("MoveForward", true);
		// Walking 1.5 s brings the walker within 15 m, and the motor sound marks the arm moving.
		S.Wait(1.5f);
		S.Press("MoveForward", false);
		Assert.True(Vector3.Distance(S.Walker.GetPosition(), Scene.Find("Barrier").transform.position) <= 15f);
		Assert.True(Motor.isPlaying);
		// Within a second the motor has stopped and the arm rests at -160 degrees on X.
		S.Wait(1);
		Assert.False(Motor.isPlaying);
		Assert.True(Quaternion.Angle(Quaternion.Euler(-160f, 0f, 0f), Arm.localRotation) < 0.5f);
		// Walking back for 3 s takes the walker out of range, and the arm returns to -90 degrees.
		S.Press("MoveBackward", true);
		S.Wait(3);
		S.Press("MoveBackward", false);
		S.Wait(1);
		Assert.True(Quaternion.Angle(Quaternion.Euler(-90f, 0f, 0f), Arm.localRotation) < 0.5f);
	}

	/// <summary>
	/// From the station: backs up for the given time, waits for the car to stop, then drives off
	/// turning on the given side.
	/// </summary>
	private void BackUpAndDriveTurning(float BackSeconds, string Turn)
	{
		// Holding Brake from standstill reverses the car, and the 6 s wait lets it come to rest
		// before the turn.
		S.Press("Brake", true);
		S.Wait(BackSeconds);
		S.Press("Brake", false);
		S.Wait(6);
		// The turn and the accelerator stay held, so callers release the turn themselves.
		S.Press(Turn, true);
		S.Press("Accelerator", true);
	}

	[Fact]
	public void CarAlarmRingsTenSecondsWithBlinkingHazardsWhenDrivenIntoAndIgnoresHitsWhileRinging()
	{
		EnterGame();
		CarAlarmOnCollision Alarm = Scene.Find("ParkedCar").GetComponent<CarAlarmOnCollision>();
		BackUpAndDriveTurning(1.5f, "RightTurn");
		// The hit falls between 2.1 and 2.3 s after driving off.
		S.Wait(2.1f);
		Assert.False(Alarm.AlarmAudio.isPlaying);
		S.Wait(0.2f);
		Assert.True(Alarm.AlarmAudio.isPlaying);
		Assert.True(Alarm.HazardsOn.activeSelf);
		// 0.3 s after the hit the hazards have switched from the on object to the off one, which
		// is the blink.
		S.Wait(0.3f);
		Assert.False(Alarm.HazardsOn.activeSelf);
		Assert.True(Alarm.HazardsOff.activeSelf);
		// Round the circle and through the parked car again, then away from it
		S.Wait(5f);
		S.Press("RightTurn", false);
		S.Wait(4f);
		// About 9.4 s after the alarm started, after a second hit, it still rings. A restart on
		// that hit would keep it ringing past the next check.
		Assert.True(Alarm.AlarmAudio.isPlaying);
		S.Wait(1f);
		// At about 10.5 s it has stopped, which fits a ten-second ring that the second hit did not
		// restart.
		Assert.False(Alarm.AlarmAudio.isPlaying);
		Assert.False(Alarm.HazardsOn.activeSelf);
	}

	[Fact]
	public void FrozenPropGoesDynamicWhenTheCarDrivesIntoItAndTheCarKeepsItsSpeed()
	{
		EnterGame();
		Rigidbody Crate = Scene.Find("Crate1").GetComponent<Rigidbody>();
		Rigidbody Car = S.Vehicles.GetActiveVehicle().SelfRigidbody;
		BackUpAndDriveTurning(0.7f, "LeftTurn");
		S.Wait(2.2f);
		Assert.True(Crate.isKinematic);
		float Speed = Car.velocity.magnitude;
		S.Wait(0.3f);
		Assert.False(Crate.isKinematic);
		// The accelerator is still held, so the car's speed after the hit must exceed its speed
		// just before it.
		Assert.True(Car.velocity.magnitude > Speed);
	}

	[Fact]
	public void EveryPropIsCulledFarFromTheCameraAndShownAgainNearIt()
	{
		EnterGame();
		S.Tap("ExitVehicle");
		GameObject[] Crates = { Scene.Find("Crate0"), Scene.Find("Crate1"), Scene.Find("Crate2") };
		S.Press("MoveForward", true);
		// Fifty seconds of walking away takes all three crates out of range, and the same time
		// walking back brings them into range again.
		S.Wait(50f);
		S.Press("MoveForward", false);
		Assert.All(Crates, Crate => Assert.False(Crate.activeSelf));
		S.Press("MoveBackward", true);
		S.Wait(50f);
		S.Press("MoveBackward", false);
		Assert.All(Crates, Crate => Assert.True(Crate.activeSelf));
	}

	[Fact]
	public void PickupsSpinAndAreHiddenFarFromTheCamera()
	{
		EnterGame();
		Transform Medipack = Scene.Find("Medipack").transform;
		Quaternion Start = Medipack.rotation;
		S.Wait(1f);
		Assert.NotEqual(Start, Medipack.rotation);
		Vector3 Place = Medipack.position;
		// Moving the pickup 300 m away for two frames is enough for it to be hidden, and moving it
		// back shows it again.
		Medipack.position = Place + Vector3.forward * 300f;
		S.Frames(2);
		Assert.False(Medipack.gameObject.activeSelf);
		Medipack.position = Place;
		S.Frames(2);
		Assert.True(Medipack.gameObject.activeSelf);
	}

	/// <summary>
	/// Hips with two arms, the left one with a hand: the bones with their parts, or bare.
	/// </summary>
	private static Transform[] Skeleton(bool WithParts)
	{
		string[] Names = { "Root", "Hips", "ArmL", "HandL", "ArmR" };
		// Each entry indexes Names: Hips hangs from Root, ArmL from Hips, HandL from ArmL, and
		// ArmR from Hips.
		int[] Parents = { -1, 0, 1, 2, 1 };
		Transform[] Bones = new Transform[Names.Length];
		for (int i = 0; i < Names.Length; i++)
		{
			Bones[i] = new GameObject(Names[i]).transform;
			// Root never gets parts. Hips gets a body and collider but no joint, so joints sit on
			// ArmL, HandL and ArmR.
			if (i > 0)
			{
				Bones[i].SetParent(Bones[Parents[i]]);
				if (WithParts)
				{
					Bones[i].gameObject.AddComponent<Rigidbody>();
					Bones[i].gameObject.AddComponent<CapsuleCollider>();
				}
			}
			if (i > 1 && WithParts)
			{
				Bones[i].gameObject.AddComponent<CharacterJoint>();
			}
		}
		return Bones;
	}

	[Fact]
	public void RagdollRebuiltOnAnotherModelJoinsEachBoneToItsParentAndKeepsItsOwnBoxes()
	{
		CopyPasteRagdoll From = Skeleton(true)[0].gameObject.AddComponent<CopyPasteRagdoll>();
		From.StoreRagdoll();
		// The target skeleton is bare, so every body and joint it ends with comes from the stored
		// ragdoll.
		Transform[] To = Skeleton(false);
		// A box the stored arm never had
		To[4].gameObject.AddComponent<BoxCollider>();
		CopyPasteRagdoll Paste = To[0].gameObject.AddComponent<CopyPasteRagdoll>();
		Paste.RagdollStorage = From.RagdollStorage;
		Paste.RebuildRagdoll();
		// Each rebuilt joint must connect to the target's own parent body: ArmR to Hips and HandL
		// to ArmL.
		Assert.Same(To[1].GetComponent<Rigidbody>(), To[4].GetComponent<CharacterJoint>().connectedBody);
		Assert.Same(To[2].GetComponent<Rigidbody>(), To[3].GetComponent<CharacterJoint>().connectedBody);
		// The stored capsule is added to ArmR even though that bone already had a box.
		Assert.NotNull(To[4].GetComponent<CapsuleCollider>());
	}

	[Fact]
	public void ShootingTheSunDimsItAndAtZeroItFallsWithTheSecretMessage()
	{
		EnterGame();
		S.Tap("ExitVehicle");
		GameObject Sun = Scene.Find("Sun");
		LensFlare Flare = Sun.GetComponent<LensFlare>();
		S.Walker.CameraTransform.LookAt(Sun.transform.position);
		S.Wait(0.5f);
		S.Tap("WeaponAttack");
		S.Wait(0.3f);
		// One shot dims the flare slightly, to between 0.9 and 1.
		Assert.True(Flare.brightness < 1f && Flare.brightness > 0.9f);
		// Up to 200 shots, 0.25 s apart, are fired until the flare switches off.
		for (int i = 0; i < 200 && Flare.enabled; i++)
		{
			S.Tap("WeaponAttack");
			S.Wait(0.25f);
		}
		Assert.False(Flare.enabled);
		Assert.Equal("Bouncy sun secret discovered!", S.Messages.MessageLabel.text);
		Assert.True(Sun.GetComponent<Rigidbody>().useGravity);
		S.Wait(3f);
		S.Tap("WeaponAttack");
		S.Wait(0.3f);
		// Three seconds after the sun falls, a further shot finds the message label hidden.
		Assert.False(S.Messages.MessageLabel.gameObject.activeSelf);
	}

	[Fact]
	public void StreetLightFlickersWithinItsRange()
	{
		Light Lamp = Scene.Find("StreetLight").GetComponent<Light>();
		HashSet<float> Seen = new HashSet<float>();
		for (int i = 0; i < 10; i++)
		{
			S.Frames(1);
			// Each of ten frames keeps the intensity within 0.5 to 1. More than five distinct
			// values shows it changes frame to frame.
			Assert.InRange(Lamp.intensity, 0.5f, 1f);
			Seen.Add(Lamp.intensity);
		}
		Assert.True(Seen.Count > 5);
	}

	[Fact]
	public void CctvLabelShowsTodaysDateAndTheCameraName()
	{
		string Text = Label("CCTVTime");
		// The format is a day/month/year date, four two-digit time fields, a newline, and the
		// camera name wrapped in colour tags.
		Assert.Matches(new Regex(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d:\d\d\n\[FFFF00\]CCTV CAM 04\[-\]$"), Text);
		Assert.StartsWith(DateTime.Now.ToString("dd'/'MM'/'yyyy", CultureInfo.InvariantCulture), Text);
		S.Wait(1.5f);
		// After 1.5 s the time part has moved on, so the text differs.
		Assert.NotEqual(Text, Label("CCTVTime"));
	}

	[Fact]
	public void SmokeGrenadeSmokesFromTwoToFortyTwoSecondsThenIsRemoved()
	{
		ParticleSystem Smoke = null;
		GameObject Grenade = Spawn("SmokeGrenade", Go =>
		{
			Smoke = Go.AddComponent<ParticleSystem>();
			ParticleSystem.EmissionModule Emission = Smoke.emission;
			// Emission starts off so the test can see the handler turn it on.
			Emission.enabled = false;
			Go.AddComponent<SmokeGrenadeHandler>().SmokeParticleSystem = Smoke;
		});
		S.Wait(1.9f);
		Assert.False(Smoke.emission.enabled);
		// Smoke starts between 1.9 and 2.1 s and has stopped by 42.1 s.
		S.Wait(0.2f);
		Assert.True(Smoke.emission.enabled);
		S.Wait(40f);
		Assert.False(Smoke.emission.enabled);
		Assert.True(Grenade != null);
		// The object outlives the emission by one particle lifetime. After that, Unity's
		// overloaded equality reports the destroyed object as null.
		S.Wait(Smoke.main.startLifetime.constant);
		Assert.True(Grenade == null);
	}

	[Fact]
	public void SelfDestructRemovesItsObjectAfterItsLifetime()
	{
		GameObject Spark = Spawn("Spark", Go => Go.AddComponent<SelfDestruct>().LiveTime = 0.5f);
		S.Wait(0.4f);
		Assert.True(Spark != null);
		// With LiveTime 0.5 the object exists at 0.4 s and is gone by 0.6 s.
		S.Wait(0.2f);
		Assert.True(Spark == null);
	}

	[Fact]
	public void TweenOnEnableReplaysItsTweenFromTheStartEachTimeItIsShown()
	{
		TweenColor Tween = null;
		GameObject Badge = Spawn("Badge", Go =>
		{
			Go.AddComponent<UISprite>();
			Tween = Go.AddComponent<TweenColor>();
			Tween.to = Color.red;
			// The tween starts disabled, so only TweenOnEnable can turn it on when the object
			// activates.
			Tween.enabled = false;
			Go.AddComponent<TweenOnEnable>();
		});
		UISprite Sprite = Badge.GetComponent<UISprite>();
		Assert.True(Tween.enabled);
		S.Wait(0.5f);
		// Midway, the green channel is moving from white's 1 toward red's 0.
		Assert.InRange(Sprite.color.g, 0.3f, 0.7f);
		S.Wait(0.6f);
		Assert.False(Tween.enabled);
		Assert.Equal(Color.red, Sprite.color);
		Badge.SetActive(false);
		// Reactivating restarts the tween, resetting the colour to white.
		Badge.SetActive(true);
		Assert.True(Tween.enabled);
		Assert.Equal(Color.white, Sprite.color);
	}

	[Fact]
	public void LoadingScreenShowsOneOfTheTipsWithItsIcon()
	{
		S.Tap("StartGameMap1");
		S.Tap("SelectBike");
		Assert.True(S.Screens.IsScreenActive(ScreenManager.ScreenType.Loading));
		string Tip = Label("TipLabel");
		string Icon = Scene.Find("TipIcon").GetComponent<UISprite>().spriteName;
		// The tip and icon are compared as a pair, so a tip shown with the wrong icon fails.
		Assert.True((Tip, Icon) == ("Accept jobs from the police radio to earn money!", "Radio") || (Tip, Icon) == ("Exit your vehicle to collect stolen gems!", "Gem"));
	}

	[Fact]
	public void HighTierDevicesSwapInTheReplacementMaterials()
	{
		Material Low = new Material(Shader.Find("Standard")) { name = "Low" };
		Material High = new Material(Shader.Find("Standard")) { name = "High" };
		Action<GameObject> Setup = Go =>
		{
			Go.AddComponent<MeshRenderer>().materials = new[] { Low };
			Go.AddComponent<SwitchMaterialForDeviceTier>().HighTierReplacementMaterials.Add(High);
		};
		// At the tier in effect when the test starts, the replacement material is swapped in.
		Assert.Same(High, Spawn("Road", Setup).GetComponent<MeshRenderer>().materials[0]);
		S.Game.ActiveGraphicsTier = UnityEngine.Rendering.GraphicsTier.Tier1;
		// After the tier is set to Tier1, a newly spawned object keeps its original material.
		Assert.Same(Low, Spawn("Road", Setup).GetComponent<MeshRenderer>().materials[0]);
	}
}
