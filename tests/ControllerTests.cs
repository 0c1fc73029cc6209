/*
 * Checks controller and keyboard navigation of the game's screens. Each test makes calls on S and
 * HostLoop, then asserts on which screens are shown, on label text, on highlight colours and on
 * game flags. Most tests call S.Pad with the Xbox constant before any key, so the pad is set
 * before the first input. Many reach play through EnterGame or OfferJob first, and that order
 * decides which screen the keys act on. The two backscreen tests use BackscreenWithUnloadedImage,
 * which edits the highlight handler's button list before the backscreen opens.
 */
using UnityEngine;
using Xunit;
using Screen = ScreenManager.ScreenType;

/// <summary>
/// Job 14: game controllers and the keyboard, through the engine's input as the host sets it.
/// </summary>
public class ControllerTests : GameTest
{
	/// <summary>
	/// Pad name passed to S.Pad; the job-prompt test expects LB, RB and Y in its labels once this
	/// name is set.
	/// </summary>
	private const string Xbox = "Xbox Wireless Controller";

	/// <summary>
	/// The touch-button container: with a pad name set it is expected hidden, and after S.Pad()
	/// with no name it is expected shown.
	/// </summary>
	private GameObject TouchControls
	{
		get { return S.Game.ButtonPressControlsContainer; }
	}

	/// <summary>
	/// Turns on the debug option from the options menu before EnterGame, so that the
	/// DebugPromptMission tap is available in play. The final assert stops every caller from going
	/// on when no job prompt was opened.
	/// </summary>
	private void OfferJob()
	{
		S.Tap("OptionsMenu");
		S.Tap("ToggleDebug");
		S.Tap("OptionsBack");
		EnterGame();
		S.Tap("DebugPromptMission");
		Assert.True(S.Missions.MissionPromptContainer.activeSelf);
	}

	[Fact]
	public void DpadMovesTheHighlightAndConfirmRunsTheHighlightedButtonOnMenuPauseAndPopup()
	{
		S.Pad(Xbox);
		// One DownArrow from the first menu entry must tint StartGameMap2 away from white.
		S.Key(KeyCode.DownArrow);
		Assert.NotEqual(Color.white, Scene.Find("StartGameMap2").GetComponent<UISprite>().color);
		// Two confirms with a 6 second wait between them lead from the menu to the in-game screen
		// in this test.
		S.Key(KeyCode.JoystickButton0);
		S.Wait(6);
		S.Key(KeyCode.JoystickButton0);
		Assert.True(Shown(Screen.Ingame));
		S.Tap("AboutStatusWarnings");
		// This confirm must close the status-warnings popup that the tap just opened.
		S.Key(KeyCode.JoystickButton0);
		Assert.False(S.Popup.Container.activeSelf);
		// The popup's highlight, woken before, waits for the next press instead of taking this one
		S.Back();
		// From pause, one DownArrow then confirm reaches the quit entry and opens its popup.
		S.Key(KeyCode.DownArrow);
		S.Key(KeyCode.JoystickButton0);
		Assert.Equal("Quit to Menu?", S.Popup.TitleLabel.text);
		// Confirm on the popup's starting button answers yes and returns to the menu.
		S.Key(KeyCode.JoystickButton0);
		Assert.True(Shown(Screen.Menu));
	}

	[Fact]
	public void DpadWalksOnlyThePopupsShownButtonsAndReachesTheCoinsScreenAndBackscreenButtons()
	{
		S.Pad(Xbox);
		S.Tap("CoinScreenOpen");
		// Up from the first pack wraps to the close button
		S.Key(KeyCode.UpArrow);
		S.Key(KeyCode.JoystickButton0);
		// The close button took the confirm, so the coins screen is no longer shown.
		Assert.False(Shown(Screen.MoreCoins));
		S.Back();
		// Confirm on the backscreen's starting button must close the backscreen.
		S.Key(KeyCode.JoystickButton0);
		Assert.False(S.Game.IsBackscreenOpen);

		EnterGame();
		S.Back();
		// Same route to the quit popup as in the first test.
		S.Key(KeyCode.DownArrow);
		S.Key(KeyCode.JoystickButton0);
		Assert.Equal("Quit to Menu?", S.Popup.TitleLabel.text);
		// Yes, No, Yes, No: the Ok layout's hidden button is not among them
		S.Key(KeyCode.DownArrow);
		S.Key(KeyCode.DownArrow);
		S.Key(KeyCode.DownArrow);
		// Three steps over two shown buttons end on No. Confirm therefore closes the popup without
		// quitting, and pause stays shown.
		S.Key(KeyCode.JoystickButton0);
		Assert.False(S.Popup.Container.activeSelf);
		Assert.True(Shown(Screen.Pause));
	}

	[Fact]
	public void Sideways_OnTheSensitivityRowMovesTheBarInsteadOfTheHighlight()
	{
		// No pad is set here, so the arrows and Return act as keyboard input. Two DownArrows then
		// Return open options.
		S.Key(KeyCode.DownArrow);
		S.Key(KeyCode.DownArrow);
		S.Key(KeyCode.Return);
		Assert.True(Shown(Screen.Options));
		float Before = S.Game.RotationSensitivity;
		// UpArrow lands on the sensitivity row, where RightArrow adds 0.25 to RotationSensitivity
		// instead of moving the highlight. The value is compared to three decimals.
		S.Key(KeyCode.UpArrow);
		S.Key(KeyCode.RightArrow);
		Assert.Equal(Before + 0.25f, S.Game.RotationSensitivity, 3);
		// Return on the sensitivity row must leave options open.
		S.Key(KeyCode.Return);
		Assert.True(Shown(Screen.Options));
	}

	[Fact]
	public void PadButtonsInGameChangeTheCameraGetOutAndInAndTurnTheSirenOn()
	{
		EnterGame();
		S.Pad(Xbox);
		// JoystickButton2 switches the camera, JoystickButton3 toggles between on foot and
		// driving, and JoystickButton1 turns the siren on.
		S.Key(KeyCode.JoystickButton2);
		Assert.Equal("1st Person Camera", Label("IngameMessage"));
		S.Key(KeyCode.JoystickButton3);
		Assert.False(S.Game.IsInVehicleMode);
		S.Key(KeyCode.JoystickButton3);
		Assert.True(S.Game.IsInVehicleMode);
		S.Key(KeyCode.JoystickButton1);
		Assert.True(S.Vehicles.IsActiveVehicleSirenOn());
	}

	[Fact]
	public void PadStickDrivesTheCarAndOnFootWalksAndTurnsThePlayer()
	{
		EnterGame();
		S.Pad(Xbox);
		Transform Car = S.Vehicles.GetActiveVehicle().CarScript.transform;
		float Heading = Car.eulerAngles.y;
		// Full stick on both axes for 2 seconds must give a speed over 10 and a heading change
		// over 10 degrees. DeltaAngle keeps the comparison right across the 0/360 wrap of
		// eulerAngles.y, for example 355 to 10 counts as 15 degrees.
		HostLoop.Stick(1f, 1f);
		S.Wait(2f);
		Assert.True(S.Vehicles.GetSpeed() > 10f);
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(Heading, Car.eulerAngles.y)) > 10f);
		// The stick stays held after getting out, so in 1 second the walker must both move over 2
		// units and turn over 10 degrees.
		S.Key(KeyCode.JoystickButton3);
		Vector3 Start = S.Walker.GetPosition();
		Heading = S.Walker.transform.eulerAngles.y;
		S.Wait(1f);
		Assert.True(Vector3.Distance(Start, S.Walker.GetPosition()) > 2f);
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(Heading, S.Walker.transform.eulerAngles.y)) > 10f);
	}

	[Fact]
	public void JobPromptNamesThePadButtonsAndLeftBumperAccepts()
	{
		S.Pad(Xbox);
		OfferJob();
		Assert.Equal("Accept [[c]LB[/c]]", Label("AcceptMissionPrompt"));
		Assert.Equal("Decline [[c]RB[/c]]", Label("DeclineMissionPrompt"));
		// JoystickButton4 is the accept press, matching the LB label above.
		S.Key(KeyCode.JoystickButton4);
		Assert.Equal("Drive to the reported shootout!", S.Missions.MissionBriefLabel.text);
		// With the vehicle placed at z 285 and two frames run, the tutorial hint must name the
		// pad's Y button.
		S.Vehicles.GetActiveVehicle().Container.transform.position = new Vector3(0f, 0f, 285f);
		S.Frames(2);
		Assert.Equal("Press [[c]Y[/c]] to get out and take down the suspect!", Label("TutorialController1"));
	}

	[Fact]
	public void PadSwapsTouchControlsOutAndBackAndTheKeyboardComesInOnItsKeysNotOnBack()
	{
		EnterGame();
		S.Pad(Xbox);
		Assert.False(TouchControls.activeSelf);
		// S.Pad() with no name brings the touch controls back.
		S.Pad();
		Assert.True(TouchControls.activeSelf);
		// Opening pause with Back keeps the touch controls shown; only the DownArrow after it
		// hides them.
		S.Back();
		Assert.True(Shown(Screen.Pause));
		Assert.True(TouchControls.activeSelf);
		S.Key(KeyCode.DownArrow);
		Assert.False(TouchControls.activeSelf);
		// With the keyboard now in use, the ChangeControls tap must open the keyboard controls
		// popup.
		S.Tap("ChangeControls");
		Assert.Equal("Keyboard Controls", S.Popup.TitleLabel.text);
	}

	[Fact]
	public void AlwaysAskingForTheControlsSkipsTheChoiceWithAPadAndPlays()
	{
		// With a pad set, the forced control choice must be skipped, and play starts unpaused
		// after the 6 second wait.
		S.Game.AlwaysAskControlSelection = true;
		S.Pad(Xbox);
		S.Tap("StartGameMap1");
		S.Tap("SelectBike");
		S.Wait(6);
		Assert.True(Shown(Screen.Ingame));
		Assert.False(S.Game.IsPaused);
	}

	/// <summary>
	/// The backscreen's highlight on an Android TV build, with a cross-promotion image that has not
	/// loaded put in at that place among its buttons (or alone).
	/// </summary>
	private ScreenOptionHighlightHandler BackscreenWithUnloadedImage(int At, bool Alone)
	{
		ScreenOptionHighlightHandler Handler = S.Screens.ScreenObj[(int)Screen.Backscreen].GetComponent<ScreenOptionHighlightHandler>();
		if (Alone)
		{
			Handler.Buttons.Clear();
		}
		GameObject Image = new GameObject("CrossPromotion");
		Handler.Buttons.Insert(At, new ScreenButtons { IASTexture = Image.AddComponent<UITexture>(), IASHandler = Image.AddComponent<IAS_Handler>() });
		S.Game.IsAndroidTVBuild = true;
		S.Pad(Xbox);
		S.Back();
		return Handler;
	}

	[Fact]
	public void DpadSkipsAnImageStillLoadingInTheWayItMoves()
	{
		ScreenOptionHighlightHandler Handler = BackscreenWithUnloadedImage(1, false);
		// Highlight tint, compared exactly against the sprite colours.
		Color Highlight = new Color(0.53f, 0.25f, 0f, 0.59f);
		Assert.Equal(Highlight, Handler.Buttons[0].ButtonSprite.color);
		// Index 1 is the image, so DownArrow from 0 must land on 2 and UpArrow from 2 must return
		// to 0. Both moves skip index 1, and the tint must leave index 2.
		S.Key(KeyCode.DownArrow);
		Assert.Equal(Highlight, Handler.Buttons[2].ButtonSprite.color);
		S.Key(KeyCode.UpArrow);
		Assert.Equal(Highlight, Handler.Buttons[0].ButtonSprite.color);
		Assert.NotEqual(Highlight, Handler.Buttons[2].ButtonSprite.color);
	}

	[Fact]
	public void DpadOnABackscreenHoldingOnlyAnImageStillLoadingDoesNothing()
	{
		BackscreenWithUnloadedImage(0, true);
		// With the image as the only entry, neither DownArrow nor confirm may act, so the
		// backscreen stays shown.
		S.Key(KeyCode.DownArrow);
		S.Key(KeyCode.JoystickButton0);
		Assert.True(Shown(Screen.Backscreen));
	}

	[Fact]
	public void BackKeyWorksAgainAfterTheJobPromptClosesWithoutBeingUsed()
	{
		S.Pad(Xbox);
		OfferJob();
		S.Tap("PauseGame");
		S.Tap("GoMainMenu");
		// After the prompt is left unused and play is quit to the menu, Back must again open the
		// backscreen.
		Yes();
		S.Back();
		Assert.True(Shown(Screen.Backscreen));
	}
}
