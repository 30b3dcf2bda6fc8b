// The start: plays the engine's part for the start scene. It creates the start scene's objects that
// ApplicationStart reads (ApplicationStart with its SingletonGORef prefab holding Singleton, the
// CallStateBridgeGORef prefab and loadingLayoutRef), then runs frames until the MAIN scene is loaded.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	const string TargetScene = "MAIN";

	static int Main(string[] args)
	{
		int maxFrames = 3000;
		string dataPath = Path.Combine(Directory.GetCurrentDirectory(), ".hostdata");
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--frames") maxFrames = int.Parse(args[i + 1]);
			else if (args[i] == "--data") dataPath = Path.GetFullPath(args[i + 1]);
		}
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = dataPath;

		Type startType = Type.GetType("ApplicationStart, Game");
		Type singletonType = Type.GetType("Singleton, Game");
		Type layoutType = Type.GetType("LoadingSceneLayout, Game");
		if (startType == null || singletonType == null || layoutType == null)
		{
			Console.Error.WriteLine("host: ApplicationStart, Singleton or LoadingSceneLayout is not in the build yet; nothing to start.");
			return 2;
		}

		// The start scene, as the engine would load it.
		GameObject singletonPrefab = EngineLoop.CreatePrefab("Singleton");
		singletonPrefab.AddComponent(singletonType);
		GameObject callStatePrefab = EngineLoop.CreatePrefab("CallStateBridge");

		GameObject layoutGO = new GameObject("LoadingSceneLayout");
		Component layout = layoutGO.AddComponent(layoutType);
		GameObject startGO = new GameObject("ApplicationStart");
		Component start = startGO.AddComponent(startType);
		startType.GetField("SingletonGORef").SetValue(start, singletonPrefab);
		startType.GetField("CallStateBridgeGORef").SetValue(start, callStatePrefab);
		startType.GetField("loadingLayoutRef").SetValue(start, layout);

		for (int frame = 0; frame < maxFrames; frame++)
		{
			EngineLoop.Frame(1.0f / 60.0f);
			if (SceneManager.GetActiveScene().name == TargetScene)
			{
				Console.WriteLine("host: " + TargetScene + " scene loaded after " + (frame + 1) + " frames");
				return 0;
			}
		}
		Console.Error.WriteLine("host: " + TargetScene + " scene not loaded after " + maxFrames + " frames");
		return 1;
	}
}
