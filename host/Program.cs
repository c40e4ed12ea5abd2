using System;
using System.IO;
using UnityEngine;

// The start: runs the game and answers the player's commands, one a line, on standard output.
public static class Program
{
	public static int Main()
	{
		string prefs = Environment.GetEnvironmentVariable("GAME_PREFS");
		EngineHost.PlayerPrefsPath = string.IsNullOrEmpty(prefs) ? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json") : prefs;
		GameHost host = new GameHost();
		Console.WriteLine(host.Start());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0)
			{
				continue;
			}
			string answer = host.Execute(line);
			if (answer == null)
			{
				break;
			}
			Console.WriteLine(answer);
		}
		host.Quit();
		return 0;
	}
}
