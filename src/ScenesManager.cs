using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Changes scenes and tells the services and scene objects how far a change has got. A change runs
/// one step a frame from Update:
/// 1. the new scene is asked of the engine, which puts it in place of the level scene from the next
///    frame (the shared scene's objects are kept by SharedSceneManager), and the current scene
///    closes: OnSceneClose START and BEGIN, OnLevelStaticManagers END (the level's static data is
///    reset), OnSceneClose END;
/// 2. the load finishes and the new scene type is current;
/// 3. a frame later, once the new objects have started: OnLevelStaticManagers START and BEGIN,
///    OnSceneLoad BEGIN (scene objects are looked up);
/// 4. OnSceneLoad PROGRESS (the castle is built);
/// 5. OnLevelStaticManagers ON_ALL_LEVEL_MANAGERS_INIT, OnSceneClose SHOW_ON_NEW_LEVEL for the scene
///    left, and OnSceneLoad END: the new scene is ready.
/// </summary>
public class ScenesManager
{
	/// <summary>
	/// The engine scene of each type is named after it without the prefix, e.g. SCENE_MAIN is "MAIN".
	/// </summary>
	public enum ESceneType
	{
		SCENE_APPLICATION_START,
		SCENE_RESTART,
		SCENE_MAIN,
		SCENE_MAP,
		SCENE_SCOUT,
		SCENE_BATTLE,
		SCENE_REPLAY,
		SCENE_OTHER
	}

	public enum LevelStatePhase
	{
		START,
		BEGIN,
		PROGRESS,
		ON_ALL_LEVEL_MANAGERS_INIT,
		SHOW_ON_NEW_LEVEL,
		END
	}

	public delegate void LevelStateCallback(ESceneType sceneType, LevelStatePhase phase);

	public event LevelStateCallback OnSceneLoad = delegate { };
	public event LevelStateCallback OnSceneClose = delegate { };
	public event LevelStateCallback OnLevelStaticManagers = delegate { };

	private enum EChangeStep
	{
		NONE,
		CLOSE,
		LOAD,
		OPEN_BEGIN,
		OPEN_PROGRESS,
		OPEN_END
	}

	private const string SCENE_TYPE_PREFIX = "SCENE_";

	/// <summary>
	/// The game always starts in the start scene.
	/// </summary>
	private ESceneType _sceneType = ESceneType.SCENE_APPLICATION_START;
	private ESceneType _previousSceneType = ESceneType.SCENE_APPLICATION_START;
	private ESceneType _targetSceneType;
	private EChangeStep _changeStep = EChangeStep.NONE;
	private AsyncOperation _loadOperation = null;

	/// <summary>
	/// Set by ApplicationStart once the shared scene has been loaded next to the start scene.
	/// </summary>
	public bool IsSharedSceneLoaded { get; set; }

	/// <summary>
	/// Nothing to set up: the scene type starts as the start scene and no change is running.
	/// </summary>
	public void Initialize()
	{
	}

	public ESceneType GetSceneType()
	{
		return _sceneType;
	}

	/// <summary>
	/// The change starts on the next Update. A request made while a change runs is dropped.
	/// </summary>
	public void ChangeScene(ESceneType sceneType)
	{
		if (_changeStep != EChangeStep.NONE)
		{
			DebugUtils.LogWarning("Scene change to " + sceneType + " ignored, the change to " + _targetSceneType + " is still running");
			return;
		}

		_targetSceneType = sceneType;
		_changeStep = EChangeStep.CLOSE;
	}

	/// <summary>
	/// After the sign-in the game goes on to the castle.
	/// </summary>
	public void ChangeToNextSceneAfterApplicationStart()
	{
		ChangeScene(ESceneType.SCENE_MAIN);
	}

	/// <summary>
	/// Each step moves on before its events are raised, so a handler that fails cannot hold the
	/// change on one step.
	/// </summary>
	public void Update()
	{
		switch (_changeStep)
		{
		case EChangeStep.CLOSE:
			_changeStep = EChangeStep.LOAD;
			_loadOperation = SceneManager.LoadSceneAsync(GetSceneName(_targetSceneType));

			OnSceneClose(_sceneType, LevelStatePhase.START);
			OnSceneClose(_sceneType, LevelStatePhase.BEGIN);
			OnLevelStaticManagers(_sceneType, LevelStatePhase.END);
			OnSceneClose(_sceneType, LevelStatePhase.END);
			break;

		case EChangeStep.LOAD:
			if (_loadOperation == null || _loadOperation.isDone)
			{
				_loadOperation = null;
				_previousSceneType = _sceneType;
				_sceneType = _targetSceneType;
				_changeStep = EChangeStep.OPEN_BEGIN;
			}
			break;

		case EChangeStep.OPEN_BEGIN:
			_changeStep = EChangeStep.OPEN_PROGRESS;
			OnLevelStaticManagers(_sceneType, LevelStatePhase.START);
			OnLevelStaticManagers(_sceneType, LevelStatePhase.BEGIN);
			OnSceneLoad(_sceneType, LevelStatePhase.BEGIN);
			break;

		case EChangeStep.OPEN_PROGRESS:
			_changeStep = EChangeStep.OPEN_END;
			OnSceneLoad(_sceneType, LevelStatePhase.PROGRESS);
			break;

		case EChangeStep.OPEN_END:
			// The change is over before the last events, so a handler may start the next one.
			_changeStep = EChangeStep.NONE;
			OnLevelStaticManagers(_sceneType, LevelStatePhase.ON_ALL_LEVEL_MANAGERS_INIT);
			OnSceneClose(_previousSceneType, LevelStatePhase.SHOW_ON_NEW_LEVEL);
			OnSceneLoad(_sceneType, LevelStatePhase.END);
			break;
		}
	}

	/// <summary>
	/// A change in progress carries on when the application comes back; nothing else depends on a
	/// pause here.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
	}

	private static string GetSceneName(ESceneType sceneType)
	{
		return sceneType.ToString().Substring(SCENE_TYPE_PREFIX.Length);
	}
}
