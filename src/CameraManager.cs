using UnityEngine;

/// <summary>
/// The cameras of the current scene: the game camera that looks at the world, the GUI camera, and
/// the scene's camera operator that moves the game camera with the gestures. They are found again
/// at the beginning of every scene.
/// </summary>
public class CameraManager
{
	private const string GAME_CAMERA_NAME = "GameCamera";
	private const string GUI_CAMERA_NAME = "GUICamera";

	public BaseCamera GameCamera { get; private set; }
	public BaseCamera GUICamera { get; private set; }

	public BattleSceneCameraOperator BattleSceneCameraOperator { get; private set; }
	public MainMenuCameraOperator MainMenuCameraOperator { get; private set; }

	public void Initialize()
	{
		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
	}

	private void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		if (phase != ScenesManager.LevelStatePhase.BEGIN)
		{
			return;
		}

		RefreshCameraReferences();

		// The operators subscribe to the gestures, which are reconnected at every level begin.
		if (GameCamera != null)
		{
			if (BattleSceneCameraOperator != null)
			{
				BattleSceneCameraOperator.Initialize(GameCamera, GUICamera);
			}
			if (MainMenuCameraOperator != null)
			{
				MainMenuCameraOperator.Initialize(GameCamera, GUICamera);
			}
		}
	}

	/// <summary>
	/// Looks the cameras and operators up in the loaded scenes; any that are missing become null.
	/// </summary>
	public void RefreshCameraReferences()
	{
		GameCamera = FindCamera(GAME_CAMERA_NAME);
		GUICamera = FindCamera(GUI_CAMERA_NAME);

		BattleSceneCameraOperator = Object.FindObjectOfType<BattleSceneCameraOperator>();
		MainMenuCameraOperator = Object.FindObjectOfType<MainMenuCameraOperator>();
	}

	private BaseCamera FindCamera(string cameraName)
	{
		GameObject cameraGO = GameObject.Find(cameraName);
		return cameraGO != null ? cameraGO.GetComponent<BaseCamera>() : null;
	}
}
