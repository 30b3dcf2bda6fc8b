using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Job 25: 300 s of real time without a tap logs the player out.</summary>
public class ActivityTests
{
	[Fact]
	public void IdlePlayerIsLoggedOutAfter300RealSecondsAndATapPostponesIt()
	{
		GameRun.Start();
		PopupManager popups = AddPopupManager();
		MessagePopup message = popups.MessagePopup;
		try
		{
			Tap();
			// Real time follows the frame deltas; game time is stopped to show it is real time that counts.
			Time.timeScale = 0f;
			RealSeconds(250);
			Tap();
			RealSeconds(250);
			Assert.False(LoggedOut(message), "logged out although a tap came 250 s ago");
			RealSeconds(60);
			Assert.True(LoggedOut(message), "not logged out after 310 s without a tap");
			Assert.NotNull(popups.GetPopup(PopupManager.EPopupType.MESSAGE_POPUP));
		}
		finally
		{
			Time.timeScale = 1f;
			RemovePopupManager(popups);
		}
	}

	/// <summary>
	/// The shared scene's popup manager is an engine asset: this is the minimal one the services
	/// read (its Start, which needs the GUI assets, does not run), kept across scene loads.
	/// </summary>
	public static PopupManager AddPopupManager()
	{
		GameObject popupsGo = new GameObject("PopupManager");
		popupsGo.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(popupsGo);
		PopupManager popups = popupsGo.AddComponent<PopupManager>();
		popups.LinkPopupToParent(new GameObject("MessagePopup").AddComponent<MessagePopup>().gameObject, PopupManager.EPopupType.MESSAGE_POPUP);
		Singleton.GuiManager.Popups = popups;
		return popups;
	}

	public static void RemovePopupManager(PopupManager popups)
	{
		Singleton.GuiManager.Popups = null;
		UnityEngine.Object.Destroy(popups.gameObject);
		GameRun.Frames(1);
	}

	/// <summary>Changes the scene through the program's scene manager and waits for its END phase.</summary>
	public static void ChangeScene(ScenesManager.ESceneType sceneType)
	{
		bool loaded = false;
		// A change already running is let finish first.
		ScenesManager.LevelStateCallback onLoad = (scene, phase) =>
		{
			if (phase == ScenesManager.LevelStatePhase.END && !(loaded = scene == sceneType))
				Singleton.ScenesManager.ChangeScene(sceneType);
		};
		Singleton.ScenesManager.OnSceneLoad += onLoad;
		Singleton.ScenesManager.ChangeScene(sceneType);
		bool changed = GameRun.RunUntil(() => loaded, 600);
		Singleton.ScenesManager.OnSceneLoad -= onLoad;
		Assert.True(changed, sceneType + " was not loaded");
	}

	/// <summary>The listeners waiting for the answer to the message popup.</summary>
	public static Delegate[] MessageListeners(MessagePopup message)
	{
		return ((Delegate)typeof(MessagePopup).GetField("OnYesNoChoosen", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(message)).GetInvocationList();
	}

	static bool LoggedOut(MessagePopup message)
	{
		return MessageListeners(message).Any(d => d.Method.Name == "ResetApplication");
	}

	static void RealSeconds(int seconds)
	{
		for (int i = 0; i < seconds / 10; i++)
			EngineLoop.Frame(10f);
	}

	static void Tap()
	{
		Input.SetMouseButton(0, true);
		GameRun.Frames(1);
		Input.SetMouseButton(0, false);
		GameRun.Frames(1);
	}
}
