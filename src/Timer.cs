/*
 * Counts down a duration in timeSinceStartup time using a coroutine hosted on Singleton.Instance,
 * and raises OnTimeElapsed once TimeFromStart reaches TimeToCount. Start restarts any running
 * countdown, while Terminate zeroes the counters and stops it without raising the event.
 */
using System.Collections;
using UnityEngine;

public class Timer
{
	public delegate void OnTimeElapsedHandler();

	public event OnTimeElapsedHandler OnTimeElapsed = delegate { };

	private float _startTimeStamp;
	private IEnumerator _timerCoroutine;

	public float TimeToCount { get; private set; }
	public float TimeFromStart { get; private set; }
	public bool IsTimerRunning { get; private set; }

	public Timer()
	{
		IsTimerRunning = false;
		ResetTimeCounters();
	}

	private void ResetTimeCounters()
	{
		_startTimeStamp = 0;
		TimeToCount = 0;
		TimeFromStart = 0;
	}

	private IEnumerator UpdateTimerCoroutine()
	{
		IsTimerRunning = true;
		// The loop runs synchronously up to the first yield, so a duration of zero or less raises
		// OnTimeElapsed inside the Start call.
		while(TimeFromStart < TimeToCount)
		{
			TimeFromStart = Singleton.TimeMachine.timeSinceStartup - _startTimeStamp;
			yield return new WaitForEndOfFrame();
		}

		IsTimerRunning = false;
		OnTimeElapsed();
	}

	public void Start(float timeToCount)
	{
		StopTimerCoroutine();
		TimeToCount = timeToCount;
		TimeFromStart = 0;
		_startTimeStamp = Singleton.TimeMachine.timeSinceStartup;

		_timerCoroutine = UpdateTimerCoroutine();
		Singleton.Instance.StartCoroutine(_timerCoroutine);
	}

	private void StopTimerCoroutine()
	{
		// Once a countdown has finished this flag is already false, so nothing is stopped.
		if(IsTimerRunning)
		{
			if(_timerCoroutine != null)
			{
				Singleton.Instance.StopCoroutine(_timerCoroutine);
				_timerCoroutine = null;
			}
			IsTimerRunning = false;
		}
	}

	public void Terminate()
	{
		ResetTimeCounters();
		StopTimerCoroutine();
	}

	public float GetTimeToEnd()
	{
		// Computed from the start stamp rather than TimeFromStart, so it is current between
		// coroutine steps. For example, TimeToCount 5 started at 10 and read at 12 gives 3;
		// negative results are clamped to 0.
		float timeToEnd = TimeToCount - (Singleton.TimeMachine.timeSinceStartup - _startTimeStamp);

		if(timeToEnd < 0)
		{
			timeToEnd = 0;
		}

		return timeToEnd;
	}

}
