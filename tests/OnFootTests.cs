/*
 * Exercises the on-foot part of the game. This covers buying and equipping from the weapon panel,
 * firing and reloading, running out of reloads, body armor, health and the medikit, respawn, and
 * explosions hitting the player, traffic and the player's own car. Most tests first leave the
 * vehicle through GetOut. They then act through taps, direct calls such as DamagePlayer and
 * DoExplosionAtPosition, and messages sent to colliders. TapIcon and PriceOf find panel icons by
 * their name label, and PutInSight places an object straight ahead of the camera. Results are read
 * from labels, cash, the health and armor values and the save, often again after Restart.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 23 to 27: the weapon panel, attack and reload, body armor, health and explosions, on foot.
/// </summary>
public class OnFootTests : GameTest
{
	/// <summary>
	/// Weapon ids, used both with GetWeaponByRefId and as indexes into the saved weapon data.
	/// </summary>
	private const int ShotgunId = 1;
	private const int HandcuffsId = 3;

	/// <summary>
	/// Enters the game and leaves the vehicle, asserting the player is on foot so later steps start
	/// in that mode.
	/// </summary>
	private void GetOut()
	{
		EnterGame();
		S.Tap("ExitVehicle");
		Assert.False(S.Game.IsInVehicleMode);
	}

	/// <summary>
	/// Icons are looked up by index from 1 until Scene.Find returns null. The first one whose Name
	/// label matches is tapped, and the test fails outright if none matches.
	/// </summary>
	private void TapIcon(string WeaponName)
	{
		for (int i = 1; Scene.Find("WeaponIcon", i) != null; i++)
		{
			if (Scene.Find("WeaponIcon", i).transform.Find("Name").GetComponent<UILabel>().text == WeaponName)
			{
				S.Tap("WeaponIcon", i);
				return;
			}
		}
		Assert.Fail("No icon for " + WeaponName);
	}

	/// <summary>
	/// Same search as TapIcon, but returns the icon's Price label text, or null when no icon has
	/// that name.
	/// </summary>
	private string PriceOf(string WeaponName)
	{
		for (int i = 1; Scene.Find("WeaponIcon", i) != null; i++)
		{
			Transform Icon = Scene.Find("WeaponIcon", i).transform;
			if (Icon.Find("Name").GetComponent<UILabel>().text == WeaponName)
			{
				return Icon.Find("Price").GetComponent<UILabel>().text;
			}
		}
		return null;
	}

	[Fact]
	public void WeaponPanelBuysPricedWeaponEquipsItAndSavesIt()
	{
		GetOut();
		S.Tap("OpenWeaponSelection");
		Assert.True(S.Game.IsPaused);
		// The price label also shows ownership: the equipped weapon, an owned one and a priced one
		// each show different text.
		Assert.Equal("< Equipped >", PriceOf("Pistol"));
		Assert.Equal("Owned", PriceOf("Handcuffs"));
		Assert.Equal("400 :money_icon:", PriceOf("Shotgun"));

		TapIcon("Shotgun");
		Assert.Equal("Purchase weapon?", Label("PopupTitle"));
		// The 400 price comes out of the starting 500, leaving 100. The shotgun is equipped at
		// once with 6 rounds, and the panel closes and unpauses.
		Yes();
		Assert.Equal(100, S.Player.GetPlayerCash());
		Assert.True(S.Player.GetWeaponByRefId(ShotgunId).IsOwned);
		Assert.Equal("Shotgun", Label("WeaponName"));
		Assert.Equal("6", Label("WeaponAmmo"));
		Assert.Null(Scene.Find("WeaponSelection"));
		Assert.False(S.Game.IsPaused);

		Restart();
		Assert.Equal(100, S.Player.GetPlayerCash());
		Assert.True(S.Save.PlayerWeaponData[ShotgunId].WeaponPurchased);
		// The save records the purchase, an unlock timestamp above the asserted floor, 10 reloads
		// and the shotgun as last equipped.
		Assert.True(S.Save.PlayerWeaponData[ShotgunId].UnlockTimestamp > 1600000000);
		Assert.Equal(10, S.Save.PlayerWeaponData[ShotgunId].RemainingReloadsAvailable);
		Assert.Equal(ShotgunId, S.Save.PlayerAnalytics.LastEquippedWeaponId);
		Assert.True(S.Player.GetWeaponByRefId(ShotgunId).IsOwned);
	}

	[Fact]
	public void WeaponPanelEquipsOwnedWeaponWithoutChargingAndRefusesOwnedOrUnaffordable()
	{
		GetOut();
		S.Tap("OpenWeaponSelection");
		TapIcon("Handcuffs");
		// Choosing an owned weapon costs nothing. Handcuffs show infinite ammo and bring up a tip
		// whose flag is saved.
		Assert.Equal(500, S.Player.GetPlayerCash());
		Assert.Equal("Handcuffs", Label("WeaponName"));
		Assert.Equal("∞", Label("WeaponAmmo"));
		Assert.Equal(HandcuffsId, S.Save.PlayerAnalytics.LastEquippedWeaponId);
		Assert.Null(Scene.Find("WeaponSelection"));
		Assert.StartsWith("Tip: Seizing suspects with handcuffs", Label("IngameMessage"));
		Assert.True(S.Save.PlayerAnalytics.HadHadNonLethalForceTip);

		// Calling the purchase prompt directly for an owned weapon is refused with an
		// already-owned popup.
		S.Player.PromptPurchaseWeapon(HandcuffsId);
		Assert.Equal("Already Owned!", Label("PopupTitle"));
		Assert.Equal("You already own this weapon!", Label("PopupBody"));
		Yes();

		// 500 − 200 = 300, which is 100 short of the 400 shotgun. The tap opens the more-money
		// screen with that shortfall instead of a purchase popup, and nothing changes.
		S.Player.AdjustPlayerCash(-200);
		S.Tap("OpenWeaponSelection");
		TapIcon("Shotgun");
		Assert.True(S.Screens.IsScreenActive(ScreenManager.ScreenType.MoreCoins));
		Assert.Equal("[b]NOT ENOUGH MONEY TO PURCHASE[/b]\nSHOTGUN [b][FFAA00](NEED 100 MORE)[-][/b]", Label("MoreCoinsMessage"));
		Assert.Null(Scene.Find("PopupTitle"));
		Assert.Equal(300, S.Player.GetPlayerCash());
		Assert.False(S.Player.GetWeaponByRefId(ShotgunId).IsOwned);
		Assert.False(S.Save.PlayerWeaponData[ShotgunId].WeaponPurchased);
	}

	/// <summary>
	/// Moves the named object along the camera's forward direction by the given distance, so a shot
	/// straight ahead hits it.
	/// </summary>
	private Transform PutInSight(string Name, float Distance)
	{
		Transform Eye = S.Cameras.MainCamera.transform;
		Transform Target = Scene.Find(Name).transform;
		Target.position = Eye.position + Eye.forward * Distance;
		return Target;
	}

	[Fact]
	public void AttackHitsPropInSightUsesAmmoAndReloadsEmptyMagazine()
	{
		GetOut();
		Transform Crate = PutInSight("Crate0", 5f);
		S.Wait(0.5f);
		// One shot uses one of the 12 rounds and knocks the crate loose, making its rigidbody
		// non-kinematic.
		S.Tap("WeaponAttack");
		Assert.Equal("11", Label("WeaponAmmo"));
		Assert.False(Crate.GetComponent<Rigidbody>().isKinematic);

		// Holding attack for 3.4 s fires the other 11 rounds. Within 1.5 s the empty magazine is
		// reloaded to 12.
		S.Player.IsAttackButtonDown = true;
		S.Wait(3.4f);
		S.Player.IsAttackButtonDown = false;
		Assert.Equal("0", Label("WeaponAmmo"));
		S.Wait(1.5f);
		Assert.Equal("12", Label("WeaponAmmo"));
	}

	[Fact]
	public void ThrownSmokeGrenadeIsReloadedAfterEachThrow()
	{
		GetOut();
		S.Player.AdjustPlayerCash(1500);
		S.Tap("OpenWeaponSelection");
		TapIcon("Smoke Grenade");
		Yes();
		S.Wait(1f);
		// Each throw empties the one-round magazine and leaves a numbered SmokeGrenade object (1,
		// then 2). Within 1.5 s the weapon holds one round again.
		for (int i = 1; i <= 2; i++)
		{
			S.Tap("WeaponAttack");
			S.Wait(0.4f);
			Assert.Equal("0", Label("WeaponAmmo"));
			Assert.NotNull(Scene.Find("SmokeGrenade", i));
			S.Wait(1.5f);
			Assert.Equal("1", Label("WeaponAmmo"));
		}
	}

	[Fact]
	public void AttackOutOfReloadsTakesWeaponAwayAndEquipsDefault()
	{
		GetOut();
		S.Tap("OpenWeaponSelection");
		TapIcon("Shotgun");
		Yes();
		S.Player.IsAttackButtonDown = true;
		// Attack is held frame by frame until the shotgun is no longer owned. The 6000-frame cap
		// ends the loop if that never happens, and the asserts after it then fail.
		for (int i = 0; i < 6000 && S.Player.GetWeaponByRefId(ShotgunId).IsOwned; i++)
		{
			S.Frames(1);
		}
		S.Player.IsAttackButtonDown = false;
		Assert.Equal("Out of Shotguns!", Label("IngameMessage"));
		Assert.False(S.Player.GetWeaponByRefId(ShotgunId).IsOwned);
		// Using the last reload takes the weapon away, equips the pistol (id 0) and saves zero
		// reloads.
		Assert.Equal(0, S.Save.PlayerAnalytics.LastEquippedWeaponId);
		Assert.Equal("Pistol", Label("WeaponName"));
		Restart();
		Assert.False(S.Player.GetWeaponByRefId(ShotgunId).IsOwned);
		Assert.Equal(0, S.Player.GetWeaponByRefId(ShotgunId).RemainingReloadsAvailable);
	}

	[Fact]
	public void ArmorPurchaseChargesRisingPriceAndSoaksDamageBeforeHealth()
	{
		// 1000 more makes 1500. The first armor costs 1000, leaving 500, and fills armor to 1.
		S.Player.AdjustPlayerCash(1000);
		GetOut();
		S.Tap("OpenWeaponSelection");
		Assert.Equal("1,000 :money_icon:", Label("ArmorPrice"));
		S.Tap("PurchaseArmor");
		Assert.Equal("Purchase Body Armor?", Label("PopupTitle"));
		Yes();
		Assert.Equal(500, S.Player.GetPlayerCash());
		Assert.Equal(1f, S.Fuel.RemainingArmor);
		Assert.Equal(1, S.Save.PlayerAnalytics.TotalArmorPurchases);

		// Buying again at full armor is refused without charging.
		S.Tap("PurchaseArmor");
		Assert.Equal("Full Armor!", Label("PopupTitle"));
		Yes();
		Assert.Equal(500, S.Player.GetPlayerCash());

		S.Tap("CloseWeaponSelection");
		// Damage comes off armor first, at 100 points per full bar, so 40 leaves 0.6. The next 80
		// spends the remaining 60 on armor and the other 20 on health, leaving 0.8.
		S.Player.DamagePlayer(40f);
		Assert.Equal(0.6f, S.Fuel.RemainingArmor, 3);
		Assert.Equal(1f, S.Fuel.RemainingHealth);
		S.Player.DamagePlayer(80f);
		Assert.Equal(0f, S.Fuel.RemainingArmor, 3);
		Assert.Equal(0.8f, S.Fuel.RemainingHealth, 3);
		S.Tap("OpenWeaponSelection");
		// With one purchase counted, the price shown has risen to 1,100.
		Assert.Equal("1,100 :money_icon:", Label("ArmorPrice"));

		Restart();
		// Health is kept across Restart, and the spent armor stays at zero.
		Assert.Equal(0.8f, S.Fuel.RemainingHealth, 3);
		Assert.Equal(0f, S.Fuel.RemainingArmor);
		Assert.Equal(1, S.Save.PlayerAnalytics.TotalArmorPurchases);
	}

	[Fact]
	public void ArmorTooPoorOpensMoreMoneyScreenAndTakesNothing()
	{
		GetOut();
		S.Tap("OpenWeaponSelection");
		// With 500 against the 1000 armor price, confirming opens the more-money screen showing
		// 500 more needed, and nothing is bought.
		S.Tap("PurchaseArmor");
		Yes();
		Assert.True(S.Screens.IsScreenActive(ScreenManager.ScreenType.MoreCoins));
		Assert.Equal("[b]NOT ENOUGH MONEY TO PURCHASE[/b]\nBODY ARMOR [b][FFAA00](NEED 500 MORE)[-][/b]", Label("MoreCoinsMessage"));
		Assert.Equal(500, S.Player.GetPlayerCash());
		Assert.Equal(0f, S.Fuel.RemainingArmor);
		Assert.Equal(0, S.Save.PlayerAnalytics.TotalArmorPurchases);
	}

	[Fact]
	public void DamageShowsFadingOverlayAndMedipackRestoresHealthOnFootOnly()
	{
		GetOut();
		Collider Medipack = Scene.Find("Medipack").GetComponent<Collider>();
		Collider Walker = S.Walker.GetComponent<Collider>();
		Medipack.SendMessage("OnTriggerEnter", Walker);
		// At full health the medikit only reports that none is needed.
		Assert.Equal("You're already at maximum health!", Label("IngameMessage"));

		S.Player.DamagePlayer(6f);
		// 6 damage leaves 0.94 on the 100-point scale. On the next frame the red overlay shows
		// between 0.15 and 0.2 alpha, and it has faded to 0 within 2 s.
		Assert.Equal(0.94f, S.Fuel.RemainingHealth, 3);
		S.Frames(1);
		float Shown = Scene.Find("DamageScreen").GetComponent<UISprite>().alpha;
		Assert.InRange(Shown, 0.15f, 0.2f);
		S.Wait(2f);
		Assert.Equal(0f, Scene.Find("DamageScreen").GetComponent<UISprite>().alpha);

		S.Tap("EnterVehicle");
		// Touched by the vehicle's collider, the medikit refuses, tells the player to get out and
		// leaves health unchanged.
		Medipack.SendMessage("OnTriggerEnter", S.Vehicles.VehicleBulletCollider);
		Assert.Equal("You must exit your vehicle to collect the medikit and restore health!", Label("IngameMessage"));
		Assert.Equal(0.94f, S.Fuel.RemainingHealth, 3);

		S.Tap("ExitVehicle");
		// Touched on foot, it restores full health and saves it.
		Medipack.SendMessage("OnTriggerEnter", Walker);
		Assert.Equal("You've been restored to 100% health!", Label("IngameMessage"));
		Assert.Equal(1f, S.Fuel.RemainingHealth);
		Assert.Equal(1f, S.Save.PlayerAnalytics.PlayerHealth);
	}

	[Fact]
	public void HealthAtZeroShowsOutOfHealthThenRespawnsAtHospital()
	{
		GetOut();
		// 150 damage is more than full health. Within three frames the out-of-health screen shows
		// and the game pauses.
		S.Player.DamagePlayer(150f);
		S.Frames(3);
		Assert.True(S.Screens.IsScreenActive(ScreenManager.ScreenType.OutOfHealth));
		Assert.True(S.Game.IsPaused);
		// After 10 s play resumes on foot, at full health, within 1 unit of the hospital spawn
		// point.
		S.Wait(10f);
		Assert.True(S.Screens.IsScreenActive(ScreenManager.ScreenType.Ingame));
		Assert.False(S.Game.IsPaused);
		Assert.False(S.Game.IsInVehicleMode);
		Assert.Equal(1f, S.Fuel.RemainingHealth);
		Vector3 Hospital = Scene.Find("HospitalPlayerSpawn").transform.position;
		Assert.True(Vector3.Distance(S.Walker.transform.position, Hospital) < 1f);
	}

	/// <summary>
	/// The active vehicle's damage explosion object is passed as the effect to
	/// DoExplosionAtPosition.
	/// </summary>
	private GameObject Blast()
	{
		return S.Vehicles.GetActiveVehicle().DamageExplosion;
	}

	[Fact]
	public void ShootingTheOwnCarFacingThePlayerDamagesItsFront()
	{
		GetOut();
		Transform Eye = S.Cameras.MainCamera.transform;
		Transform Car = S.Vehicles.GetActiveVehicle().Container.transform;
		// The car is put 8 units ahead of the camera at ground height, since subtracting the
		// camera's height sets y to 0. It is turned to face the camera, so the shot meets its
		// front.
		Car.position = Eye.position + Eye.forward * 8f - Vector3.up * Eye.position.y;
		Car.rotation = Quaternion.LookRotation(-Eye.forward);
		S.Wait(0.5f);
		S.Tap("WeaponAttack");
		VehicleStatusData Damage = S.Vehicles.GetActiveVehicleSaveData().VehicleDamage;
		// Only the front is damaged; the exhaust stays at 1.
		Assert.True(Damage.FrontBumper < 1f);
		Assert.Equal(1f, Damage.Exhaust);
	}

	[Fact]
	public void WeaponPanelPutsArmorAndMoreMoneyInTheCellsAfterTheWeaponsWhenARowIsFull()
	{
		// Five weapons: five to a row puts the armor alone in the next row, six to a row the money button
		S.Frames(10);
		foreach (int PerRow in new[] { 5, 6 })
		{
			Transform Container = S.Player.WeaponSelectContainer;
			// Children present before regeneration are skipped, so the new cells are read from
			// index First onward.
			int First = Container.childCount;
			S.Player.WeaponSelectionIconsPerRow = PerRow;
			S.Player.StartCoroutine(S.Player.GenerateWeaponSelection());
			S.Frames(10);
			UIWidget Weapon = Container.GetChild(First).GetComponent<UIWidget>();
			// Cells Weapons.Count and the one after it hold the armor and money buttons. With 5
			// per row, cell 5 has 5 % 5 = 0 (first column) and 5 / 5 = 1 (second row), and cell 6
			// is second in that row. With 6 per row, cell 5 ends the first row and cell 6 starts
			// the second.
			for (int Cell = S.Player.Weapons.Count; Cell < S.Player.Weapons.Count + 2; Cell++)
			{
				UIWidget Button = Container.GetChild(First + Cell).GetComponent<UIWidget>();
				// The first column is recognised by the first weapon's left anchor, and the second
				// row by a top anchor at or below that weapon's bottom anchor.
				Assert.Equal(Cell % PerRow == 0, Button.leftAnchor.relative == Weapon.leftAnchor.relative);
				Assert.Equal(Cell / PerRow == 1, Button.topAnchor.relative <= Weapon.bottomAnchor.relative);
			}
		}
	}

	[Fact]
	public void ExplosionNearPlayerOnFootHurtsAndPushesByDistance()
	{
		GetOut();
		Vector3 Before = S.Walker.transform.position;
		// A blast 5 units to the right hurts the walker and pushes it more than 0.5 units to the
		// left, away from the blast.
		S.Game.DoExplosionAtPosition(Before + Vector3.right * 5f, Blast(), 15f, 5f, false);
		S.Wait(0.5f);
		Assert.True(S.Fuel.RemainingHealth < 1f);
		Assert.True(S.Walker.transform.position.x < Before.x - 0.5f);
		float Near = 1f - S.Fuel.RemainingHealth;

		S.Fuel.ResetHealth();
		// After health is reset, a blast 16 units away does no damage, while the near one took
		// more than 0.3 of health.
		S.Game.DoExplosionAtPosition(S.Walker.transform.position + Vector3.right * 16f, Blast(), 15f, 5f, false);
		S.Wait(0.5f);
		Assert.Equal(1f, S.Fuel.RemainingHealth);
		Assert.True(Near > 0.3f);
	}

	[Fact]
	public void ExplosionDamagesTrafficCarsInRadiusOnly()
	{
		GetOut();
		Assert.True(S.Traffic.GetCarData().Count >= 2);
		AICarHandler Hit = S.Traffic.GetCarData()[0].CarHandler, Far = S.Traffic.GetCarData()[1].CarHandler;
		// The second car is moved 40 units from the first. A blast centred on the first car
		// damages it by more than 5 and leaves the far one at 0.
		Far.transform.position = Hit.transform.position + Vector3.forward * 40f;
		S.Game.DoExplosionAtPosition(Hit.transform.position, Blast(), 15f, 5f, false, false, false, false, true);
		S.Wait(0.5f);
		Assert.True(Hit.DamageAmount > 5f);
		Assert.Equal(0f, Far.DamageAmount);
	}

	[Fact]
	public void ExplosionWhileDrivingDamagesVehicleButSparesDriver()
	{
		EnterGame();
		Transform Car = S.Vehicles.GetActiveVehicle().Container.transform;
		// Turned, so its front is not the world's
		Car.rotation = Quaternion.Euler(0f, 90f, 0f);
		// The blast lies along the car's own forward, which after the turn is not the world's. So
		// the front bumper is hit, the right door is untouched and the driver's health stays at 1.
		S.Game.DoExplosionAtPosition(Car.position + Car.forward * 3f, Blast());
		S.Wait(0.5f);
		Assert.True(S.Vehicles.GetActiveVehicleSaveData().VehicleDamage.FrontBumper < 1f);
		Assert.Equal(1f, S.Vehicles.GetActiveVehicleSaveData().VehicleDamage.RightDoor);
		Assert.Equal(1f, S.Fuel.RemainingHealth);
	}
}
