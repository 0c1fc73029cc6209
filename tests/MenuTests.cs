/*
 * Menu, options, popup, pause, save and audio behaviour is driven through named UI buttons, with
 * the resulting screen state, saved values and audio read back. Most tests follow the same
 * pattern: tap through the UI, check the live state, call Restart, then check that the same values
 * were loaded from storage. Screen state is checked with the enum alias Screen, and the private
 * helpers below find audio sources, checkbox sprites and the mixer volume. Shared setup and
 * helpers such as EnterGame, Restart, Shown, Yes and Label come from the GameTest base class.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using Screen = ScreenManager.ScreenType;

public class MenuTests : GameTest
{
	private AudioSource Source(SoundManager.SoundList Sound)
	{
		// Searches every AudioSource under the sounds object, inactive ones included, for the one
		// whose clip name matches the enum member's name. It returns null when no clip matches, so
		// later reads of mute or volume fail instead of passing quietly.
		return Array.Find(S.Sounds.GetComponentsInChildren<AudioSource>(true), Each => Each.clip != null && Each.clip.name == Sound.ToString());
	}

	private string Checkbox(string Name)
	{
		// Returns the sprite name on the toggle's check/cross sprite, which the tests compare with
		// "checkmark" and "cross".
		return Scene.Find(Name).GetComponent<ToggleButtonHandler>().CheckCrossSprite.spriteName;
	}

	private float MasterVolume()
	{
		float Volume;
		// GetFloat returns false when the mixer does not expose the parameter, so the assertion
		// fails the test instead of returning an unset volume.
		Assert.True(S.Game.MainAudioMixer.GetFloat("MasterVolume", out Volume));
		return Volume;
	}

	private void PauseInGame()
	{
		// Pausing is only reachable from a running game, so the game is entered first.
		EnterGame();
		S.Tap("PauseGame");
	}

	// Job 2
	[Fact]
	public void SaveDataWritesEachVehicleUnderItsOwnKeyAndBootReadsThemBack()
	{
		PauseInGame();
		S.Tap("ChangeControls");
		S.Save.PlayerVehicleData[1].MilesDriven = 12.5f;
		S.Save.PlayerVehicleData[1].IsDestroyed = true;
		S.Tap("SelectJoystickControls");
		// Each vehicle's data is stored under its own indexed key, and the combined unindexed key
		// must not exist.
		Assert.True(PlayerPrefs.HasKey("SavedData_VehicleData0"));
		Assert.True(PlayerPrefs.HasKey("SavedData_VehicleData1"));
		Assert.False(PlayerPrefs.HasKey("SavedData_VehicleData"));
		// After the restart, the values are read back from the per-vehicle keys, and vehicle 0
		// keeps its default of not destroyed.
		Restart();
		Assert.Equal(12.5f, S.Save.PlayerVehicleData[1].MilesDriven);
		Assert.True(S.Save.PlayerVehicleData[1].IsDestroyed);
		Assert.False(S.Save.PlayerVehicleData[0].IsDestroyed);
	}

	[Fact]
	public void SaveFailedSerialisationIsNeverWrittenSoTheOldSaveIsKept()
	{
		S.Tap("OptionsMenu");
		S.Tap("ToggleHandedMode");
		// The settings string that holds the handed-mode change is captured before the failed
		// write is tried.
		string Before = PlayerPrefs.GetString("SavedData_Settings");
		// Passing the save manager itself to EncryptData is expected to make serialisation fail
		// and return an empty string.
		string Failed = S.Save.EncryptData(S.Save);
		S.Save.SaveEncryptedString(SaveDataManager.SaveDataTypes.SavedData_Settings, Failed);
		Assert.Equal(string.Empty, Failed);
		// Writing the empty result must leave the stored settings unchanged, so the handed-mode
		// change survives the restart.
		Assert.Equal(Before, PlayerPrefs.GetString("SavedData_Settings"));
		Restart();
		Assert.False(S.Save.PlayerSettings.IsRightHanded);
	}

	[Fact]
	public void DebugNukeWipesEverySaveAndQuits()
	{
		S.Player.AdjustPlayerCash(4000);
		S.Tap("OptionsMenu");
		S.Tap("ToggleHandedMode");
		S.Tap("ToggleDebug");
		// The nuke button appears only after the debug toggle, and the tap must report that it hit
		// the button.
		Assert.True(S.Tap("DebugNukeDataAndPurchases"));
		Assert.True(Application.QuitRequested);
		Assert.False(PlayerPrefs.HasKey("SavedData_Analytics"));
		Restart();
		// After the nuke, cash returns to the starting 500 instead of 500 plus 4000, handedness
		// returns to right-handed and debug mode is off.
		Assert.Equal(500, S.Player.GetPlayerCash());
		Assert.True(S.Save.PlayerSettings.IsRightHanded);
		Assert.False(S.Save.PlayerAnalytics.DebugMode);
	}

	[Fact]
	public void DebugNukeWipesTheMilesDriven()
	{
		S.Vehicles.TotalDriveDistance = 12.5f;
		S.Tap("OptionsMenu");
		S.Tap("ToggleDebug");
		S.Tap("DebugNukeDataAndPurchases");
		Restart();
		// The drive distance is set directly rather than driven, and it must be zero after the
		// nuke and a restart.
		Assert.Equal(0f, S.Vehicles.TotalDriveDistance);
	}

	// Job 3
	[Fact]
	public void ScreenSwitchLogsEachScreenAndShowsOrHidesTheBanner()
	{
		// The banner is visible on the main menu at start and must hide on vehicle selection.
		Assert.True(S.Ads.BannerIsVisible);
		S.Tap("StartGameMap1");
		Assert.True(Shown(Screen.BikeSelect));
		Assert.False(Shown(Screen.Menu));
		Assert.True(S.Screens.BikeSelectionBikes.activeSelf);
		Assert.False(S.Ads.BannerIsVisible);
		Assert.Contains("Screen: Vehicle Selection", S.Analytics.Logged);
		S.Tap("SelectBike");
		// The wait lets the bike selection finish before the control choice is offered.
		S.Wait(6);
		S.Tap("SelectJoystickControls");
		Assert.True(Shown(Screen.Ingame));
		Assert.False(S.Screens.BikeSelectionBikes.activeSelf);
		Assert.True(S.Ads.BannerIsVisible);
		Assert.Contains("Screen: Ingame", S.Analytics.Logged);
	}

	[Fact]
	public void ScreenPastTheListIsInactiveAndHidingAHiddenScreenIsIgnored()
	{
		// Unknown lies past the list of screens, so it reports as not shown instead of throwing.
		Assert.False(Shown(Screen.Unknown));
		// Options is not open here, so hiding it must change nothing; the two frames let any
		// deferred screen change run.
		S.Screens.HideScreen(Screen.Options);
		S.Frames(2);
		Assert.True(Shown(Screen.Menu));
		Assert.True(S.Screens.IsScreenTopmost(Screen.Menu));
		S.Back();
		Assert.True(S.Screens.IsScreenTopmost(Screen.Backscreen));
		// Hiding the back screen leaves the menu topmost again, which shows that the screen stack
		// is restored.
		S.Screens.HideScreen(Screen.Backscreen);
		Assert.True(S.Screens.IsScreenTopmost(Screen.Menu));
	}

	// Job 4
	[Fact]
	public void PopupYesRunsItsCallbackAndNoClosesAndRestoresTheBanner()
	{
		S.Tap("AboutMoney");
		Assert.Equal("About Money", S.Popup.TitleLabel.text);
		Assert.Equal("Get More Money", S.Popup.YesLabel.text);
		Assert.Equal("Close", S.Popup.NoLabel.text);
		// While a popup is open the banner is hidden, and closing with No must bring it back
		// without running the Yes callback.
		Assert.False(S.Ads.BannerIsVisible);
		S.Tap("PopupMessageNoButton");
		Assert.False(S.Popup.Container.activeSelf);
		Assert.False(Shown(Screen.MoreCoins));
		Assert.True(S.Ads.BannerIsVisible);
		S.Tap("AboutMoney");
		S.Tap("PopupMessageYesButton");
		Assert.False(S.Popup.Container.activeSelf);
		Assert.True(Shown(Screen.MoreCoins));
	}

	[Fact]
	public void PopupClickBlockShowsForItsTimeOnEitherLayoutThenFadesAway()
	{
		GameObject Block = S.Popup.ClickBlockWidget.gameObject;
		S.Tap("WatchRewardAdvert");
		Assert.Equal("Money Rewarded!", S.Popup.TitleLabel.text);
		Assert.True(Block.activeSelf);
		// The click block goes away within 0.9 seconds on both the single-button reward popup and
		// the Yes/No quit popup.
		S.Wait(0.9f);
		Assert.False(Block.activeSelf);
		// The reward popup is dismissed before a game is entered for the second layout.
		Yes();
		PauseInGame();
		S.Tap("GoMainMenu");
		Assert.True(S.Popup.YesContainer.activeSelf);
		Assert.True(Block.activeSelf);
		S.Wait(0.9f);
		Assert.False(Block.activeSelf);
	}

	[Fact]
	public void PopupCallbackThatOpensAnotherPopupKeepsIt()
	{
		S.Tap("OptionsMenu");
		S.Tap("ToggleFastGraphics");
		// Confirming runs a callback that opens a second, Ok-only popup, and closing the first
		// popup must not hide that second one.
		S.Tap("PopupMessageYesButton");
		Assert.True(S.Save.PlayerAnalytics.FastGraphicsMode);
		Assert.True(S.Popup.Container.activeSelf);
		Assert.Equal("Fast Graphics Mode Enabled!", S.Popup.TitleLabel.text);
		Assert.True(S.Popup.OkContainer.activeSelf);
		Assert.False(S.Popup.YesContainer.activeSelf);
		// The Ok button is the same object as the Yes button, so the same tap closes it.
		S.Tap("PopupMessageYesButton");
		Assert.False(S.Popup.Container.activeSelf);
	}

	[Fact]
	public void FastGraphicsCheckboxShowsTheSettingOnceThePopupIsAnswered()
	{
		S.Tap("OptionsMenu");
		S.Tap("ToggleFastGraphics");
		// The checkbox is read after the confirmation is answered. The next Yes dismisses the
		// follow-up Ok popup, and the last Yes confirms switching back off.
		Yes();
		Assert.Equal("checkmark", Checkbox("ToggleFastGraphics"));
		Yes();
		S.Tap("ToggleFastGraphics");
		Yes();
		Assert.Equal("cross", Checkbox("ToggleFastGraphics"));
	}

	// Job 8
	[Fact]
	public void PauseStopsTimeAndUnpauseResumes()
	{
		PauseInGame();
		Assert.True(Shown(Screen.Pause));
		Assert.Equal(0f, Time.timeScale);
		// While paused the master mixer volume is -80, and unpausing sets it back to 0 along with
		// a time scale of 1.
		Assert.Equal(-80f, MasterVolume());
		S.Tap("UnPauseGame");
		Assert.True(Shown(Screen.Ingame));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0f, MasterVolume());
		Assert.False(S.Game.IsPaused);
	}

	[Fact]
	public void OptionsBackReturnsToMenuOrPauseByLastScreen()
	{
		S.Tap("OptionsMenu");
		Assert.True(Shown(Screen.Options));
		S.Tap("OptionsBack");
		Assert.True(Shown(Screen.Menu));
		// Pausing changes the last screen, so the same back button now returns to Pause instead of
		// Menu.
		PauseInGame();
		S.Tap("OptionsMenu");
		S.Tap("OptionsBack");
		Assert.True(Shown(Screen.Pause));
		Assert.False(Shown(Screen.Options));
	}

	[Fact]
	public void BackKeyTogglesBackscreenOnMenuWhoseButtonsRateAndQuit()
	{
		StringWriter Log = new StringWriter();
		TextWriter Out = Console.Out;
		// Console output is captured only for the back press that loads the square ad, then
		// restored at once so later output goes to the usual console.
		Console.SetOut(Log);
		S.Back();
		Console.SetOut(Out);
		Assert.True(Shown(Screen.Backscreen));
		Assert.True(Shown(Screen.Menu));
		UIWidget SquareAd = Scene.Find("SquareAd").GetComponent<UIWidget>();
		// 300 x 250 density-independent units at the phone's density of 320, placed in them
		Assert.Equal(600, SquareAd.width);
		Assert.Equal(500, SquareAd.height);
		Assert.Contains("load banner MediumRectangle at 170,55, shown", Log.ToString());
		// The ad placement log must not report a failed DPI check for the phone's density.
		Assert.DoesNotContain("DPI checks failed", Log.ToString());
		Assert.True(S.Ads.BannerIsVisible);
		// The URL is cleared so the assertion sees only the link opened by this tap.
		Application.LastOpenedURL = null;
		S.Tap("BackscreenRate");
		Assert.Equal("https://play.google.com/store/apps/details?id=" + Application.identifier, Application.LastOpenedURL);
		S.Back();
		Assert.False(Shown(Screen.Backscreen));
		// Closing the back screen from the menu leaves time running.
		Assert.Equal(1f, Time.timeScale);
		// The back screen is opened again so its quit button can be tapped.
		S.Back();
		S.Tap("BackscreenQuit");
		Assert.True(Application.QuitRequested);
	}

	[Fact]
	public void BackKeyInGamePausesThenBackscreenClosesKeepingThePause()
	{
		EnterGame();
		S.Back();
		Assert.True(Shown(Screen.Pause));
		Assert.Equal(0f, Time.timeScale);
		// A second back press on the pause screen opens the back screen over it, and closing that
		// must keep the game paused at a time scale of 0.
		S.Back();
		Assert.True(Shown(Screen.Backscreen));
		S.Back();
		Assert.False(Shown(Screen.Backscreen));
		Assert.True(S.Screens.IsScreenTopmost(Screen.Pause));
		Assert.True(S.Game.IsPaused);
		Assert.Equal(0f, Time.timeScale);
	}

	// Job 9
	[Fact]
	public void QuitToMenuFromPauseAsksThenHidesTheVehicleAtTheMenu()
	{
		PauseInGame();
		S.Tap("GoMainMenu");
		Assert.Equal("Quit to Menu?", S.Popup.TitleLabel.text);
		S.Tap("PopupMessageNoButton");
		Assert.True(Shown(Screen.Pause));
		// Answering No keeps the pause screen and the spawned vehicle. Answering Yes removes the
		// vehicle and restores the time scale at the menu.
		Assert.True(Scene.Find("Vehicle0") != null);
		S.Tap("GoMainMenu");
		S.Tap("PopupMessageYesButton");
		Assert.True(Shown(Screen.Menu));
		Assert.False(Shown(Screen.Pause));
		Assert.Null(Scene.Find("Vehicle0"));
		Assert.Equal(1f, Time.timeScale);
	}

	// Job 10
	[Fact]
	public void ControlSchemeChosenFromPauseIsAppliedAndSaved()
	{
		PauseInGame();
		S.Tap("ChangeControls");
		Assert.True(Shown(Screen.ControlSelectAdvanced));
		// The log length is recorded so only entries added by the control choice are checked.
		int Logged = S.Analytics.Logged.Count;
		S.Tap("SelectTiltControls");
		Assert.True(Shown(Screen.Ingame));
		// The pause screen it replaced is not taken for the one in focus
		Assert.DoesNotContain("Screen: Pause", S.Analytics.Logged.GetRange(Logged, S.Analytics.Logged.Count - Logged));
		Assert.True(S.Game.TiltControlsContainer.activeSelf);
		Assert.False(S.Game.ButtonPressControlsContainer.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Restart();
		// The chosen scheme and the fact that a choice was made are both saved, and the tilt
		// container is active again after the restart.
		Assert.Equal(GameManager.ControlMethods.Tilt, S.Save.PlayerSettings.ControlMethod);
		Assert.True(S.Save.PlayerAnalytics.HasSelectedControls);
		Assert.True(S.Game.TiltControlsContainer.activeSelf);
	}

	// Job 12
	[Fact]
	public void SoundAndMusicTogglesMuteTheirSourcesAndAreSaved()
	{
		S.Tap("OptionsMenu");
		S.Tap("ToggleMusic");
		// Muting music leaves sound effects on, and each toggle mutes only its own sources.
		Assert.True(Source(SoundManager.SoundList.MenuMusic).mute);
		Assert.False(Source(SoundManager.SoundList.ConfirmSelect).mute);
		Assert.Equal("cross", Checkbox("ToggleMusic"));
		S.Tap("ToggleSound");
		Assert.True(Source(SoundManager.SoundList.ConfirmSelect).mute);
		Restart();
		Assert.False(S.Save.PlayerSettings.SoundEnabled);
		Assert.False(S.Save.PlayerSettings.MusicEnabled);
		// Both settings survive the restart, and the music source is muted again from the loaded
		// settings.
		Assert.True(Source(SoundManager.SoundList.MenuMusic).mute);
		S.Tap("OptionsMenu");
		S.Tap("ToggleMusic");
		S.Tap("ToggleSound");
		Assert.False(Source(SoundManager.SoundList.MenuMusic).mute);
		Assert.False(Source(SoundManager.SoundList.ConfirmSelect).mute);
		Assert.Equal("checkmark", Checkbox("ToggleSound"));
	}

	[Fact]
	public void OptionTogglesFlipTheirSettingAndSaveIt()
	{
		S.Tap("OptionsMenu");
		S.Tap("ToggleAimAssist");
		// Turning aim assist off shows no popup, while turning it back on shows a confirmation.
		Assert.False(S.Game.UseAimAssist);
		Assert.False(S.Popup.Container.activeSelf);
		S.Tap("ToggleAimAssist");
		Assert.Equal("Aim Assist Enabled!", S.Popup.TitleLabel.text);
		S.Tap("PopupMessageYesButton");
		S.Tap("ToggleNotifications");
		Assert.Equal("cross", Checkbox("ToggleNotifications"));
		// The nuke button exists only while debug mode is on.
		Assert.Null(Scene.Find("DebugNukeDataAndPurchases"));
		S.Tap("ToggleDebug");
		Assert.NotNull(Scene.Find("DebugNukeDataAndPurchases"));
		S.Tap("ToggleHandedMode");
		Assert.Equal("Switch to right handed mode", S.Game.HandedModeLabel.text);
		Assert.True(S.Game.LeftHandedObjects[0].activeSelf);
		Assert.False(S.Game.RightHandedObjects[0].activeSelf);
		S.Tap("ToggleTutorials");
		Assert.False(S.Save.PlayerAnalytics.DoShowInitialTutorial);
		// The hint flag is set by hand to show that turning tutorials back on clears it. The third
		// toggle leaves tutorials off for the restart.
		S.Save.PlayerAnalytics.HasHadResetVehicleHint = true;
		S.Tap("ToggleTutorials");
		Assert.False(S.Save.PlayerAnalytics.HasHadResetVehicleHint);
		S.Tap("ToggleTutorials");
		Restart();
		Assert.False(S.Save.PlayerAnalytics.DoShowInitialTutorial);
		Assert.True(S.Save.PlayerAnalytics.DebugMode);
		Assert.True(S.Save.PlayerSettings.UseAimAssist);
		Assert.True(S.Game.LeftHandedObjects[0].activeSelf);
		Assert.False(S.Game.IsNotificationsEnabled());
	}

	[Fact]
	public void FastGraphicsAsksBeforeSwitchingAndNoKeepsIt()
	{
		S.Tap("OptionsMenu");
		S.Tap("ToggleFastGraphics");
		Assert.Equal("Enable Fast Graphics Mode?", S.Popup.TitleLabel.text);
		// The setting does not change until the popup is answered, and answering No leaves the
		// checkbox at cross.
		Assert.False(S.Save.PlayerAnalytics.FastGraphicsMode);
		S.Tap("PopupMessageNoButton");
		Assert.False(S.Save.PlayerAnalytics.FastGraphicsMode);
		Assert.Equal("cross", Checkbox("ToggleFastGraphics"));
	}

	[Fact]
	public void SensitivityBarSavesOnDragEndClampedToTenToThirty()
	{
		S.Tap("OptionsMenu");
		UIScrollBar Bar = Scene.Find("SensitivityBar").GetComponent<UIScrollBar>();
		Bar.value = 0.75f;
		// Moving the bar changes the live sensitivity at once, while the saved value keeps its
		// previous 17.
		Assert.Equal(23.5f, S.Game.RotationSensitivity, 3);
		Assert.Equal(17f, S.Save.PlayerSettings.RotationSensitivity);
		// Releasing the press ends the drag, and only then is the value saved.
		S.Press("SensitivityBar", false);
		Assert.Equal(23.5f, S.Save.PlayerSettings.RotationSensitivity, 3);
		// Bar values outside 0 to 1 are saved clamped: 2 gives 30 and -1 gives 10, and the restart
		// loads 10.
		Bar.value = 2f;
		S.Press("SensitivityBar", false);
		Assert.Equal(30f, S.Save.PlayerSettings.RotationSensitivity);
		Bar.value = -1f;
		S.Press("SensitivityBar", false);
		Assert.Equal(10f, S.Save.PlayerSettings.RotationSensitivity);
		Restart();
		Assert.Equal(10f, S.Game.RotationSensitivity);
	}

	// Job 13
	[Fact]
	public void HelpPopupsShowTheirTextAndMoreGamesOpensItsLink()
	{
		S.Tap("ShowAboutDialog");
		Assert.Equal("About", S.Popup.TitleLabel.text);
		Assert.Equal("Ok", S.Popup.OkLabel.text);
		S.Tap("PopupMessageYesButton");
		S.Tap("AboutJobs");
		Assert.Equal("About Jobs", S.Popup.TitleLabel.text);
		S.Tap("PopupMessageYesButton");
		Assert.False(S.Popup.Container.activeSelf);
		Application.LastOpenedURL = null;
		S.Tap("MoreGames");
		// The more-games button must open exactly the configured URL.
		Assert.Equal(S.Game.MoreGamesURL, Application.LastOpenedURL);
		EnterGame();
		S.Tap("AboutStatusWarnings");
		Assert.Equal("About Status Warnings", S.Popup.TitleLabel.text);
	}

	// Job 14: with no controller in use, the pause highlight is cleared
	[Fact]
	public void PadHighlightIsClearedEachTimeThePauseScreenOpensInTouchMode()
	{
		PauseInGame();
		// Screens are looked up by casting the enum to an index; the pause screen is expected to
		// hold four button sprites.
		UISprite[] PauseButtons = S.Screens.ScreenObj[(int)Screen.Pause].GetComponentsInChildren<UISprite>();
		Assert.Equal(4, PauseButtons.Length);
		// The gray color stands for a controller highlight, which reopening the pause screen in
		// touch mode must reset to white on every button.
		PauseButtons[1].color = Color.gray;
		S.Tap("UnPauseGame");
		S.Tap("PauseGame");
		foreach (UISprite Button in PauseButtons)
		{
			Assert.Equal(Color.white, Button.color);
		}
	}

	// Issue 5: in-game messages and fades
	[Fact]
	public void IngameMessageHidesAfterItsTime()
	{
		EnterGame();
		S.Tap("NextCameraAngle");
		Assert.Equal("1st Person Camera", Label("IngameMessage"));
		// The camera message is still shown 0.8 seconds in and gone by 1.4 seconds.
		S.Wait(0.8f);
		Assert.NotNull(Scene.Find("IngameMessage"));
		S.Wait(0.6f);
		Assert.Null(Scene.Find("IngameMessage"));
	}

	[Fact]
	public void IngameMessageStaysWhileAutoHideIsOff()
	{
		EnterGame();
		Collider Car = S.Vehicles.GetActiveVehicle().Container.GetComponentInChildren<Collider>();
		// Sending OnTriggerEnter with the car's collider acts as if the car drove over the gem.
		Scene.Find("Gem0").SendMessage("OnTriggerEnter", Car);
		Assert.StartsWith("Stolen gem recovered!", Label("IngameMessage"));
		// This message is shown with auto-hide off, so it is still present after ten seconds.
		S.Wait(10);
		Assert.StartsWith("Stolen gem recovered!", Label("IngameMessage"));
	}

	[Fact]
	public void MusicFadesEndAtTheirTargets()
	{
		S.Tap("StartGameMap2");
		S.Wait(6);
		ChooseControls();
		S.Player.AdjustPlayerCash(5000);
		// Extra cash and 720 seconds of play time lead to the more-vehicles popup within two
		// frames.
		S.Save.PlayerAnalytics.TotalIngamePlayTime = 720;
		S.Frames(2);
		Assert.Equal("There's more vehicles to try!", S.Popup.TitleLabel.text);
		S.Tap("PopupMessageYesButton");
		AudioSource Shop = Source(SoundManager.SoundList.ShopMusic);
		Assert.True(Shop.isPlaying);
		// Right after the shop opens the music is partway through fading in, and one second later
		// it reaches exactly 1.
		Assert.InRange(Shop.volume, 0.01f, 0.99f);
		S.Wait(1);
		Assert.Equal(1f, Shop.volume);
		S.Tap("SelectBike");
		// Leaving the shop fades the music to exactly 0 and then stops it.
		S.Wait(1.2f);
		Assert.Equal(0f, Shop.volume);
		Assert.False(Shop.isPlaying);
	}
}
