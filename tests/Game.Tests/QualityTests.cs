/*
 * Checks how the game picks its device class and graphics quality from the screen size, density
 * and memory that the tests set on Screen and SystemInfo. It also checks that a device with too
 * little memory is sent to the restart scene. Every global that changes is saved first and put
 * back in finally. The settings and quality singletons are then initialized again, so later tests
 * run with the original values.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Device class and quality from the screen and memory; unsupported device goes to the restart scene.</summary>
public class QualityTests
{
	[Fact]
	public void DeviceClassAndQualityFollowTheScreenAndMemory()
	{
		GameRun.Start();
		// Saved here and restored in finally, because these values are shared by every later test.
		int width = Screen.width, height = Screen.height, memory = SystemInfo.systemMemorySize;
		float dpi = Screen.dpi;
		string settingsFile = DataManager.PathData.ApplicationSettingsFilePath;
		string settings = File.ReadAllText(settingsFile);
		try
		{
			// A 5" phone and a 9.7" tablet.
			Screen.width = 1080; Screen.height = 1920; Screen.dpi = 440f;
			Assert.IsType<DataManager.DeviceConfigDataManager.ConfigPhoneMedium>(new DataManager.DeviceConfigDataManager().Data);
			Screen.width = 2048; Screen.height = 1536; Screen.dpi = 264f;
			Assert.IsType<DataManager.DeviceConfigDataManager.ConfigTablet>(new DataManager.DeviceConfigDataManager().Data);

			// An unknown saved quality leaves the choice to the device's memory.
			File.WriteAllText(settingsFile, settings.Replace("value=\"SD\"", "value=\"XD\""));
			// The settings are read again from the edited file so that the unknown quality value
			// takes effect.
			Singleton.ApplicationSettings.Initialize();
			QualityManager quality = new QualityManager();
			SystemInfo.systemMemorySize = 768;
			// With 768 MB the quality falls to SD and the sprite platform to "2x".
			quality.Initalize();
			Assert.Equal(new object[] { QualityManager.EQualitySettings.SD, "2x" }, new object[] { quality.QualitySettings, tk2dSystem.CurrentPlatform });
			// On the low-memory setting, a DestroyGameObjectOnLowMemDevice object removes itself
			// within a frame; Unity's overloaded == makes the destroyed object compare equal to
			// null.
			GameObject lowMemOnly = SceneKit.Go(null, "LowMemOnly", typeof(DestroyGameObjectOnLowMemDevice));
			GameRun.Frames(1);
			Assert.True(lowMemOnly == null, "kept on a low-memory device");
			SystemInfo.systemMemorySize = 2048;
			quality.Initalize();
			// Raising memory to 2048 and initializing the same manager again gives HD and "4x".
			Assert.Equal(new object[] { QualityManager.EQualitySettings.HD, "4x" }, new object[] { quality.QualitySettings, tk2dSystem.CurrentPlatform });
			GameObject kept = SceneKit.Go(null, "Kept", typeof(DestroyGameObjectOnLowMemDevice));
			GameRun.Frames(1);
			Assert.False(kept == null, "destroyed on a device with enough memory");
			Object.Destroy(kept);
		}
		finally
		{
			Screen.width = width; Screen.height = height; Screen.dpi = dpi;
			SystemInfo.systemMemorySize = memory;
			File.WriteAllText(settingsFile, settings);
			Singleton.ApplicationSettings.Initialize();
			// Running initialization again after the file is restored gives the shared quality
			// manager its normal choice back.
			Singleton.QualityManager.Initalize();
		}
	}

	[Fact]
	public void UnsupportedDeviceGoesToTheRestartScene()
	{
		GameRun.Start();
		Assert.True(Scenes.Leave());
		int memory = SystemInfo.systemMemorySize;
		try
		{
			SystemInfo.systemMemorySize = 256;
			bool restarted = false;
			// The flag is set only when the restart scene reaches its END phase, and |= keeps it
			// set once it has been seen.
			ScenesManager.LevelStateCallback onLoad = (scene, phase) => restarted |= scene == ScenesManager.ESceneType.SCENE_RESTART && phase == ScenesManager.LevelStatePhase.END;
			Singleton.ScenesManager.OnSceneLoad += onLoad;
			// The application is started with 256 MB of memory set just above.
			new GameObject("ApplicationStart").AddComponent<ApplicationStart>().StartApplication();
			GameRun.RunUntil(() => restarted, 300);
			// Unsubscribed before the assertion, so a failure does not leave the handler attached
			// to the shared scenes manager.
			Singleton.ScenesManager.OnSceneLoad -= onLoad;
			Assert.True(restarted, "the restart scene was not loaded");
		}
		finally
		{
			SystemInfo.systemMemorySize = memory;
			Assert.True(Scenes.Leave());
		}
	}
}
