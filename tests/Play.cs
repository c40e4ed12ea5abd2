using System;
using System.IO;
using UnityEngine;
using Xunit;

// Starts the game through the host on a save of its own, as a new player (or a returning one) does.
public static class Play
{
	public static GameHost Start(string prefs = null)
	{
		// GameOps is kept on this machine: with no server of the test's own it runs offline.
		if (Environment.GetEnvironmentVariable("GAMEOPS_URL") == null)
		{
			// Set only when unset, so a server URL given by the environment is kept.
			Environment.SetEnvironmentVariable("GAMEOPS_URL", "http://127.0.0.1:9/");
		}
		EngineHost.Reset();
		// With no save given, a new file makes a new player.
		EngineHost.PlayerPrefsPath = prefs ?? NewPrefs();
		GameHost host = new GameHost();
		Assert.Equal("ready", host.Start());
		return host;
	}

	public static string NewPrefs()
	{
		// A fresh GUID per call, so tests never share a save file.
		return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".json");
	}

	// Clicks and checks that the click went through.
	public static void Click(this GameHost host, params string[] paths)
	{
		foreach (string path in paths)
		{
			// The host answers "clicked" on success and "cannot click ..." with the reason
			// otherwise.
			Assert.StartsWith("clicked", host.Click(path));
		}
	}
}
