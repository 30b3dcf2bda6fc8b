using System;
using UnityEngine;

/// <summary>
/// The game's clocks, read by everything that counts time. Real time runs with the device even while
/// game time is paused; game time follows the engine's time scale, and physics runs on game time.
/// The deltas and totals are taken once a frame in Update.
/// </summary>
public class TimeMachine
{
	public enum TimeMode
	{
		REAL_TIME,
		GAME_TIME
	}

	/// <summary>
	/// UTC time and real time since startup at the last synchronization; GetRealUtcTime runs on from
	/// them, so a change of the device clock afterwards does not move it.
	/// </summary>
	private DateTime _syncUtcTime;
	private float _syncTimeSinceStartup;

	public float deltaTimeReal { get; private set; }
	public float deltaTimeGame { get; private set; }
	public float deltaTimePhysics { get; private set; }

	public float totalTimeReal { get; private set; }
	public float totalTimeGame { get; private set; }

	/// <summary>
	/// 0 while the game is paused, 1 at normal speed; replays play faster by raising it.
	/// </summary>
	public float timeScale
	{
		get { return Time.timeScale; }
	}

	/// <summary>
	/// Real seconds since the application started, as of the current frame.
	/// </summary>
	public float timeSinceStartup
	{
		get { return Time.unscaledTime; }
	}

	public void Initialize()
	{
		SynchronizeUtcTime();
	}

	public void Update()
	{
		deltaTimeReal = Time.unscaledDeltaTime;
		deltaTimeGame = Time.deltaTime;
		deltaTimePhysics = deltaTimeGame;

		totalTimeReal += deltaTimeReal;
		totalTimeGame += deltaTimeGame;
	}

	public void SynchronizeUtcTime()
	{
		_syncUtcTime = DateTime.UtcNow;
		_syncTimeSinceStartup = Time.realtimeSinceStartup;
	}

	public DateTime GetRealUtcTime()
	{
		return _syncUtcTime.AddSeconds(Time.realtimeSinceStartup - _syncTimeSinceStartup);
	}

	public void OnApplicationPause(bool pause)
	{
		// The real-time clock may stand still while the application is in the background, so the
		// UTC time is taken again when it comes back.
		if (!pause)
		{
			SynchronizeUtcTime();
		}
	}
}
