// The start: plays the engine's part. It builds the start scene (StartScene), then runs frames until
// the MAIN scene is loaded, printing the log.
using System;
using System.IO;
using UnityEngine;

static class Program
{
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

		StartScene.Build();

		for (int frame = 0; frame < maxFrames; frame++)
		{
			// Frames are paced at the engine's 60 per second, so game time keeps up with real time.
			EngineLoop.Frame(1.0f / 60.0f);
			System.Threading.Thread.Sleep(16);
			if (StartScene.IsMainLoaded())
			{
				Console.WriteLine("host: MAIN scene loaded after " + (frame + 1) + " frames");
				return 0;
			}
		}
		Console.Error.WriteLine("host: MAIN scene not loaded after " + maxFrames + " frames");
		return 1;
	}
}
