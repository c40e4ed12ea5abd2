/*
 * Tests the game's GameOps client against a real HTTP server process on a loopback port, against
 * that port closed, and against an HttpListener that answers with an error. The constructor
 * reserves a free port and points GAMEOPS_URL at it before any game start. StartServer launches
 * GameOpsServer.dll with that port and collects its stdout lines in `received`; tests then count
 * matching lines with Received to check what reached the server. Until pumps engine frames,
 * because the requests finish asynchronously. Dispose kills the server and clears the variable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

// GameOps against the server stand-in (a child process on a free loopback port), and without it (the same port, closed).
public class GameOpsTests : IDisposable
{
	readonly int port;
	/// <summary>
	/// Null while no server runs; StopServer resets it, so one test can start the server, stop it,
	/// and go on offline.
	/// </summary>
	Process server;
	/// <summary>
	/// Filled from the process's output thread and read from the test thread, so every access takes
	/// a lock on it.
	/// </summary>
	readonly List<string> received = new List<string>();

	public GameOpsTests()
	{
		// Port 0 makes the OS pick any free port, and the listener is stopped at once so the port
		// is left free. While nothing is bound to it, requests fail, which gives the offline
		// cases.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		Environment.SetEnvironmentVariable("GAMEOPS_URL", "http://127.0.0.1:" + port + "/");
	}

	public void Dispose()
	{
		StopServer();
		Environment.SetEnvironmentVariable("GAMEOPS_URL", null);
	}

	void StartServer()
	{
		// TrimEnd keeps GetFileName from returning an empty name on a trailing separator.
		string bin = AppContext.BaseDirectory.TrimEnd('/', '\\');
		// With bin as <root>/tests/bin/<config>/<framework>, the four ".." reach <root>, and the
		// same config and framework folder names then pick
		// <root>/stubs/GameOpsServer/bin/<config>/<framework>/GameOpsServer.dll.
		string dll = Path.Combine(bin, "..", "..", "..", "..", "stubs", "GameOpsServer", "bin", Path.GetFileName(Path.GetDirectoryName(bin)), Path.GetFileName(bin), "GameOpsServer.dll");
		server = new Process { StartInfo = new ProcessStartInfo("dotnet") { ArgumentList = { dll, port.ToString() }, RedirectStandardOutput = true, UseShellExecute = false } };
		// e.Data is null once the stream closes; it is stored as "" so the Contains in Received
		// does not throw.
		server.OutputDataReceived += (s, e) => { lock (received) received.Add(e.Data ?? ""); };
		server.Start();
		// Without BeginOutputReadLine the OutputDataReceived handler is never raised.
		server.BeginOutputReadLine();
		// Waits for the start banner, so no request is sent before the server listens.
		Until(() => Received("GameOps server on") == 1);
	}

	void StopServer()
	{
		// Kill(true) ends the whole process tree, and WaitForExit lets the port be freed before a
		// restart or the HttpListener binds it.
		server?.Kill(true);
		server?.WaitForExit();
		server = null;
	}

	int Received(string text)
	{
		// Counts lines that contain the text, not the number of occurrences.
		lock (received) return received.Count(l => l.Contains(text));
	}

	// Frames until done (the requests are real HTTP).
	static void Until(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		// Gives up after 10 s; done is checked once more so the assert reports the final state.
		while (!done() && watch.Elapsed.TotalSeconds < 10)
		{
			EngineHost.Frame();
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	static string UserId()
	{
		return JSONObject.Parse(PlayerPrefs.GetString("GameOps")).GetString("userId");
	}

	[Fact]
	public void ConfigComesFromServerAndIsKeptForTheGameVersion()
	{
		string prefs = Play.NewPrefs();
		// The first start has no server, so the built-in value of 50000 holds.
		Play.Start(prefs).Quit();
		Assert.Equal(50000, GoldPack.GetValue(GoldPack.Id.Pack1));
		StartServer();
		Play.Start(prefs).Quit();
		Assert.Equal(1, Received("config for user " + UserId() + " version 1.0.1 (sent)"));
		Assert.Equal(60000, GoldPack.GetValue(GoldPack.Id.Pack1));
		string id = UserId();
		StopServer();
		// Offline, the player keeps the user id he has.
		Play.Start(prefs);
		Assert.Equal(id, UserId());
		Assert.Equal(60000, GoldPack.GetValue(GoldPack.Id.Pack1));
		// Changing the saved version so it no longer matches 1.0.1 makes the next start drop the
		// stored config and go back to 50000.
		PlayerPrefs.SetString("GameOps", PlayerPrefs.GetString("GameOps").Replace("\"gameConfigForVersion\":\"1.0.1\"", "\"gameConfigForVersion\":\"0.9\""));
		PlayerPrefs.Save();
		Play.Start(prefs);
		Assert.Equal(50000, GoldPack.GetValue(GoldPack.Id.Pack1));
		// A server that answers with an error: the game starts on the config it has, GameOps stays uninitialised.
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		try
		{
			// Only one context is taken, so only the game's first request gets this error body.
			listener.BeginGetContext(result =>
			{
				HttpListenerResponse response = listener.EndGetContext(result).Response;
				byte[] answer = System.Text.Encoding.UTF8.GetBytes("{\"error_msg\":\"unknown domain\"}");
				response.OutputStream.Write(answer, 0, answer.Length);
				response.Close();
			}, null);
			Play.Start(prefs);
			Assert.Equal(GameOps.GameOpsStatus.UNINITIALIZED, GameOps.Status);
			Assert.Equal(50000, GoldPack.GetValue(GoldPack.Id.Pack1));
		}
		finally
		{
			listener.Close();
		}
	}

	[Fact]
	public void EventsQueuedOfflineAndTheSessionEndReachTheServerOnceItAnswers()
	{
		string prefs = Play.NewPrefs();
		Play.Start(prefs).Quit();
		// The offline first run leaves its events queued in PlayerPrefs under slot 0.
		Assert.Contains("first_run", PlayerPrefs.GetString("GameOps-UnsentEvents:0"));
		StartServer();
		Play.Start(prefs);
		string tail = "\"domain\":\"YOUR_GAMEOPS_APP_ID\",\"platform\":\"other\",\"install_date\":";
		Until(() => Received("\"event_type\":\"session_start\"") == 2);
		Assert.Equal(1, Received("\"event_type\":\"first_run\""));
		Until(() => Received("\"event_type\":\"session_end\"") == 1);
		// Four lines: first_run, the two session_start events and session_end, each with the same
		// user id and fields.
		Assert.Equal(4, Received("\"uuid\":\"" + UserId() + "\"," + tail));
		Assert.False(PlayerPrefs.HasKey("GameOps-UnsentEvents:0"));
	}

	// GameOps finds the ad SDK under the plugins' assembly name and reports the interstitial a stage's summary shows.
	[Fact]
	public void TheSummarysInterstitialReachesTheServerAsAnAdEvent()
	{
		StartServer();
		GameHost host = Play.Start(StartTests.Returning());
		host.Click("Canvas/Map/Path/Stage 1/Badge", "Canvas/Window Stage Info/Button Engage");
		StartTests.Until(host, () => GameObject.Find("Window Summary(Clone)") != null);
		Until(() => Received("\"ad_type\":\"interstitial\",\"action\":\"hide\"") == 1);
		Assert.Equal(1, Received("\"ad_type\":\"interstitial\",\"action\":\"show\""));
	}

	[Fact]
	public void GameStateSavedGivesATokenAndLoadsBackWithTheConflictRule()
	{
		StartServer();
		Play.Start();
		string first = null, second = null, loaded = null;
		// The last argument, 3, is the number of loads the saved state allows; the fourth load
		// below fails.
		GameOps.SaveGameState("{\"gold\":1}", null, t => first = t, 3);
		Until(() => first != null);
		GameOps.LoadGameState(first, s => loaded = s, (string)null);
		Until(() => loaded == "{\"gold\":1}");
		loaded = null;
		GameOps.LoadGameState(first, s => loaded = s, "{\"gold\":5}", (l, s) => l + s);
		Until(() => loaded != null);
		Assert.Equal("{\"gold\":5}", loaded);
		GameOps.SaveGameState("{\"gold\":2}", null, t => second = t, 3);
		Until(() => second != null);
		loaded = null;
		GameOps.LoadGameState(first, s => loaded = s, "{\"gold\":5}", (l, s) => l + s);
		Until(() => loaded != null);
		// After a second save, the resolver is called and its (local, loaded) order is seen in the
		// concatenation.
		Assert.Equal("{\"gold\":5}{\"gold\":1}", loaded);
		// Its three uses are spent: the load fails and gives back the local state.
		loaded = null;
		GameOps.LoadGameState(first, s => loaded = s, "{\"gold\":5}");
		Until(() => loaded == "{\"gold\":5}");
		Until(() => Received("\"event_type\":\"load_game_state\",") == 3 && Received("\"event_type\":\"saved_game_state\",") == 2);
	}

	[Fact]
	public void ScoresReportedComeBackAndTheEmailIsKeptAndSent()
	{
		StartServer();
		Play.Start();
		GameOps.ReportScore("wave", 5, "a");
		GameOps.ReportScore("wave", 9, "b");
		GameOps.ReportScore("wave", 3, "b");
		Until(() => Received("POST /v1/scores/set") == 3);
		List<KeyValuePair<string, int>> scores = null;
		GameOps.GetScores("wave", null, s => scores = s);
		Until(() => scores != null);
		// Player b reported 9 and then 3, yet only 9 comes back, and the list is sorted high to
		// low.
		Assert.Equal(new[] { "b 9", "a 5" }, scores.Select(p => p.Key + " " + p.Value));
		GameOps.SetUserEmail("p@example.com");
		Until(() => Received("email of " + UserId() + ": p@example.com") == 1);
		Assert.Equal("p@example.com", JSONObject.Parse(PlayerPrefs.GetString("GameOps")).GetString("userEmail"));
	}
}
