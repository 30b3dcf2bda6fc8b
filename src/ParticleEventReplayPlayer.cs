/*
 * Replays a recorded particle event in one of two modes, chosen by the event type. For PARTICLE,
 * Init copies the particle name and position, and SpawnEventObject spawns the effect once at that
 * spot. For ATTACHED_PARTICLE, Init also keeps the recorded frame list. SpawnEventObject then
 * parents the effect to this object, so ApplyStuff, which moves this object along the frames,
 * carries the effect with it.
 */
using UnityEngine;
using System.Collections.Generic;


public class ParticleEventReplayPlayer : BaseEventReplayPlayer
{
	private string _particleName;
	private Vector3 _position;
	private List<ReplayManager.ReplayFrame> _replayFrames;

	public override void Init(ReplayManager.BaseReplayEvent replayEvt)
	{
		base.Init( replayEvt );

		if( _eventType == ReplayManager.EventTypeEnum.PARTICLE )
		{
            ReplayManager.ParticleEvent replayEvent = (ReplayManager.ParticleEvent)(replayEvt);

            if( replayEvent != null )
            {
                _particleName = replayEvent.ParticleName;
                _position = replayEvent.ParticlePos;
            }
			else
			{
				DebugUtils.LogError("Wrong replayEvent object - misscast error");
			}
		}
        else if (_eventType == ReplayManager.EventTypeEnum.ATTACHED_PARTICLE)
        {
            ReplayManager.AttachedParticleEvent replayEvent = (ReplayManager.AttachedParticleEvent)(replayEvt);

            if (replayEvent != null)
            {
                _particleName = replayEvent.ParticleName;
                _replayFrames = replayEvent.ReplayFrames;

                if (replayEvent.ReplayFrames != null && replayEvent.ReplayFrames.Count > 0)
                {
                    // The frames to play come from the recorded list; with an empty list the base
                    // class value is left as it was.
                    _iFramesCountToPlay = _replayFrames.Count;
                    // The first recorded x and y become the spawn position.
                    _position = new Vector3((float)replayEvent.ReplayFrames[0].positionX, (float)replayEvent.ReplayFrames[0].positionY, 0.0f);
                }
                else
                {
                    _position = Vector3.zero;
                }

                // Z comes from the event, and ApplyStuff keeps it when it writes x and y.
                transform.position = new Vector3(0, 0, replayEvent.zPosition);
            }
            else
            {
                DebugUtils.LogError("Wrong replayEvent object - misscast error");
            }
        }
    }

    protected override void ApplyStuff()
    {
        if (_eventType != ReplayManager.EventTypeEnum.ATTACHED_PARTICLE)
        {
            return;
        }

        // With ModuloCounter 4, FramesToSkip 6 gives 2 and a blend of 0.5, and FramesToSkip 8
        // gives 0, raised to 4, and a blend of 1. The blend is therefore never 0.
        int framesToSkip = Singleton.ReplayManager.FramesToSkip % Singleton.ReplayManager.ModuloCounter;
        if (framesToSkip == 0)
        {
            framesToSkip = Singleton.ReplayManager.ModuloCounter;
        }

        float interpolationValue = (float)framesToSkip / (float)Singleton.ReplayManager.ModuloCounter;

        // Both this entry and the one before are read, so the offset must be at least 1 and below
        // the frame count.
        int iReplayFrameOffset = _iCurrentFrame - _iStartingFrame;

        Vector3 prevPos = _replayFrames[iReplayFrameOffset - 1].GetOriginalPositionAndRotation();
        Vector3 currentPos = _replayFrames[iReplayFrameOffset].GetOriginalPositionAndRotation();

        // LerpAngle takes the short way round, so going from 350 to 10 at 0.5 gives 0, not 180.
        float rot = Mathf.LerpAngle(prevPos.z, currentPos.z, interpolationValue);
        Vector3 pos = Vector3.Lerp(prevPos, currentPos, interpolationValue);
        pos.z = transform.position.z;

        transform.position = pos;
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, rot));
    }

    protected override void SpawnEventObject()
    {
        switch (_eventType)
        {
            case ReplayManager.EventTypeEnum.PARTICLE:
            {
                var particleControl = Singleton.ParticleManager.SpawnParticleControl(_particleName, _position);
                break;
            }
            case ReplayManager.EventTypeEnum.ATTACHED_PARTICLE:
            {
                var particle = Singleton.ParticleManager.SpawnParticleControl(_particleName, _position);
                // A zero local position and unit scale pin the effect to this object as ApplyStuff
                // moves it.
                particle.transform.parent = transform;
                particle.transform.localPosition = Vector3.zero;
                particle.transform.localScale = Vector3.one;
                break;
            }
        }
    }
}
