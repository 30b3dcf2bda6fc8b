using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The program, started once per test run as the start command starts it: the game server stand-in
/// (in this process, on a free port that the saved application settings point at) and the host's
/// start scene, run until the MAIN scene is loaded. Tests then act on that one running game, in
/// an order xunit shuffles on each run.
/// </summary>
public static class GameRun
{
	public static GameServer.Game Server { get; private set; }
	public static string DataPath { get; private set; }
	static bool s_Started, s_Ready;

	public static void Start()
	{
		if (s_Started)
		{
			Assert.True(s_Ready, "the game did not start");
			// What a test that failed may have left: its popups, which hold back the next ones in
			// the popup manager's queue, and a new room being put down.
			Singleton.CastleManager.AbortInsertingNewRoom();
			UiKit.HidePopups();
			return;
		}
		s_Started = true;

		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Server = GameServer.Program.Start(port);

		DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(DataPath, "Settings"));
		AppDomain.CurrentDomain.ProcessExit += (sender, e) => { try { Directory.Delete(DataPath, true); } catch (IOException) { } };
		File.WriteAllText(Path.Combine(DataPath, "Settings", "applicationSettings.xml"),
			"<applicationSettings><listString>" +
			"<string key=\"m_qualitySettings\" value=\"SD\" />" +
			"<string key=\"m_serverHost\" value=\"http://127.0.0.1:" + port + "\" />" +
			"</listString><listInt><int key=\"b_showMemInfo\" value=\"0\" /></listInt><listFloat /></applicationSettings>");
		Application.persistentDataPath = DataPath;

		StartScene.Build();
		s_Ready = RunUntil(StartScene.IsMainLoaded, 1200);
		Assert.True(s_Ready, "the MAIN scene was not loaded");
	}

	/// <summary>
	/// Runs frames of 1/60 s until the condition holds. Each frame pauses 2 ms of real time, so the
	/// server's replies arrive within a few frames.
	/// </summary>
	public static bool RunUntil(Func<bool> condition, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition())
				return true;
			Frames(1);
		}
		return condition();
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			EngineLoop.Frame(1.0f / 60.0f);
			System.Threading.Thread.Sleep(2);
		}
	}

	/// <summary>Whether a request to the given route reached the server since the mark.</summary>
	public static bool Reached(int mark, string route)
	{
		lock (Server.Requests)
			return Server.Requests.FindIndex(mark, r => r.Contains(route)) >= 0;
	}

	public static int Mark()
	{
		lock (Server.Requests)
			return Server.Requests.Count;
	}

	/// <summary>The requests ("METHOD /path body") that reached the server since the mark.</summary>
	public static string[] Requests(int mark)
	{
		lock (Server.Requests)
			return Server.Requests.Skip(mark).ToArray();
	}

	/// <summary>Runs frames until a request to the route (the last part of its path) reaches the server after the mark.</summary>
	public static bool Posted(int mark, string route)
	{
		return RunUntil(() => Reached(mark, "/" + route + " "), 300);
	}

	/// <summary>The lines the engine logged while the action ran.</summary>
	public static List<string> Logged(Action action)
	{
		List<string> log = new List<string>();
		Application.LogCallback onLog = (text, stack, type) => log.Add(text);
		Application.logMessageReceived += onLog;
		try
		{
			action();
		}
		finally
		{
			Application.logMessageReceived -= onLog;
		}
		return log;
	}
}
