/*
 * Host: does the engine's part. Starts the game as a player would: boots the engine with the
 * project's scenes, runs a few frames (the preload scene opens the main menu by itself), then
 * reads typed commands from standard input, one frame after each, until the input ends or the
 * game quits. UNITY_PREFS, UNITY_PLATFORM, UNITY_REACHABILITY and PHOTON_SERVER are read by the
 * stand-ins; UNITY_SCREEN ("WxH") sets the window size at start.
 */
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Game.Boot();
		Game.Frames(3);
		Game.echo = Console.Out;
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
			Game.Command(line);
		if (!Engine.quitRequested) Application.Quit();
		return 0;
	}
}
