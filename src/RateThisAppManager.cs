using UnityEngine;

public class RateThisAppManager 
{
	private const int HOURS_TO_COUNT_NEW_SESSION = 4;
	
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
		CalculateSessionCount();
	}

	public void OnApplicationPause(bool focus)
	{
		// Only a pause (false) counts toward the session tally; resuming returns early.
		if(focus)
		{			
			return;
		}
		
		CalculateSessionCount();
	}

	private void CalculateSessionCount()
	{
	}

	public void OnApplicationVersionUpdate(float prevVersion)
    {
        ResetAskForReviewConditions();
	}


	public void ResetAskForReviewConditions()
	{		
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
