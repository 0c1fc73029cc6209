/*
 * Boot lands on the menu, and both the cash (500 + 1000 = 1500) and the handedness toggle are
 * still set after Restart.
 */
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void BootReachesMenuWithSettingsAndCashSavedByEarlierRun()
	{
		Assert.True(S.Screens.IsScreenActive(ScreenManager.ScreenType.Menu));
		S.Player.AdjustPlayerCash(1000);
		S.Tap("OptionsMenu");
		S.Tap("ToggleHandedMode");
		Restart();
		Assert.True(S.Screens.IsScreenActive(ScreenManager.ScreenType.Menu));
		Assert.Equal(1500, S.Player.GetPlayerCash());
		Assert.False(S.Save.PlayerSettings.IsRightHanded);
	}
}
