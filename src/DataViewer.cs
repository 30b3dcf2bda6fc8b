using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Read-only views of the game's data. Where DataManager already keeps the data with its viewer,
/// that viewer is the one given here (economy, bundles, social messages); the others read the
/// device, the prefab lists, the render priorities and the layers.
/// </summary>
public class DataViewer
{
	private AchievementsDataViewer _achievements = new AchievementsDataViewer();
	private DeviceDataViewer _deviceData = new DeviceDataViewer();
	private LayerDataViewer _layerData = new LayerDataViewer();
	private PrefabDataViewer _prefabData = new PrefabDataViewer();
	private RenderPriorityDataViewer _renderPriorityData = new RenderPriorityDataViewer();
	private SystemDataViewer _systemData = new SystemDataViewer();

	public AchievementsDataViewer Achievements
	{
		get { return _achievements; }
	}

	public DataManager.BundlesDataManager Bundles
	{
		get { return Singleton.DataManager.Bundles; }
	}

	public DeviceDataViewer DeviceData
	{
		get { return _deviceData; }
	}

	public DataManager.BalconomyDataManager.BalconomyDataViewer EconomyData
	{
		get { return Singleton.DataManager.BalconomyManager.Viewer; }
	}

	public LayerDataViewer LayerData
	{
		get { return _layerData; }
	}

	public PrefabDataViewer PrefabData
	{
		get { return _prefabData; }
	}

	public RenderPriorityDataViewer RenderPriorityData
	{
		get { return _renderPriorityData; }
	}

	public DataManager.SocialMessagesManager SocialMessages
	{
		get { return Singleton.DataManager.SocialMessages; }
	}

	public SystemDataViewer SystemData
	{
		get { return _systemData; }
	}

	public class AchievementsDataViewer
	{
		/// <summary>
		/// The achievement for reaching a rank: RANK_2 for rank 2 up to RANK_21; COUNT for a rank
		/// that has none.
		/// </summary>
		public AchievementManager.EAchievementType GetAchievmentType(int rank)
		{
			int index = rank - 2;
			if (index < 0 || index >= (int)AchievementManager.EAchievementType.COUNT)
			{
				return AchievementManager.EAchievementType.COUNT;
			}
			return (AchievementManager.EAchievementType)index;
		}
	}

	/// <summary>
	/// The device, judged from its screen and memory.
	/// </summary>
	public class DeviceDataViewer
	{
		public enum DeviceSize
		{
			PHONE_SMALL,
			PHONE_MEDIUM,
			PHONE_BIG,
			TABLET
		}

		public enum DeviceAspectRatio
		{
			ASPECT_4_3,
			ASPECT_3_2,
			ASPECT_16_10,
			ASPECT_5_3,
			ASPECT_16_9
		}

		/// <summary>
		/// Memory in MB: below the first the game does not run, below the second it counts as a
		/// low-memory device.
		/// </summary>
		private const int MIN_SUPPORTED_MEMORY_MB = 512;
		private const int LOW_MEMORY_MB = 1024;

		/// <summary>
		/// Largest screen diagonal, in inches, of each phone size; anything bigger is a tablet.
		/// </summary>
		private const float PHONE_SMALL_MAX_INCHES = 4.5f;
		private const float PHONE_MEDIUM_MAX_INCHES = 5.3f;
		private const float PHONE_BIG_MAX_INCHES = 6.9f;

		public string GetDevice()
		{
			return SystemInfo.deviceModel;
		}

		/// <summary>
		/// Without a reported screen density the size cannot be measured, and the tablet layout is
		/// used.
		/// </summary>
		public DeviceSize GetDeviceSize()
		{
			if (Screen.dpi <= 0f)
			{
				return DeviceSize.TABLET;
			}

			float widthInches = Screen.width / Screen.dpi;
			float heightInches = Screen.height / Screen.dpi;
			float diagonalInches = Mathf.Sqrt(widthInches * widthInches + heightInches * heightInches);

			if (diagonalInches <= PHONE_SMALL_MAX_INCHES)
			{
				return DeviceSize.PHONE_SMALL;
			}
			if (diagonalInches <= PHONE_MEDIUM_MAX_INCHES)
			{
				return DeviceSize.PHONE_MEDIUM;
			}
			if (diagonalInches <= PHONE_BIG_MAX_INCHES)
			{
				return DeviceSize.PHONE_BIG;
			}
			return DeviceSize.TABLET;
		}

		/// <summary>
		/// The listed ratio nearest to the screen's long side over its short side, e.g. 1920x1080
		/// gives ASPECT_16_9.
		/// </summary>
		public DeviceAspectRatio GetDeviceAspectRatio()
		{
			float longSide = Mathf.Max(Screen.width, Screen.height);
			float shortSide = Mathf.Max(1, Mathf.Min(Screen.width, Screen.height));
			float screenRatio = longSide / shortSide;

			DeviceAspectRatio nearest = DeviceAspectRatio.ASPECT_16_9;
			float nearestDifference = float.MaxValue;
			foreach (DeviceAspectRatio aspectRatio in Enum.GetValues(typeof(DeviceAspectRatio)))
			{
				float difference = Mathf.Abs(GetDeviceAspectRatioValue(aspectRatio) - screenRatio);
				if (difference < nearestDifference)
				{
					nearestDifference = difference;
					nearest = aspectRatio;
				}
			}
			return nearest;
		}

		public float GetDeviceAspectRatioValue(DeviceAspectRatio aspectRatio)
		{
			switch (aspectRatio)
			{
			case DeviceAspectRatio.ASPECT_4_3:
				return 4.0f / 3.0f;
			case DeviceAspectRatio.ASPECT_3_2:
				return 3.0f / 2.0f;
			case DeviceAspectRatio.ASPECT_16_10:
				return 16.0f / 10.0f;
			case DeviceAspectRatio.ASPECT_5_3:
				return 5.0f / 3.0f;
			default:
				return 16.0f / 9.0f;
			}
		}

		public bool IsThisDeviceSupported()
		{
			return SystemInfo.systemMemorySize >= MIN_SUPPORTED_MEMORY_MB;
		}

		public bool IsThisLowMemoryDevice()
		{
			return SystemInfo.systemMemorySize < LOW_MEMORY_MB;
		}

		/// <summary>
		/// HD assets are used with the HD atlas quality.
		/// </summary>
		public bool IsThisDeviceWithHDAssetsEnabled()
		{
			return Singleton.QualityManager.QualitySettings == QualityManager.EQualitySettings.HD;
		}
	}

	public class LayerDataViewer
	{
		/// <summary>
		/// A castle thumbnail shows the world layers and none of the GUI.
		/// </summary>
		public int ScreenShootCullingMask
		{
			get
			{
				int mask = 1 << LayerMask.NameToLayer("Default");
				mask |= 1 << LayerMask.NameToLayer("TERRAIN");
				mask |= 1 << LayerMask.NameToLayer("ROOM_TILE");
				mask |= 1 << LayerMask.NameToLayer("ROOM_PARTS");
				mask |= 1 << LayerMask.NameToLayer("ROOM_DECORS");
				return mask;
			}
		}
	}

	/// <summary>
	/// Where prefabs and asset bundles are found. Rooms are listed in the prefab data file
	/// (PathData.PrefabDataFile), other objects in the object list; both name a path relative to
	/// the folder of the current mode: the castle scene edits, every other scene plays. The game has
	/// a single theme, kept in those common folders.
	/// </summary>
	public class PrefabDataViewer
	{
		private const string HD_BUNDLE_SHARED = "shared_hd.unity3d";
		private const string HD_BUNDLE_THEME = "theme_hd.unity3d";
		private const string HD_BUNDLE_LEVEL = "level_hd.unity3d";
		private const string HD_BUNDLE_MENU = "menu_hd.unity3d";

		private Dictionary<string, string> _objectPaths = null;

		public string GetRelativePrefabPath(string itemUID)
		{
			if (_objectPaths == null)
			{
				_objectPaths = new Dictionary<string, string>();
				Singleton.DataManager.LoadList(DataManager.PathData.ObjectPathName + DataManager.PathData.ObjectListFilename, _objectPaths);
			}

			string relativePath;
			if (_objectPaths.TryGetValue(itemUID, out relativePath))
			{
				return relativePath;
			}
			return itemUID;
		}

		public string GetPathForCurrentTheme()
		{
			return GetCommonPathForCurrentMode();
		}

		public string GetCommonPathForCurrentMode()
		{
			if (Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN)
			{
				return DataManager.PathData.CommonEditPath;
			}
			return DataManager.PathData.CommonPlayPath;
		}

		/// <summary>
		/// A room shown in the GUI (shop, upgrade) uses its edit prefab whatever the scene.
		/// </summary>
		public string UidToPrefabPathForCurrentMode(string uid, bool guiMode)
		{
			string folder = guiMode ? DataManager.PathData.CommonEditPath : GetCommonPathForCurrentMode();

			UidFileRecord record = Singleton.DataManager.PrefabList.Find(x => x.name == uid);
			return folder + "/" + (record != null ? record.value : uid);
		}

		public string GetHDBundleNameForSharedAssets()
		{
			return HD_BUNDLE_SHARED;
		}

		public string GetHDBundleNameForCurrrentTheme()
		{
			return HD_BUNDLE_THEME;
		}

		public string GetHDBundleNameForLevelAssets()
		{
			return HD_BUNDLE_LEVEL;
		}

		public string GetHDBundleNameForMenu()
		{
			return HD_BUNDLE_MENU;
		}

		public string GetSharedAtlasesCache()
		{
			return DataManager.PathData.SharedTextureCachePath + "/sharedAtlasesCache";
		}

		public string GetMenuAtlasesCache()
		{
			return DataManager.PathData.SharedTextureCachePath + "/menuAtlasesCache";
		}

		public string GetAtlasesCacheFileForCurrentTheme()
		{
			return DataManager.PathData.SharedTextureCachePath + "/levelAtlasesCache";
		}
	}

	public class RenderPriorityDataViewer
	{
		/// <summary>
		/// The object's render priority read back from its depth, in the units of
		/// ComponentRenderPriority and ComponentRenderPriorityOffset: depth 0.299 is offset 0 and each
		/// step of about 9.9e-7 towards the camera is one more.
		/// </summary>
		public int GetGlobalOffestInLayer(GameObject gameObject)
		{
			return Mathf.RoundToInt((0.299f - gameObject.transform.position.z) * 1010101.06f);
		}
	}

	public class SystemDataViewer
	{
		/// <summary>
		/// Platform, device and system, for bug reports.
		/// </summary>
		public string GetBuildDescription()
		{
			return "Platform: " + Application.platform + "\nDevice: " + SystemInfo.deviceModel + "\nOperatingSystem: " + SystemInfo.operatingSystem;
		}
	}
}
