using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the scene the program runs, on a save file of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected Scene S;
	private readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", PrefsPath);
		HostLoop.Exceptions.Clear();
		S = Scene.Build();
	}

	/// <summary>
	/// Quits as the program does and starts it again on the same save.
	/// </summary>
	protected void Restart()
	{
		S.Quit();
		S = Scene.Build();
	}

	/// <summary>
	/// From the menu through the vehicle selection into the game, driving; on the first entry
	/// the buttons are chosen as the controls.
	/// </summary>
	protected void EnterGame()
	{
		S.Tap("StartGameMap1");
		S.Tap("SelectBike");
		S.Wait(6);
		ChooseControls();
	}

	/// <summary>
	/// The buttons chosen as the controls, when the first entry asks.
	/// </summary>
	protected void ChooseControls()
	{
		if (Shown(ScreenManager.ScreenType.ControlSelectAdvanced))
		{
			S.Tap("SelectJoystickControls");
		}
	}

	protected bool Shown(ScreenManager.ScreenType Type)
	{
		return S.Screens.IsScreenActive(Type);
	}

	/// <summary>
	/// Yes (or Ok) on the popup.
	/// </summary>
	protected void Yes()
	{
		S.Tap("PopupMessageYesButton");
	}

	protected static string Label(string Name)
	{
		return Scene.Find(Name).GetComponent<UILabel>().text;
	}

	public void Dispose()
	{
		Assert.Empty(HostLoop.Exceptions);
		File.Delete(PrefsPath);
	}
}
