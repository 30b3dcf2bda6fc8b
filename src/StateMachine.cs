/// <summary>
/// Tracks an integer state and its phase, and counts the frames and time spent in each using game
/// or real time as chosen by SetTimeMode. The owner calls Update once per frame, which advances the
/// counters and raises OnProcessStateAndPhase with a copy of the descriptor. ChangeState raises the
/// event twice more, once for DEINIT of the old state and once for INIT of the new one. Handlers
/// act on the phase they receive and may call ChangeState or StateAccomplished themselves.
/// </summary>
public class StateMachine
{
	/// <summary>
	/// Passed by value, so a handler reads a snapshot and cannot change the machine through it.
	/// </summary>
	public struct StatePhaseDesc
	{
		public int 					state;
		public StateMachinePhase	phase;
		public int					framesInState;
		public float				timeInState;
		public int					framesInPhase;
		public float 				timeInPhase;
	}

	public enum StateMachinePhase
	{
		INIT,
		PROGRESS,
		DONE,
		DEINIT
	}

	public delegate void ProcessStateAndPhaseHandler(StatePhaseDesc statePhaseDesc);

	private	StatePhaseDesc			_stateAndPhase;
	private TimeMachine.TimeMode 	_timeMode;

	private int 					_initState;
	private StateMachinePhase 		_initPhase;

	public StateMachine(int state = 0, StateMachinePhase phase = StateMachinePhase.PROGRESS)
	{
		_initState = state;
		_initPhase = phase;
		ResetStateMachine();
	}

	public void SetTimeMode(TimeMachine.TimeMode timeMode)
	{
		_timeMode = timeMode;
	}

	public void ClearOnProcessStateAndPhase()
	{
		OnProcessStateAndPhase = delegate { };
	}

	/// <summary>
	/// Restores the constructor's state and phase without raising any event, and leaves the
	/// counters untouched.
	/// </summary>
	public void ResetStateMachine()
	{
		_stateAndPhase.state = _initState;
		_stateAndPhase.phase = _initPhase;
	}

	public void Update()
	{
		// Any mode other than GAME_TIME uses the real delta.
		if(_timeMode == TimeMachine.TimeMode.GAME_TIME)
		{
			_stateAndPhase.timeInState += Singleton.TimeMachine.deltaTimeGame;
			_stateAndPhase.timeInPhase += Singleton.TimeMachine.deltaTimeGame;

			// While game time is paused, time adds zero and no frames are counted.
			if(Singleton.TimeMachine.deltaTimeGame > 0)
			{
				_stateAndPhase.framesInState ++;
				// The first frame in a state is not counted as a phase frame. After ChangeState,
				// the first Update gives framesInState 1 and framesInPhase 0, and the second gives
				// 2 and 1.
				if(_stateAndPhase.framesInState > 1)
				{
					_stateAndPhase.framesInPhase ++;
				}
			}
		}
		else
		{
			_stateAndPhase.timeInState += Singleton.TimeMachine.deltaTimeReal;
			_stateAndPhase.timeInPhase += Singleton.TimeMachine.deltaTimeReal;

			_stateAndPhase.framesInState ++;
			if(_stateAndPhase.framesInState > 1)
			{
				_stateAndPhase.framesInPhase ++;
			}
		}
	
		// there always is a state
		ProcessStateAndPhase(_stateAndPhase);
	}

	/// <summary>
	/// Starts as an empty delegate, so ProcessStateAndPhase can invoke it without a null check;
	/// ClearOnProcessStateAndPhase restores that.
	/// </summary>
	public event ProcessStateAndPhaseHandler OnProcessStateAndPhase = delegate { };

	private void ProcessStateAndPhase(StatePhaseDesc statePhaseDesc)
	{
		OnProcessStateAndPhase(statePhaseDesc);
	}

	public void ChangeState(int newState, bool bForce = false)
	{
		// Re-entering the current state runs DEINIT and INIT again only when bForce is set.
		if(!bForce && _stateAndPhase.state == newState) return;

		// process the deinit phase of the current state
		_stateAndPhase.timeInPhase = 0;
		_stateAndPhase.framesInPhase = 0;
		_stateAndPhase.phase = StateMachinePhase.DEINIT;

		ProcessStateAndPhase(_stateAndPhase);

		// change the current state
		_stateAndPhase.timeInState = 0;
		_stateAndPhase.framesInState = 0;

		_stateAndPhase.state = newState;
		_stateAndPhase.phase = StateMachinePhase.INIT;
		
		// process the init phase of the current state
		ProcessStateAndPhase(_stateAndPhase);

		// If an INIT handler called StateAccomplished, the phase stays DONE instead of becoming
		// PROGRESS.
		if(_stateAndPhase.phase == StateMachinePhase.INIT)
		{
			_stateAndPhase.phase = StateMachinePhase.PROGRESS;	
		}

		// while INIT phase was executed, we can jump to another state (redirection) from within the INIT state
		// that's why this test for the right phase
	}

	/// <summary>
	/// Raises no event; handlers see DONE on the next Update, with the phase counters restarted.
	/// </summary>
	public void StateAccomplished()
	{
		_stateAndPhase.timeInPhase = 0;
		_stateAndPhase.framesInPhase = 0;
		_stateAndPhase.phase = StateMachinePhase.DONE;
	}

	public int GetCurrentState()
	{
		return _stateAndPhase.state;
	}

	public StateMachinePhase GetCurrentPhase()
	{
		return _stateAndPhase.phase;
	}
}
