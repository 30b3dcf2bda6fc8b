// Stand-in for the Unity engine: UnityEngine.Application, RuntimePlatform and NetworkReachability.
// The persistent data path, platform and reachability can be set by the host or the tests; the
// paths default to folders under the temp folder (one per process) and the data path to the
// program's folder.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	public class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static readonly string s_TempRoot = Path.Combine(Path.GetTempPath(), "engine-standin-" + Environment.ProcessId);
		static string s_PersistentDataPath = Path.Combine(s_TempRoot, "persistent");
		static readonly string s_TemporaryCachePath = Path.Combine(s_TempRoot, "cache");

		public static event LogCallback logMessageReceived;

		// Created on first use, as the engine guarantees for these folders.
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(s_PersistentDataPath); return s_PersistentDataPath; }
			set { s_PersistentDataPath = value; }
		}

		public static string temporaryCachePath
		{
			get { Directory.CreateDirectory(s_TemporaryCachePath); return s_TemporaryCachePath; }
		}

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string identifier { get; set; } = "com.example.app";

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback cb = logMessageReceived;
			if (cb == null) return;
			try { cb(condition, stackTrace, type); }
			catch (Exception) { }
		}
	}
}
