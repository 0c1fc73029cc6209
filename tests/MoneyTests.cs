/*
 * Drives the game through its money features and checks what the player sees and what is saved.
 * These cover timed and cash-gated popups, the first-job tutorial hints, gem pickups, store
 * purchases, the unlock-everything offer, ad removal and reward adverts. Each test starts with 500
 * cash and acts through taps, waits and messages sent straight to objects. It then reads popup and
 * label text, cash and flags. Many end with Restart and read the flags again, so they check both
 * the live effect and what was saved. PopupTitle and IngameMessage turn a hidden widget into an
 * empty string, so "nothing shown" becomes a plain equality check.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MoneyTests : GameTest
{
	/// <summary>
	/// Gives the popup title only while its container is active and an empty string otherwise, so a
	/// title left on a hidden popup never counts as shown.
	/// </summary>
	private string PopupTitle()
	{
		return S.Popup.Container.activeSelf ? S.Popup.TitleLabel.text : string.Empty;
	}

	/// <summary>
	/// Same rule as PopupTitle for the in-game message: its text counts only while its object is
	/// active.
	/// </summary>
	private string IngameMessage()
	{
		return S.Messages.MessageLabel.gameObject.activeSelf ? S.Messages.MessageLabel.text : string.Empty;
	}

	[Fact]
	public void VehiclesPopupComesAfterTwelveMinutesWithFiveThousandAndOpensSelectionOnce()
	{
		// 4500 on top of the starting 500 makes exactly 5000, the cash the vehicles popup needs.
		S.Player.AdjustPlayerCash(4500);
		S.Tap("StartGameMap2");
		S.Wait(6);
		ChooseControls();
		// After the 6 s load, 700 s in game is still short of twelve minutes (720 s), so no popup
		// shows yet; the next 25 s cross that mark.
		S.Wait(700);
		Assert.Equal(string.Empty, PopupTitle());
		S.Wait(25);
		Assert.Equal("There's more vehicles to try!", PopupTitle());
		// The popup stops game time while it is open.
		Assert.Equal(0f, Time.timeScale);
		S.Tap("PopupMessageYesButton");
		Assert.True(S.Screens.IsScreenActive(ScreenManager.ScreenType.BikeSelect));
		Restart();
		// Read after Restart, so the notified flag is checked as saved and not only as held in
		// memory.
		Assert.True(S.Save.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect);
	}

	[Fact]
	public void GunPopupNeedsTwentyThreeHundredOnFootAndOpensWeaponPanel()
	{
		// 1799 plus the starting 500 is 2299, one short of the 2300 the gun popup needs, so
		// leaving the vehicle shows nothing.
		S.Player.AdjustPlayerCash(1799);
		EnterGame();
		S.Tap("ExitVehicle");
		S.Wait(5);
		Assert.Equal(string.Empty, PopupTitle());
		// Cash is now 2300, but the player gets back into the vehicle, so the popup still waits;
		// it only appears on the next exit on foot.
		S.Player.AdjustPlayerCash(1);
		S.Tap("EnterVehicle");
		S.Wait(5);
		Assert.Equal(string.Empty, PopupTitle());
		S.Tap("ExitVehicle");
		S.Wait(4);
		Assert.Equal("Ready for a new gun?", PopupTitle());
		S.Tap("PopupMessageYesButton");
		Assert.True(S.Screens.IsWeaponSelectionActive);
		Restart();
		Assert.True(S.Save.PlayerAnalytics.HasHadGunPurchasePopup);
	}

	[Fact]
	public void RatePopupAfterTwoJobsWaitsForOtherPopupAndMissionThenOpensStore()
	{
		EnterGame();
		S.Wait(31);
		S.Tap("AcceptMission");
		// The completed-jobs count is set to 2 right after a mission is accepted, so the rate
		// popup becomes due while that mission runs.
		S.Save.PlayerAnalytics.TotalJobsCompleted = 2;
		S.Wait(30);
		// Nothing shows for 30 s while the mission is in progress.
		Assert.Equal(string.Empty, PopupTitle());
		// Another popup is opened first. After 120 s it is still the one shown, so the rate popup
		// never covers it.
		S.Tap("AboutStatusWarnings");
		S.Wait(120);
		Assert.Equal("About Status Warnings", PopupTitle());
		// Tap returns false: the pause button does not respond while a popup is open.
		Assert.False(S.Tap("PauseGame"));
		Yes();
		// The rate popup takes its place only once that popup is dismissed.
		Assert.Equal("Enjoying the game?", PopupTitle());
		S.Tap("PopupMessageYesButton");
		Assert.Equal("Give us a rating?", PopupTitle());
		// Cleared so the next assertion sees only the URL opened by this tap.
		Application.LastOpenedURL = null;
		S.Tap("PopupMessageYesButton");
		Assert.Contains("play.google.com", Application.LastOpenedURL);
		// Game time runs again once the last popup closes.
		Assert.Equal(1f, Time.timeScale);
		Restart();
		Assert.True(S.Save.PlayerAnalytics.HasHadRatePopup);
	}

	[Fact]
	public void TutorialHintsFollowTheFirstJobAndTheDoneFlagIsSaved()
	{
		EnterGame();
		S.Wait(31);
		// Tutorial step 0 is active while the mission is on offer and ends when the job is
		// accepted.
		Assert.True(S.Missions.IsTutorialActive(0));
		S.Tap("AcceptMission");
		Assert.False(S.Missions.IsTutorialActive(0));
		// Moving the car to this point and letting two frames pass brings up step 1. Step 1
		// flashes the exit button through both its tween group and its colour tween.
		S.Vehicles.GetActiveVehicle().Container.transform.position = new Vector3(0f, 0.5f, 280f);
		S.Frames(2);
		Assert.True(S.Missions.IsTutorialActive(1));
		Assert.True(S.Tweens.IsTweenGroupActive("ExitVehicle"));
		Assert.True(Scene.Find("ExitVehicle").GetComponent<TweenColor>().enabled);
		// Leaving the vehicle ends step 1 and stops the flash.
		S.Tap("ExitVehicle");
		Assert.False(S.Missions.IsTutorialActive(1));
		Assert.False(S.Tweens.IsTweenGroupActive("ExitVehicle"));
		S.Tap("EnterVehicle");
		// Flipping, confirming and waiting 6 s finish the tutorial. The show-tutorial flag stays
		// false after Restart, so it was saved.
		S.Tap("FlipVehicle");
		S.Tap("PopupMessageYesButton");
		S.Wait(6);
		Assert.False(S.Save.PlayerAnalytics.DoShowInitialTutorial);
		Assert.False(S.Tweens.IsTweenGroupActive("ExitVehicle"));
		Restart();
		Assert.False(S.Save.PlayerAnalytics.DoShowInitialTutorial);
	}

	[Fact]
	public void UnknownTweenGroupIsLoggedNotFound()
	{
		// Console output goes to a StringWriter so the not-found lines can be counted. The old
		// writer is restored in finally, so later tests keep their console even when an assertion
		// throws.
		TextWriter Before = Console.Out;
		StringWriter Log = new StringWriter();
		Console.SetOut(Log);
		try
		{
			S.Tweens.SetTweenGroupActive("Sirens", true);
			Assert.False(S.Tweens.IsTweenGroupActive("Sirens"));
		}
		finally
		{
			Console.SetOut(Before);
		}
		// Splitting on the message gives one more piece than it has occurrences, so subtracting 1
		// counts them. Two are expected: one from setting the group and one from querying it.
		Assert.Equal(2, Log.ToString().Split("Tween group 'Sirens' was not found!").Length - 1);
	}

	/// <summary>
	/// Holds the named button down for the given seconds of game time, then releases it.
	/// </summary>
	private void Walk(string Direction, float Seconds)
	{
		S.Press(Direction, true);
		S.Wait(Seconds);
		S.Press(Direction, false);
	}

	[Fact]
	public void GemIsPickedUpByWalkingIntoIt()
	{
		EnterGame();
		S.Tap("ExitVehicle");
		// Past the medikit, the fuel can and both wrenches, which the walk goes through
		Walk("MoveForward", 1.9f);
		Walk("MoveRight", 6.7f);
		// Cash is still the starting 500 after these two legs, so nothing passed on the way paid
		// anything.
		Assert.Equal(500, S.Player.GetPlayerCash());
		Walk("MoveForward", 5.5f);
		// The gem adds 500, making 1000, and removes Gem0 from the scene.
		Assert.Equal(1000, S.Player.GetPlayerCash());
		Assert.StartsWith("Stolen gem recovered!", IngameMessage());
		Assert.Null(Scene.Find("Gem0"));
	}

	[Fact]
	public void GemPaysFiveHundredOnceAndTheLastGemFiftyThousand()
	{
		EnterGame();
		S.Tap("ExitVehicle");
		Collider Feet = S.Walker.GetComponent<Collider>();
		GameObject Gem = Scene.Find("Gem0");
		// OnTriggerEnter is sent straight to the gem with the walker's collider, so no walking is
		// needed. The gem pays 500 and deactivates.
		Gem.SendMessage("OnTriggerEnter", Feet);
		Assert.Equal(1000, S.Player.GetPlayerCash());
		Assert.False(Gem.activeSelf);
		Assert.StartsWith("Stolen gem recovered!", IngameMessage());
		Assert.Contains("(1/3 gems found!)", IngameMessage());
		// A second trigger pays nothing and only shows the already-recovered message.
		Gem.SendMessage("OnTriggerEnter", Feet);
		Assert.Equal("Gem already recovered?!", IngameMessage());
		Assert.Equal(1000, S.Player.GetPlayerCash());
		Restart();
		// Gem 0's collected flag is saved, and the gem is not placed again on the next entry.
		Assert.True(S.Save.PlayerAnalytics.HasCollectedBonus[0]);
		EnterGame();
		Assert.Null(Scene.Find("Gem0"));
		S.Tap("ExitVehicle");
		Feet = S.Walker.GetComponent<Collider>();
		Scene.Find("Gem1").SendMessage("OnTriggerEnter", Feet);
		Scene.Find("Gem2").SendMessage("OnTriggerEnter", Feet);
		// Gem1 pays the usual 500, and Gem2, the last of three, pays 50000: 1000 + 500 + 50000 =
		// 51500.
		Assert.Equal(1000 + 500 + 50000, S.Player.GetPlayerCash());
		Assert.StartsWith("All stolen gems recovered!!", IngameMessage());
	}

	[Fact]
	public void GemIgnoresCollidersThatAreNotThePlayer()
	{
		EnterGame();
		// A parked car's collider entering the gem leaves cash at 500 and the gem in place.
		Scene.Find("Gem0").SendMessage("OnTriggerEnter", Scene.Find("ParkedCar").GetComponent<Collider>());
		Assert.Equal(500, S.Player.GetPlayerCash());
		Assert.NotNull(Scene.Find("Gem0"));
	}

	[Fact]
	public void MoneyPackFailsUnpaidAndOnlyAPaidPurchaseAddsMoney()
	{
		S.Tap("CoinScreenOpen");
		Assert.True(S.Screens.IsScreenActive(ScreenManager.ScreenType.MoreCoins));
		Assert.StartsWith("[b]GET MORE MONEY![/b]", Label("MoreCoinsMessage"));
		// Tapping a pack only starts a purchase. With nothing completing it, the popup reports a
		// failure and cash stays at 500.
		S.Tap("CoinPack1");
		Assert.Equal("Purchase Failed!", PopupTitle());
		Assert.Equal(500, S.Player.GetPlayerCash());
		Assert.False(S.Save.PlayerAnalytics.HasPurchasedAnything);
		Yes();
		// Paid while the backscreen is open over the coins screen, which closes under it
		S.Back();
		// A paid result is delivered for the pack's id. After the settle frames, cash is 500 +
		// 12500 = 13000.
		IAB_Manager.CompletePurchaseForTest("coinpack1_activeprice");
		S.Frames(Scene.SettleFrames);
		Assert.Equal(13000, S.Player.GetPlayerCash());
		Assert.Equal("Purchase Complete!", PopupTitle());
		// The coins screen is closed beneath the backscreen, which stays on top.
		Assert.False(S.Screens.IsScreenActive(ScreenManager.ScreenType.MoreCoins));
		Assert.True(S.Screens.IsScreenTopmost(ScreenManager.ScreenType.Backscreen));
		// A completed purchase turns AdMob off, and it stays off after Restart.
		Assert.False(S.Ads.EnableAdMob);
		Restart();
		Assert.True(S.Save.PlayerAnalytics.HasPurchasedAnything);
		Assert.Equal(13000, S.Player.GetPlayerCash());
		Assert.False(S.Ads.EnableAdMob);
	}

	[Fact]
	public void MoneyPackNeedsBillingAndAnUnknownPaidItemIsInvalid()
	{
		// With billing unavailable, a pack tap asks for an internet connection instead of starting
		// a purchase.
		S.Billing.BillingAvailable = false;
		S.Tap("CoinScreenOpen");
		S.Tap("CoinPack3");
		Assert.Equal("Internet connection required!", PopupTitle());
		Yes();
		// A paid result for an id that no pack uses is reported invalid and pays nothing.
		IAB_Manager.CompletePurchaseForTest("coinpack9_activeprice");
		S.Frames(Scene.SettleFrames);
		Assert.Equal("Invalid Purchase!", PopupTitle());
		Assert.Equal(500, S.Player.GetPlayerCash());
	}

	[Fact]
	public void UnlockEverythingOfferCountsDownSavedAndOnlyAPaidPurchaseUnlocks()
	{
		// The offer countdown starts just under an hour. Twenty seconds later the offer screen
		// reads 59m 3x.
		Assert.StartsWith("Unlock everything!\nOffer ends: [FFFF00]59m 5", Label("UnlockAllLabel"));
		S.Tap("UnlockAllButtonPage");
		Assert.True(S.Screens.IsScreenActive(ScreenManager.ScreenType.UnlockEverything));
		S.Wait(20);
		Assert.StartsWith("[sup]Limited time offer ends in:[/sup]\n[FFFF00]59m 3", Label("OfferTimeRemaining"));
		S.Tap("UnlockEverythingPurchase");
		Assert.Equal("Purchase Failed!", PopupTitle());
		Assert.False(S.Vehicles.CanUseVehicle(1));
		Yes();
		Restart();
		S.Tap("UnlockAllButtonPage");
		// After Restart the countdown still reads 59m 3x, so the remaining time carries across
		// runs instead of starting over.
		Assert.StartsWith("[sup]Limited time offer ends in:[/sup]\n[FFFF00]59m 3", Label("OfferTimeRemaining"));
		IAB_Manager.CompletePurchaseForTest("allvehicles_activeprice");
		S.Frames(Scene.SettleFrames);
		Assert.Equal("Purchase Complete!", PopupTitle());
		// Only the completed paid purchase unlocks vehicle 1; the failed tap earlier did not.
		Assert.True(S.Vehicles.CanUseVehicle(1));
		Yes();
		S.Tap("UnlockEverythingPurchase");
		Assert.Equal("Already Owned!", PopupTitle());
		Restart();
		Assert.True(S.Save.PlayerAnalytics.HasPurchasedUnlockEverything);
		// Once the offer is owned its button is gone, and weapons show as owned, the shotgun among
		// them.
		Assert.Null(Scene.Find("UnlockAllButtonPage"));
		EnterGame();
		S.Tap("ExitVehicle");
		S.Tap("OpenWeaponSelection");
		WeaponIconHandler Shotgun = Array.Find(S.Player.WeaponSelectContainer.GetComponentsInChildren<WeaponIconHandler>(), Icon => Icon.Name.text == "Shotgun");
		Assert.Equal("Owned", Shotgun.Price.text);
	}

	[Fact]
	public void OfferShowsNoInternetWhenOffline()
	{
		S.Billing.BillingAvailable = false;
		Application.internetReachability = NetworkReachability.NotReachable;
		S.Tap("UnlockAllButtonPage");
		// Offline and with billing off, the offer screen shows a no-internet message where the
		// price would be.
		Assert.Equal("No Internet Connection!\nConnect to view this exclusive offer!", Label("OfferPrice"));
	}

	[Fact]
	public void RemoveAdsFailsUnpaidAndAPaidOneTurnsAdsOffAndTitlePro()
	{
		Assert.DoesNotContain("Pro", Label("Title"));
		S.Tap("PremiumUpgrade");
		Assert.Equal("Purchase Failed!", PopupTitle());
		Assert.True(S.Ads.EnableAdMob);
		Yes();
		// Only the completed paid result turns AdMob off. After Restart the title ends with the
		// Pro tag.
		IAB_Manager.CompletePurchaseForTest("removeads_activeprice");
		S.Frames(Scene.SettleFrames);
		Assert.Equal("Purchase Complete!", PopupTitle());
		Assert.False(S.Ads.EnableAdMob);
		Restart();
		Assert.EndsWith("[FFCC00]Pro[-]", Label("Title"));
		Assert.False(S.Ads.EnableAdMob);
	}

	[Fact]
	public void RewardAdvertPaysLessEachWatchAndStopsAtFivePerDay()
	{
		// Each reward is about three quarters of the one before: 1000 × 0.75 = 750, then 562, 422
		// and 316. Cash ends at 500 + 3050 = 3550.
		int[] Rewards = { 1000, 750, 562, 422, 316 };
		int Cash = 500;
		for (int i = 0; i < Rewards.Length; i++)
		{
			S.Tap("WatchRewardAdvert");
			Assert.Equal("Money Rewarded!", PopupTitle());
			Cash += Rewards[i];
			Assert.Equal(Cash, S.Player.GetPlayerCash());
			Yes();
		}
		Restart();
		// Five watches are the daily limit. The count survives Restart, and a sixth tap shows the
		// limit popup and pays nothing.
		Assert.Equal(5, S.Save.PlayerAnalytics.RewardAdsWatchedToday);
		Assert.StartsWith("[FFFF00]Daily reward limit reached![-]", Label("RewardAdLabel"));
		S.Tap("WatchRewardAdvert");
		Assert.Equal("Daily Reward Ad Limit Reached!", PopupTitle());
		Assert.Equal(Cash, S.Player.GetPlayerCash());
	}

	[Fact]
	public void IngameRewardLabelFollowsEachWatchAndTheButtonGoesAtTheDailyLimit()
	{
		EnterGame();
		// The label shows what the next watch will pay: 1,000, then 750 after one watch.
		Assert.Equal("+1,000 :money_icon:", Label("RewardAdLabel"));
		S.Tap("WatchRewardAdvert_Ingame");
		Yes();
		Assert.Equal("+750 :money_icon:", Label("RewardAdLabel"));
		// Setting the count to 4 makes the next watch the fifth, after which the in-game button is
		// removed.
		S.Save.PlayerAnalytics.RewardAdsWatchedToday = 4;
		S.Tap("WatchRewardAdvert_Ingame");
		Yes();
		Assert.Null(Scene.Find("WatchRewardAdvert_Ingame"));
	}

	[Fact]
	public void IngameRewardButtonFlashesInItsRandomColourWhichChangesOnEachShow()
	{
		EnterGame();
		GameObject Button = Scene.Find("WatchRewardAdvert_Ingame");
		TweenColor Tween = Button.GetComponent<TweenColor>();
		// The flash target is picked at random from yellow and green.
		Assert.True(Tween.to == Color.yellow || Tween.to == Color.green);
		Color First = Tween.to;
		float Deepest = 1f;
		for (int i = 0; i < 40; i++)
		{
			S.Frames(1);
			Color Shown = Button.GetComponent<UISprite>().color;
			// Towards yellow, red stays at 1. Towards green, red falls together with blue, so the
			// two are equal every frame.
			Assert.Equal(First == Color.yellow ? 1f : Shown.b, Shown.r);
			Deepest = Mathf.Min(Deepest, Shown.b);
		}
		// Blue drops below 0.5 within 40 frames, so the flash is strong.
		Assert.True(Deepest < 0.5f);
		string Name = First == Color.yellow ? "Yellow" : "Green";
		S.Tap("WatchRewardAdvert_Ingame");
		Assert.Equal("Money Rewarded!", PopupTitle());
		// The analytics line names the colour the tapped button had.
		Assert.Contains(S.Analytics.Logged, Line => Line.Contains("Reward Ads Ingame (" + Name + ")"));
		Yes();
		S.Tap("ExitVehicle");
		S.Tap("EnterVehicle");
		// Leaving and re-entering the vehicle shows the button again with a new colour; with two
		// choices it must be the other one.
		Assert.NotEqual(First, Tween.to);
	}
}
