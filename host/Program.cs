using System;
using UnityEngine;

/// <summary>
/// The engine's part: loads the scene, then runs frames of 1/60 s as the typed commands ask (tap,
/// press, release, drag, tilt, stick, pad, key, back, wait, look, quit). End of input, or the game asking to quit, quits as quit does.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Scene Game = Scene.Build();
		string Line;
		while (!Application.QuitRequested && (Line = Console.ReadLine()) != null && Game.Run(Line))
		{
		}
		Game.Quit();
	}
}
