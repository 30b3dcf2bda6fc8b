/*
 * Replays a score change. Init keeps the event's BattleScore, and SpawnEventObject passes it to
 * the replay manager's ChangeScore for SCORE_CHANGE events only.
 */
using UnityEngine;


public class ScoreChangeEventReplayPlayer : BaseEventReplayPlayer
{
	private int _iScore;

	public override void Init(ReplayManager.BaseReplayEvent replayEvt)
	{
		base.Init( replayEvt );

		ReplayManager.ScoreChangeEvent replayEvent = (ReplayManager.ScoreChangeEvent)(replayEvt);

		if( replayEvent != null )
		{
			_iScore = replayEvent.BattleScore;
		}
		else
		{
			DebugUtils.LogError("Wrong replayEvent object - misscast error");
		}
	}

    protected override void SpawnEventObject()
    {
        // Types other than SCORE_CHANGE leave the score untouched.
        switch (_eventType)
        {
            case ReplayManager.EventTypeEnum.SCORE_CHANGE:
                {
                    Singleton.ReplayManager.ChangeScore(_iScore);
                }
                break;
        }
	}
}
