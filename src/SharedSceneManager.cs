using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps the shared scene (GUI, popups, messages, curtain) alive for the whole run. ApplicationStart
/// loads it next to the start scene; from then on every object at its root is kept across scene
/// loads, and its SharedSceneContainer is picked up for the services.
/// </summary>
public class SharedSceneManager
{
	private const string SHARED_SCENE_NAME = "ShareScene";

	public SharedSceneContainer sharedSceneContainer = null;

	/// <summary>
	/// Nothing to set up before the shared scene is loaded.
	/// </summary>
	public void Initialize()
	{
	}

	public bool IsInitialized()
	{
		return sharedSceneContainer != null;
	}

	/// <summary>
	/// A kept object leaves the shared scene, so each root is handled once, including objects moved
	/// into the scene later (the curtain).
	/// </summary>
	public void Update()
	{
		if (!Singleton.ScenesManager.IsSharedSceneLoaded)
		{
			return;
		}

		Scene sharedScene = SceneManager.GetSceneByName(SHARED_SCENE_NAME);
		if (!sharedScene.IsValid())
		{
			return;
		}

		foreach (GameObject root in sharedScene.GetRootGameObjects())
		{
			if (sharedSceneContainer == null)
			{
				sharedSceneContainer = root.GetComponentInChildren<SharedSceneContainer>();
			}
			Object.DontDestroyOnLoad(root);
		}
	}
}
