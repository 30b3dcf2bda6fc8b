/*
 * Replays a resource theft. Init copies the stolen gold, mana and position from the event.
 * SpawnEventObject passes them to the replay manager's AddStolenResources for RESOURCE_STOLEN and
 * does nothing for other types.
 */
using UnityEngine;


public class ResourceEventReplayPlayer : BaseEventReplayPlayer
{
	private int _iStolenMana;
	private int _iStolenGold;
	private Vector3 _position;

	public override void Init(ReplayManager.BaseReplayEvent replayEvt)
	{
		base.Init( replayEvt );
		
		ReplayManager.ResourceReplayEvent replayEvent = (ReplayManager.ResourceReplayEvent)(replayEvt);
		
		if( replayEvent != null )
		{
			_iStolenGold = replayEvent.ResourceGold;
			_iStolenMana = replayEvent.ResourceMana;
			_position = replayEvent.Position;
		}
		else
		{
			DebugUtils.LogError("Wrong replayEvent object - misscast error");
		}
	}

    protected override void SpawnEventObject()
    {
        // Only RESOURCE_STOLEN has an action here.
        switch (_eventType)
        {
            case ReplayManager.EventTypeEnum.RESOURCE_STOLEN:
                {
                    Singleton.ReplayManager.AddStolenResources(_iStolenGold, _iStolenMana, _position);
                }
                break;
        }
}
}
