using System;

/// <summary>
/// The engine's part: loads the scene, then runs frames of 1/60 s as the typed commands ask (tap,
/// press, release, back, wait, look, quit). End of input quits as quit does.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Scene Game = Scene.Build();
		string Line;
		while ((Line = Console.ReadLine()) != null && Game.Run(Line))
		{
		}
		Game.Quit();
	}
}
