using UnityEngine;

/// <summary>
/// State of the battle in play: GAME_IN_PROGRESS when the battle begins, CHECK_BATTLE_RESULT once
/// an end condition is detected, GAME_END when the game manager is disabled. Each state passes
/// through the StateMachine phases, and every state and phase is handed to OnGameStateChange.
/// </summary>
public class GameManager
{
	public enum EGameState
	{
		NONE,
		GAME_IN_PROGRESS,
		CHECK_BATTLE_RESULT,
		GAME_END
	}

	public delegate void GameStateCallback(EGameState state, StateMachine.StateMachinePhase phase);

	public event GameStateCallback OnGameStateChange = delegate { };

	private StateMachine _stateMachine = new StateMachine((int)EGameState.NONE);
	private bool _isEnabled = false;

	public void Initialize()
	{
		_stateMachine.OnProcessStateAndPhase += OnProcessStateAndPhase;

		Singleton.BattleManager.OnBattleBegin += OnBattleBegin;
		Singleton.BattleManager.OnBattleEndConditionDetected += OnBattleEndConditionDetected;
	}

	public void Update()
	{
		if (_isEnabled)
		{
			_stateMachine.Update();
		}
	}

	public bool IsBattleInProgress()
	{
		if (!_isEnabled)
		{
			return false;
		}

		EGameState state = (EGameState)_stateMachine.GetCurrentState();
		return state == EGameState.GAME_IN_PROGRESS || state == EGameState.CHECK_BATTLE_RESULT;
	}

	/// <summary>
	/// Ends the game through GAME_END, so its listeners stop too, then stops updating.
	/// </summary>
	public void DisableGameManager()
	{
		if (!_isEnabled)
		{
			return;
		}

		_stateMachine.ChangeState((int)EGameState.GAME_END);
		_isEnabled = false;
	}

	/// <summary>
	/// The scene layouts pass every button press on; no game state is changed by a button.
	/// </summary>
	public void OnGuiButtonPressed(GameObject button)
	{
	}

	private void OnBattleBegin()
	{
		_isEnabled = true;
		// Forced, so a battle that begins again without having ended still starts its state anew.
		_stateMachine.ChangeState((int)EGameState.GAME_IN_PROGRESS, true);
	}

	private void OnBattleEndConditionDetected()
	{
		// Raised every frame until the check starts; ChangeState ignores the repeats.
		if (IsBattleInProgress())
		{
			_stateMachine.ChangeState((int)EGameState.CHECK_BATTLE_RESULT);
		}
	}

	private void OnProcessStateAndPhase(StateMachine.StatePhaseDesc statePhaseDesc)
	{
		OnGameStateChange((EGameState)statePhaseDesc.state, statePhaseDesc.phase);
	}
}
