using System;
using UnityEngine;

public class RateThisAppManager 
{
	private const int HOURS_TO_COUNT_NEW_SESSION = 4;
	/// <summary>
	/// The player is asked for a review on the castle scene once this many sessions are counted,
	/// and never again once they answered, until the conditions are reset by an update.
	/// </summary>
	private const int SESSIONS_TO_ASK_FOR_REVIEW = 5;
	private const string SESSION_COUNT_KEY = "rateThisAppSessionCount";
	private const string LAST_SESSION_TIME_KEY = "rateThisAppLastSessionTime";
	private const string REVIEW_ANSWERED_KEY = "rateThisAppAnswered";
	
	public RateThisAppManager()
	{
	}

	/// <summary>
	/// The finalizer is the only place this handler is removed.
	/// </summary>
	~RateThisAppManager()
	{
		Singleton.DataManager.ProfileManager.OnApplicationUpdate -= OnApplicationVersionUpdate;
	}

	public void Initialize()
	{
		Singleton.DataManager.ProfileManager.OnApplicationUpdate += OnApplicationVersionUpdate;
		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
		CalculateSessionCount();
	}

	public void OnApplicationPause(bool pause)
	{
		// Only a return from the background (false) counts toward the session tally; going to
		// the background returns early.
		if(pause)
		{			
			return;
		}
		
		CalculateSessionCount();
	}

	/// <summary>
	/// A start or a return counts as a new session only when the last counted one began more than
	/// HOURS_TO_COUNT_NEW_SESSION hours ago.
	/// </summary>
	private void CalculateSessionCount()
	{
		DateTime now = Singleton.TimeMachine.GetRealUtcTime();
		long lastSessionTicks;
		if (long.TryParse(PlayerPrefs.GetString(LAST_SESSION_TIME_KEY, string.Empty), out lastSessionTicks) &&
			(now - new DateTime(lastSessionTicks, DateTimeKind.Utc)).TotalHours < HOURS_TO_COUNT_NEW_SESSION)
		{
			return;
		}

		PlayerPrefs.SetInt(SESSION_COUNT_KEY, PlayerPrefs.GetInt(SESSION_COUNT_KEY, 0) + 1);
		PlayerPrefs.SetString(LAST_SESSION_TIME_KEY, now.Ticks.ToString());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The question waits for the castle scene and a message popup to ask it with.
	/// </summary>
	private void OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
	{
		if (scene != ScenesManager.ESceneType.SCENE_MAIN || phase != ScenesManager.LevelStatePhase.END)
		{
			return;
		}

		if (PlayerPrefs.GetInt(REVIEW_ANSWERED_KEY, 0) != 0 || PlayerPrefs.GetInt(SESSION_COUNT_KEY, 0) < SESSIONS_TO_ASK_FOR_REVIEW)
		{
			return;
		}

		if (Singleton.GuiManager.Popups == null || Singleton.GuiManager.Popups.MessagePopup == null)
		{
			return;
		}

		Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen -= OnAskForReviewAnswer;
		Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen += OnAskForReviewAnswer;
		Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.MESSAGE_POPUP, new MessagePopup.MessageParams(MessagePopup.EMenuMassage.MESSAGE_CUSTOM, MessagePopup.EMessegeType.MESSAGE_QUESTION, Singleton.TextManager.GetText("RATEAPPTITLE"), Singleton.TextManager.GetText("RATEAPPMESSAGE")));
	}

	/// <summary>
	/// Either answer is remembered, so the player is not asked again.
	/// </summary>
	private void OnAskForReviewAnswer(bool bResult)
	{
		Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen -= OnAskForReviewAnswer;
		PlayerPrefs.SetInt(REVIEW_ANSWERED_KEY, 1);
		PlayerPrefs.Save();

		if (bResult)
		{
			TryToRateThisApp();
		}
	}

	public void OnApplicationVersionUpdate(float prevVersion)
    {
        ResetAskForReviewConditions();
	}


	/// <summary>
	/// A new version counts its sessions from zero and may ask again.
	/// </summary>
	public void ResetAskForReviewConditions()
	{		
		PlayerPrefs.SetInt(SESSION_COUNT_KEY, 0);
		PlayerPrefs.DeleteKey(REVIEW_ANSWERED_KEY);
		PlayerPrefs.Save();
	}
	
	public string GetReviewLink()
	{
		// The market scheme opens the store app on Android.
		return "market://details?id=com.Valvatix.Createrria";
	}

    // If user decide rate up this function is called.
    public void TryToRateThisApp()
    {
        Application.OpenURL(GetReviewLink());
    }
}
