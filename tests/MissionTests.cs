/*
 * Police missions are exercised end to end: offering, accepting, completing and failing them, with
 * the saved history and the traffic they change. EnterGameOffered rewrites the saved mission
 * history so that the debug prompt offers one chosen type, and Accept builds on it. DriveTo and
 * ShootAt stand in for driving and combat by placing the car or the walker directly and advancing
 * frames. Tests check the job state, brief labels, popups, rewards and saved counters, and several
 * call Restart to show that values were saved.
 */
using UnityEngine;
using Xunit;
using Types = PoliceMissionManager.MissionTypes;

public class MissionTests : GameTest
{
	private AnalyticsStore Saved
	{
		get { return S.Save.PlayerAnalytics; }
	}

	private bool PromptShown
	{
		get { return S.Missions.MissionPromptContainer.activeSelf; }
	}

	/// <summary>
	/// Debug mode on in the options, then into the game; with a saved history where only this type
	/// is unplayed and the starter job is done, the debug button offers that type.
	/// </summary>
	private void EnterGameOffered(Types Type)
	{
		// Only the starter type forces the starter mission, and then the loop below marks every
		// type as unplayed.
		Saved.ForceStarterMission = Type == Types.Shootout_NoHostages;
		for (int i = 0; i < Saved.MissionTypesPlayed.Count; i++)
		{
			// For any other type, every entry is marked played except the chosen one. For example,
			// choosing type 3 leaves only entry 3 false, so it is the only type left to offer.
			Saved.MissionTypesPlayed[i] = i != (int)Type && !Saved.ForceStarterMission;
		}
		// Debug mode is switched on before entering the game so the debug prompt button is
		// present.
		S.Tap("OptionsMenu");
		S.Tap("ToggleDebug");
		S.Tap("OptionsBack");
		EnterGame();
		S.Tap("DebugPromptMission");
	}

	private void Accept(Types Type)
	{
		EnterGameOffered(Type);
		// The offered type is checked before accepting, so a test fails at once if the saved
		// history did not steer the offer.
		Assert.Equal(Type, S.Missions.ActiveMissionType);
		S.Tap("AcceptMission");
	}

	/// <summary>
	/// The police car where the engine's physics would have driven it.
	/// </summary>
	private void DriveTo(Vector3 Position)
	{
		// Setting the position skips physics, and the two frames let the mission notice the
		// arrival.
		S.Vehicles.GetActiveVehicle().Container.transform.position = Position;
		S.Frames(2);
	}

	/// <summary>
	/// On foot, three metres south of the target and facing it, one tap of the attack button.
	/// </summary>
	private void ShootAt(Transform Target)
	{
		if (S.Game.IsInVehicleMode)
		{
			// Shooting is on foot, so the walker leaves the car first and waits half a second for
			// the exit.
			S.Tap("ExitVehicle");
			S.Wait(0.5f);
		}
		// The walker is placed three metres back along z from the target and turned to face it, so
		// one attack tap lands.
		Vector3 From = Target.position + new Vector3(0f, 0f, -3f);
		S.Walker.transform.position = From;
		S.Walker.transform.rotation = Quaternion.LookRotation(Target.position - From);
		S.Frames(1);
		S.Tap("WeaponAttack");
		S.Wait(0.3f);
	}

	private EnemyCharacterHandler Enemy(int Index)
	{
		return S.Enemies.CurrentActiveEnemies[Index].GetComponent<EnemyCharacterHandler>();
	}

	[Fact]
	public void Job28_RadioOffersStarterJobAfterThirtySecondsAndSavesHistory()
	{
		EnterGame();
		// The welcome message is shown about a second in. After 20 seconds there is still no
		// offer, and by 32 seconds the starter offer is up.
		S.Wait(1);
		Assert.Contains("Welcome to the streets officer!", Label("IngameMessage"));
		S.Wait(19);
		Assert.False(PromptShown);
		S.Wait(12);
		Assert.True(PromptShown);
		Assert.Equal("Shots fired!\nStop the armed suspect.", Label("MissionPromptLabel"));
		Assert.Equal(0, S.Missions.JobState);
		Restart();
		// The restart shows the offer was saved to history: slot 0 holds level 2 and the starter
		// type, and level 2 is flagged as prompted.
		Assert.Equal(2, Saved.LastLevelsPrompted[0]);
		Assert.Equal((int)Types.Shootout_NoHostages, Saved.LastMissionTypePrompted[0]);
		Assert.True(Saved.LevelsPrompted[2]);
		Assert.True(Saved.HasShownWelcomeMessage);
	}

	[Fact]
	public void Job28_NoOfferWhileWeaponPanelOpenOrVehicleDestroyed()
	{
		EnterGame();
		S.Wait(32);
		Assert.True(PromptShown);
		S.Tap("ExitVehicle");
		S.Tap("OpenWeaponSelection");
		S.Wait(10);
		Assert.False(PromptShown);
		// While the weapon panel is open no new offer is recorded, so the second history slot
		// stays -1.
		Assert.Equal(-1, Saved.LastLevelsPrompted[1]);
		S.Tap("CloseWeaponSelection");
		Assert.True(PromptShown);
		S.Tap("DeclineMission");

		// Heavy damage is applied frame by frame until the vehicle is destroyed, at most ten
		// times, so the assertion that follows decides the outcome.
		for (int i = 0; i < 10 && !S.Vehicles.GetActiveVehicleSaveData().IsDestroyed; i++)
		{
			S.Vehicles.DamageVehicle(0f, 500f);
			S.Frames(1);
		}
		Assert.True(S.Vehicles.GetActiveVehicleSaveData().IsDestroyed);
		// Even after 75 seconds in game with a destroyed vehicle, no offer appears.
		S.Wait(75);
		Assert.True(S.Screens.IsIngame());
		Assert.False(PromptShown);
		Assert.Equal(-1, Saved.LastLevelsPrompted[1]);
	}

	[Fact]
	public void Job28_PauseBringsBackTheOfferedJobAndOffersNoOther()
	{
		EnterGame();
		S.Wait(32);
		S.Tap("PauseGame");
		S.Tap("UnPauseGame");
		Assert.True(PromptShown);
		// Pausing brings back the same offer without recording another one.
		Assert.Equal(-1, Saved.LastLevelsPrompted[1]);
	}

	[Fact]
	public void Job29_AcceptSpawnsSuspectAndStartsTaskOnlyOnArrivalByCarDebugPromptRefusedDuringIt()
	{
		EnterGameOffered(Types.Shootout_NoHostages);
		Assert.True(PromptShown);
		// OnClick is sent directly so the interim brief can be read before the settle frames let
		// the mission finish starting.
		Scene.Find("AcceptMission").SendMessage("OnClick");
		Assert.Equal("Receiving task details..", Label("MissionBriefLabel"));
		S.Frames(Scene.SettleFrames);
		Assert.False(PromptShown);
		Assert.Equal(1, S.Missions.JobState);
		Assert.True(S.Missions.IsInMission);
		Assert.Single(S.Enemies.CurrentActiveEnemies);
		Assert.True(Saved.MissionTypesPlayed[(int)Types.Shootout_NoHostages]);
		Assert.Equal("Drive to the reported shootout!", Label("MissionBriefLabel"));
		// The suspect is 300 m away, the same distance used in the time-limit test.
		Assert.Equal("300.0m", Label("MissionDistance"));
		S.Tap("ExitVehicle");
		Assert.Equal(1, S.Missions.JobState);
		// Leaving the car does not advance the job; the brief asks the player to return to the
		// car.
		Assert.Equal("Get back in the police car!", Label("MissionBriefLabel"));

		S.Tap("DebugPromptMission");
		// During a mission the debug prompt shows a refusal popup instead of an offer.
		Assert.Equal("Already in a mission!", Label("PopupTitle"));
		Assert.False(PromptShown);
	}

	[Fact]
	public void Job29_DeclineHidesOfferAndNextComesSeventySecondsLater()
	{
		EnterGame();
		S.Wait(32);
		S.Tap("DeclineMission");
		Assert.False(PromptShown);
		Assert.Equal(-1, S.Missions.JobState);
		Assert.False(S.Missions.IsInMission);
		// After a decline there is no offer at 65 seconds but there is one by 71.
		S.Wait(65);
		Assert.False(PromptShown);
		S.Wait(6);
		Assert.True(PromptShown);
	}

	[Fact]
	public void Job30_ShootoutEnemyKilledByHitsCompletesWaveWithReward()
	{
		Accept(Types.Shootout_NoHostages);
		int Cash = S.Player.GetPlayerCash();
		// Arriving near the scene by car moves the job to state 2, and the wait lets the suspect
		// become active.
		DriveTo(new Vector3(0f, 0f, 285f));
		Assert.Equal(2, S.Missions.JobState);
		S.Wait(1);
		EnemyCharacterHandler Suspect = Enemy(0);
		Assert.True(Suspect.gameObject.activeSelf);
		ShootAt(Suspect.transform);
		// One hit leaves 25 health and no kill. The second hit kills and completes the wave.
		Assert.Equal(25, Suspect.Data.Health);
		Assert.Equal(0, S.Missions.TotalEnemiesKilledInActiveMission);
		ShootAt(Suspect.transform);
		Assert.False(Suspect.Data.IsAlive);
		Assert.Equal(1, S.Missions.TotalEnemiesKilledInActiveMission);
		Assert.Equal("Mission Complete!", Label("PopupTitle"));
		// The reward falls linearly from 2000 to 1000 over 180 seconds, then gains 5%. For
		// example, at 90 seconds it is 1500 × 1.05 = 1575.
		int Reward = Mathf.RoundToInt(Mathf.Lerp(2000f, 1000f, S.Missions.TimeInMission / 180f) * 1.05f);
		Assert.Equal("Nice job! You've earned [b]" + Reward + " money[/b] as a reward!", Label("PopupBody"));
		Assert.Equal(Cash + Reward, S.Player.GetPlayerCash());
	}

	[Fact]
	public void Job30_HostageKilledAddsPenaltyAndHalvesItsShare()
	{
		Accept(Types.Shootout_Hostages);
		DriveTo(new Vector3(-290f, 0f, 0f));
		Assert.Equal(2, S.Missions.JobState);
		EnemyCharacterHandler Hostage = Enemy(1);
		Assert.True(Hostage.Data.IsHostage);
		ShootAt(Hostage.transform);
		Assert.False(Hostage.Data.IsAlive);
		// A hostage kill adds a penalty message, counts the kill and does not end the mission.
		Assert.Contains("Job penalty added!", S.Vehicles.AngryCommentLabel.text);
		Assert.Equal(1, S.Missions.TotalHostagesKilledInActiveMission);
		Assert.False(S.Popup.Container.activeSelf);

		ShootAt(Enemy(0).transform);
		ShootAt(Enemy(0).transform);
		Assert.Equal("Mission Complete!", Label("PopupTitle"));
		float Full = Mathf.Lerp(2000f, 1000f, S.Missions.TimeInMission / 180f) * 1.05f;
		// The hostage share is half the full reward. For example, at 0 seconds it is 2100 × 0.5 =
		// 1050.
		Assert.StartsWith("You killed the hostage! Your earning have been cut by [FF5500]" + Mathf.RoundToInt(Full * 0.5f) + "[-]", Label("PopupBody"));
	}

	[Fact]
	public void Job30_ShootoutFailsWhenTimeRunsOut()
	{
		Accept(Types.Shootout_NoHostages);
		float Limit = S.Missions.MissionTotalTime;
		// Lerp(30, 120, 300/2000) = 30 + 90 × 0.15 = 43.5, and tripled gives a limit of 130.5
		// seconds. The test waits until 2 seconds before the limit, then past it.
		Assert.Equal(Mathf.Lerp(30f, 120f, 300f / 2000f) * 3f, Limit, 2);
		S.Wait(Limit - 2f);
		Assert.True(S.Missions.IsInMission);
		S.Wait(3f);
		Assert.Equal("Job Failed!\nRan out of time to reach destination", Label("IngameMessage"));
		Assert.False(S.Missions.IsInMission);
		Assert.Empty(S.Enemies.CurrentActiveEnemies);
		Assert.Equal(1, Saved.TotalJobsFailed);
	}

	[Fact]
	public void Job31_CarChaseSuspectCrashesAtFullDamage()
	{
		Accept(Types.CarChase_Car);
		ChaseMissionEventData Chase = S.Missions.ChaseMissionData[0];
		Assert.NotNull(Chase.SpawnedAIVehicle);
		Assert.Equal("Suspect HP", Label("SuspectStatusTitle"));
		Assert.Equal("100%", Label("SuspectStatusValue"));
		// Damage of one less than full health leaves the suspect at 1%. The last point crashes the
		// car and completes the mission.
		Chase.CarAnimation.AgentScript.OnWeaponAttack(Chase.CarAnimation.VehicleHealth - 1f);
		S.Frames(2);
		Assert.Equal("1%", Label("SuspectStatusValue"));
		Assert.False(S.Missions.IsInMissionEndStage);
		Chase.CarAnimation.AgentScript.OnWeaponAttack(1f);
		S.Frames(2);
		Assert.True(Chase.CarAnimation.AgentScript.Crashed);
		Assert.Equal("Mission Complete!", Label("PopupTitle"));
		Assert.StartsWith("Nice job! You stopped the dangerous driver", Label("PopupBody"));
	}

	[Fact]
	public void Job31_BikeRiderArrestedWithHandcuffsEarnsBonus()
	{
		Accept(Types.CarChase_Bike);
		Assert.Equal("Stolen bike!\nArrest the rider.", S.Missions.MissionPromptLabel.text);
		ChaseMissionEventData Chase = S.Missions.ChaseMissionData[1];
		// Full damage knocks the rider off the bike, detaching it from its parent, and moves the
		// job to state 2.
		Chase.BikeAnimation.BikeScript.OnWeaponAttack(Chase.BikeAnimation.VehicleHealth);
		S.Frames(2);
		Assert.Equal(2, S.Missions.JobState);
		Assert.Null(Chase.BikeAnimation.transform.parent);

		S.Tap("ExitVehicle");
		S.Tap("OpenWeaponSelection");
		int Cuffs = 1;
		// Weapon icons are scanned from index 1 until the one labelled Handcuffs is found.
		while (Scene.Find("WeaponIcon", Cuffs).GetComponent<WeaponIconHandler>().Name.text != "Handcuffs")
		{
			Cuffs++;
		}
		S.Tap("WeaponIcon", Cuffs);
		S.Wait(1);
		Assert.Equal("Handcuffs", S.Player.Weapons[0].Name);
		int Cash = S.Player.GetPlayerCash();
		ShootAt(Chase.BikeAnimation.Rider);
		Assert.Equal("Suspect arrested without lethal force! (100 bonus money rewarded!)", Label("IngameMessage"));
		Assert.Equal("Mission Complete!", Label("PopupTitle"));
		// Chase rewards scale over 120 seconds instead of 180, and the non-lethal arrest adds a
		// flat 100 on top.
		int Reward = Mathf.RoundToInt(Mathf.Lerp(2000f, 1000f, S.Missions.TimeInMission / 120f) * 1.05f);
		Assert.StartsWith("Nice job! You arrested the dangerous driver and earned [b]" + Reward + " money[/b]", Label("PopupBody"));
		Assert.Equal(Cash + 100 + Reward, S.Player.GetPlayerCash());
	}

	[Fact]
	public void Job31_BikeRiderShotWithPistolHalvesPay()
	{
		Accept(Types.CarChase_Bike);
		ChaseMissionEventData Chase = S.Missions.ChaseMissionData[1];
		Chase.BikeAnimation.BikeScript.OnWeaponAttack(Chase.BikeAnimation.VehicleHealth);
		S.Frames(2);
		ShootAt(Chase.BikeAnimation.Rider);
		Assert.Equal("Mission Complete!", Label("PopupTitle"));
		// Shooting the rider with the default weapon halves the chase reward before rounding.
		int Reward = Mathf.RoundToInt(Mathf.Lerp(2000f, 1000f, S.Missions.TimeInMission / 120f) * 1.05f * 0.5f);
		Assert.Contains("you also killed them!", Label("PopupBody"));
		Assert.Contains("you earned [b]" + Reward + " money[/b]", Label("PopupBody"));
	}

	[Fact]
	public void Job32_EscortFollowsCarOnceReachedAndFailsWhenItIsDestroyed()
	{
		Accept(Types.Escort_Car);
		EscortMissionEventData Escort = S.Missions.EscortMissionData[0];
		Vector3 Start = Escort.SpawnedAIVehicle.transform.position;
		S.Wait(2);
		// The van stays still until the player arrives, then starts moving within two seconds.
		Assert.Equal(Start, Escort.SpawnedAIVehicle.transform.position);
		Assert.Equal("Meet the armored van!", Label("MissionBriefLabel"));

		DriveTo(Start + new Vector3(0f, 0f, -35f));
		Assert.Equal(2, S.Missions.JobState);
		S.Wait(2);
		Assert.NotEqual(Start, Escort.SpawnedAIVehicle.transform.position);
		Assert.Equal("Escort the van to the bank!", Label("MissionBriefLabel"));
		Assert.Equal("Target HP", Label("SuspectStatusTitle"));
		Assert.Equal("100%", Label("SuspectStatusValue"));

		Escort.CarAnimation.AgentScript.OnWeaponAttack(Escort.CarAnimation.VehicleHealth);
		S.Frames(3);
		Assert.Equal("Job Failed!\nEscorted vehicle was destroyed!", Label("IngameMessage"));
		Assert.False(S.Missions.IsInMission);
		// Destroying the escorted van fails the job and removes the vehicle.
		Assert.True(Escort.SpawnedAIVehicle == null);
	}

	[Fact]
	public void Job33_CompletePopupPaysSavesJobAndCleansUp()
	{
		Accept(Types.Shootout_NoHostages);
		int Cash = S.Player.GetPlayerCash();
		Assert.Single(S.Enemies.CurrentActiveEnemies);
		GameObject Suspect = S.Enemies.CurrentActiveEnemies[0];
		S.Tap("DebugCompleteMission");
		Assert.Equal("Mission Complete!", Label("PopupTitle"));
		// The mission is still active while the completion popup is open; confirming it ends the
		// mission, removes the suspect and refills traffic.
		Assert.True(S.Missions.IsInMission);
		Yes();
		Assert.False(S.Missions.IsInMission);
		Assert.False(S.Popup.Container.activeSelf);
		Assert.True(Suspect == null);
		Assert.Empty(S.Enemies.CurrentActiveEnemies);
		Assert.False(S.Missions.MissionBriefContainer.activeSelf);
		Assert.Equal(175, S.Traffic.TotalAIVehicles);
		int Reward = Mathf.RoundToInt(Mathf.Lerp(2000f, 1000f, S.Missions.TimeInMission / 180f) * 1.05f);
		Assert.Equal(Cash + Reward, S.Player.GetPlayerCash());
		// The restart shows the completed count and cash were saved and the forced starter mission
		// was cleared.
		Restart();
		Assert.Equal(1, Saved.TotalJobsCompleted);
		Assert.Equal(Cash + Reward, S.Player.GetPlayerCash());
		Assert.False(Saved.ForceStarterMission);
	}

	[Fact]
	public void Job33_SelectionShowsTheJobJustCompleted()
	{
		Accept(Types.Shootout_NoHostages);
		S.Tap("DebugCompleteMission");
		Yes();
		S.Tap("ShowBikeSelect");
		Yes();
		Assert.Equal("1", Label("JobsCompleted"));
	}

	[Fact]
	public void Job33_TwoFailuresInARowTurnTutorialsBackOnAndDebugCompleteNeedsMission()
	{
		Saved.DoShowInitialTutorial = false;
		Accept(Types.Shootout_NoHostages);
		S.Tap("ExitVehicle");
		for (int Fails = 1; Fails <= 2; Fails++)
		{
			Assert.False(Saved.DoShowInitialTutorial);
			// Damage of 150 on foot fails the mission at once and adds to the failure count.
			S.Player.DamagePlayer(150f);
			Assert.False(S.Missions.IsInMission);
			Assert.Equal(Fails, Saved.TotalJobsFailed);
			S.Wait(10);
			Assert.True(S.Screens.IsIngame());
			Assert.False(S.Game.IsInVehicleMode);
			// After the first failure another mission is started, so the second failure is also a
			// failure in a mission.
			if (Fails == 1)
			{
				S.Tap("DebugPromptMission");
				S.Tap("AcceptMission");
				Assert.True(S.Missions.IsInMission);
			}
		}
		// After two failures in a row, tutorials are back on, and this is saved.
		Assert.True(Saved.DoShowInitialTutorial);

		S.Tap("DebugCompleteMission");
		Assert.Equal("Not in a mission!", Label("PopupTitle"));
		Restart();
		Assert.True(Saved.DoShowInitialTutorial);
		Assert.Equal(2, Saved.TotalJobsFailed);
		Assert.Equal(0, Saved.TotalJobsCompleted);
	}

	[Fact]
	public void Traffic_FilledToTargetAfterBootClearedForEscortAndRefilledAfter()
	{
		S.Wait(1);
		// One second after boot, traffic is at its target of 175 vehicles.
		Assert.Equal(175, S.Traffic.TotalAIVehicles);
		AICarHandler Car = S.Traffic.GetCarData()[0].CarHandler;
		Accept(Types.Escort_Car);
		// Accepting an escort removes all traffic and destroys existing cars; completing the
		// escort refills it to 175.
		Assert.Equal(0, S.Traffic.TotalAIVehicles);
		Assert.True(Car == null);
		S.Tap("DebugCompleteMission");
		Yes();
		Assert.Equal(175, S.Traffic.TotalAIVehicles);
	}
}
