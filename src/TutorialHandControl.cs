/*
 * Loops a hand hint that moves from StartPos to EndPos, driven by a state machine whose callbacks
 * run from Update. The cycle is START (show the icon at the start and wait WaitTime), then
 * GO_TO_END_POS (clicked sprite, lerp over ScrollTime), then WAIT (normal sprite, hide over
 * WaitTime), and then START again. IDLE hides the icon and stops the loop. While a catapult
 * reference is set, the hand follows it from the game camera into GUI space.
 */
using UnityEngine;

public class TutorialHandControl : BaseControl 
{
	private enum HandStates 
	{
		IDLE   = 0,
		START  = 1,
		GO_TO_END_POS = 2,
		WAIT  = 3
	}
	
	public Transform StartPos;
	public Transform EndPos;
	public GameObject HandIcon;
	public float ScrollTime = 0.5f;
	public float WaitTime = 0.2f;
	
	private StateMachine _stateMachine;
	private GameObject _catapultRef;
	
	protected override void Start()
	{
		// The machine is created here, and SetState needs it, so Activate and OnDestroy depend on
		// Start having run.
		_stateMachine = new StateMachine((int)HandStates.IDLE,StateMachine.StateMachinePhase.INIT);
		_stateMachine.OnProcessStateAndPhase+=OnProcessStateAndPhase;
		SetState(HandStates.IDLE);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		_stateMachine.OnProcessStateAndPhase -= OnProcessStateAndPhase;
	}
	
	protected override void Update()
	{
		base.Update();
		
		_stateMachine.Update();
		
		if(_catapultRef != null)
		{
			Vector2 screenPos = Singleton.CameraManager.GameCamera.WorldToScreenPosition(new Vector2(_catapultRef.transform.position.x, _catapultRef.transform.position.y));
			Vector2 guiWorldPos = Singleton.CameraManager.GUICamera.ScreenToWorldPosition(screenPos);
			
			//stawiamy nasz obiekt w ramach GUI camery
			Usefull.SetWorldPosition(transform, new Vector3(guiWorldPos.x, guiWorldPos.y, 0));
		}
	}
	
	private void OnProcessStateAndPhase(StateMachine.StatePhaseDesc statePhaseDesc)
	{
		switch((HandStates)statePhaseDesc.state)
		{
		case HandStates.IDLE:
			
			if ( statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT )
			{
				HandIcon.GetComponent<BaseControl>().Activate(false);
			}
			
			break;
			
		case HandStates.START:
			
			if ( statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT )
			{
				HandIcon.transform.localPosition = StartPos.localPosition;
				HandIcon.GetComponent<BaseControl>().Activate(true);
			}
			else if ( statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS )
			{
				// When the time in the state divided by WaitTime is clamped to 1, the wait has
				// finished. With WaitTime 0.2, the switch happens once the state has lasted 0.2
				// seconds.
				float normalizedStateWaitTime = Mathf.Clamp01(statePhaseDesc.timeInState / WaitTime);
				
				if ( normalizedStateWaitTime >= 1.0f )
				{
					SetState(HandStates.GO_TO_END_POS);
				}
			}
			
			break;
			
		case HandStates.GO_TO_END_POS:
			
			if ( statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT )
			{
				ChangeSpriteToClicked(true);
			}
			else if ( statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS )
			{
				// The fraction of ScrollTime drives the lerp. With ScrollTime 0.5, at 0.25 seconds
				// the hand sits halfway between the two positions.
				float normalizedStateTime = Mathf.Clamp01(statePhaseDesc.timeInState / ScrollTime);
						
				HandIcon.transform.localPosition = Vector3.Lerp(StartPos.localPosition, EndPos.localPosition,normalizedStateTime);
						
				if(normalizedStateTime >= 1.0f)
				{
					SetState(HandStates.WAIT);
				}
			}
			
			break;
			
		case HandStates.WAIT:
			
			if ( statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT )
			{
				ChangeSpriteToClicked(false);
				// The hide lasts as long as this state, so the icon has faded out by the time
				// START shows it again.
				HandIcon.GetComponent<BaseControl>().Hide(WaitTime);
			} 
			else if ( statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS )
			{
				float normalizedStateTime = Mathf.Clamp01(statePhaseDesc.timeInState / WaitTime);
			
				if ( normalizedStateTime >= 1.0f )
				{
					SetState(HandStates.START);
				}
			}
			
			break;
		}
	}
	
	private void SetState(HandStates newState)
	{
		_stateMachine.ChangeState((int)newState, false);
	}
	
	public void Activate(bool active, GameObject catapultRef)
	{
		// The catapult reference is stored even when deactivating. Passing null stops the
		// following in Update.
		_catapultRef = catapultRef;
		if ( active )
		{
			SetState(HandStates.START);
		}
		else
		{
			SetState(HandStates.IDLE);
		}
	}
	
	private void ChangeSpriteToClicked(bool clicked)
	{
		if(clicked)
		{
			Usefull.Sprite.ChangeSprite(HandIcon, "hand02", string.Empty);
		}
		else
		{
			Usefull.Sprite.ChangeSprite(HandIcon, "hand01", string.Empty);
		}
	}
}
