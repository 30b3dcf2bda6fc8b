/*
 * Logs the user out with the reason "INACTIVITY_LOGOUT" after 300 seconds of real time pass with
 * no tap. It then stops counting until a scene load END phase resets the timer and re-hooks the
 * tap handler. Initialize must be called first; taps only count after the first END phase.
 */
using UnityEngine;

public class ActivityManager
{
	public ActivityManager()
	{}
	
	private float fTimeFromLastActivity = 0;
	private const float ACTIVITY_TIME_LIMIT = 300f;
	
	private float fTimeFromLastHearthBeat = 0;
	private const float HEARTH_BEAT_RATE = 60f;
	
	private bool bOnline = true;
	
	public void Initialize()
	{
		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
		
		fTimeFromLastActivity = 0;
	}
	
	void OnSceneLoad(ScenesManager.ESceneType scene,ScenesManager.LevelStatePhase phase)
	{
		if(phase == ScenesManager.LevelStatePhase.END)
		{
			fTimeFromLastActivity = 0;
			bOnline = true;
			
			// Removing before adding keeps exactly one OnTap subscription, even when END phases
			// repeat.
			Singleton.InputHandler.TapGesture.OnTapGesture -= OnTap;
			Singleton.InputHandler.TapGesture.OnTapGesture += OnTap;
		}
	}
	
	public void Update()
	{
		if(!bOnline)
		{
			return;
		}
		
		fTimeFromLastHearthBeat += Singleton.TimeMachine.deltaTimeReal;
		if(fTimeFromLastHearthBeat > HEARTH_BEAT_RATE)
		{
			fTimeFromLastHearthBeat = 0;
		}
		
		// Uses real delta time, so inactivity keeps accumulating while game time is scaled or
		// paused.
		fTimeFromLastActivity += Singleton.TimeMachine.deltaTimeReal;
		
		if(fTimeFromLastActivity > ACTIVITY_TIME_LIMIT)
		{
			Singleton.ServerManager.LogoutUser("INACTIVITY_LOGOUT");
			bOnline = false;
		}
	}
	
	protected void OnTap(ref Gestures.Tap.TapDescription tapDescription)
	{
		fTimeFromLastActivity = 0;
	}
}
