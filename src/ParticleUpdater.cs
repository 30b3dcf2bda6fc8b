using UnityEngine;

/// <summary>
/// Drives the particle system manually with real-time steps so effects still animate when game time
/// is stopped.
/// </summary>
public class ParticleUpdater : MonoBehaviour
{
	private ParticleSystem _particleSystem = null;
	private float _playTime;

	private void Awake()
	{
		_particleSystem = GetComponent<ParticleSystem>();
	}
	
	private void OnEnable()
	{
		//simulate particle once after enable (bundle load and game unpause)
		_particleSystem.Simulate(Singleton.TimeMachine.deltaTimeReal, false, true);
	}
	
	private void Start()
	{
		// Start counting
		_playTime = 0;
	}
	
	private void Update()
	{
		// Non-looping effects are stopped once the elapsed time passes the start lifetime, and the
		// counter restarts.
		if (!_particleSystem.loop && _playTime > _particleSystem.startLifetime)
		{
			_particleSystem.Stop();
			_particleSystem.time = 0;
			// Stop counting.
			_playTime = 0;
		}
		else
		{
			// Update particles.
			_particleSystem.Simulate(Singleton.TimeMachine.deltaTimeReal, false, false);
			// Increment time (only when simulating (not when pausing)).
			_playTime += Singleton.TimeMachine.deltaTimeReal;
		}
	}
}
