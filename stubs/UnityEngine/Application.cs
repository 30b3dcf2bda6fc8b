// Stand-in for the Unity engine: UnityEngine.Application, RuntimePlatform and NetworkReachability.
// The paths, platform and reachability are set by the host or the tests; the paths default to
// folders under the temp folder (one per process) and the data path to the program's folder.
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
		LinuxPlayer = 13,
		LinuxEditor = 16,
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
		static string s_TemporaryCachePath = Path.Combine(s_TempRoot, "cache");
		static string s_DataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
		static string s_StreamingAssetsPath;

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
			set { s_TemporaryCachePath = value; }
		}

		public static string dataPath { get { return s_DataPath; } set { s_DataPath = value; } }

		public static string streamingAssetsPath
		{
			get { return s_StreamingAssetsPath ?? Path.Combine(s_DataPath, "StreamingAssets"); }
			set { s_StreamingAssetsPath = value; }
		}

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string version { get; set; } = "1.0";
		public static string identifier { get; set; } = "com.example.app";

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.Quit();
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback cb = logMessageReceived;
			if (cb == null) return;
			try { cb(condition, stackTrace, type); }
			catch (Exception) { }
		}

		internal static void ResetState()
		{
			platform = RuntimePlatform.WindowsPlayer;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			targetFrameRate = -1;
		}
	}
}
