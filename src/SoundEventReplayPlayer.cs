/*
 * Replays a sound. Init keeps the sound name, and SpawnEventObject plays it as a plain effect for
 * SOUND_SFX, or through the capped call with the string "projectile" for SOUND_CAPPED_SFX.
 */
using UnityEngine;


public class SoundEventReplayPlayer : BaseEventReplayPlayer
{
	private string _soundName;

	public override void Init(ReplayManager.BaseReplayEvent replayEvt)
	{
		base.Init( replayEvt );

		ReplayManager.SoundEvent replayEvent = (ReplayManager.SoundEvent)(replayEvt);

		if( replayEvent != null )
		{
			_soundName = replayEvent.SoundName;
		}
		else
		{
			DebugUtils.LogError("Wrong replayEvent object - misscast error");
		}
	}

    protected override void SpawnEventObject()
    {
        // Other event types play nothing.
        switch (_eventType)
        {
            case ReplayManager.EventTypeEnum.SOUND_SFX:
                {
                    SoundManager.PlaySFX(_soundName);
                }
                break;
            case ReplayManager.EventTypeEnum.SOUND_CAPPED_SFX:
                {
                    SoundManager.PlayCappedSFX(_soundName, "projectile");
                }
                break;
        }
}
}
