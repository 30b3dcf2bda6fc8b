/*
 * Plays back one recorded replay event in step with the replay clock. FixedUpdate acts only while
 * the replay manager is playing. It advances a private frame counter on each caught frame. On the
 * event's starting frame it spawns the event object and parents it at this object's origin. On
 * later frames it calls ApplyStuff until the play length is reached, then destroys the event.
 * Subclasses override Init, SpawnEventObject, ApplyStuff and DestroyEventObject, and Init must run
 * before playback so the starting frame and type are set.
 */
using UnityEngine;

public class BaseEventReplayPlayer : MonoBehaviour
{
    protected int _iCurrentFrame = 0;
    /// <summary>
    /// Number of frames after the start during which ApplyStuff runs. It stays 0 at the base level,
    /// so a base player destroys itself on the first frame past its start.
    /// </summary>
    protected int _iFramesCountToPlay = 0;
    protected int _iStartingFrame;
    protected ReplayManager.EventTypeEnum _eventType;
    protected GameObject _eventGameObject;


    public virtual void Init(ReplayManager.BaseReplayEvent replayEvt)
    {
        _iStartingFrame = replayEvt.FrameNumber;
        _eventType = replayEvt.EventType;
    }
    private void FixedUpdate()
    {
        if (Singleton.ReplayManager.IsPlaying == true)
        {
            // This check runs before the counter is incremented below, so ApplyStuff first sees
            // start + 1 and never the spawn frame. Example: start 10 and count 3 apply at 11 and
            // 12, then destroy at 13.
            if (_iCurrentFrame > _iStartingFrame)
            {
                if (_iStartingFrame + _iFramesCountToPlay <= _iCurrentFrame)
                {
                    DestroyEventObject();
                }
                else
                {
                    ApplyStuff();
                }
            }

            if (Singleton.ReplayManager.CatchFrame == true)
            {
                if (_iCurrentFrame == _iStartingFrame)
                {
                    SpawnEventObject();
                    if (_eventGameObject != null)
                    {
                        _eventGameObject.transform.parent = this.transform;
                        _eventGameObject.transform.localPosition = Vector3.zero;
                    }
                }

                _iCurrentFrame++;
            }
        }
    }

    protected virtual void ApplyStuff()
    {
        //Do nothing on base level
    }

    protected virtual void DestroyEventObject()
    {
        // Destroys this player's whole GameObject; a spawned event object goes with it because it
        // was parented here.
        DestroyObject(gameObject);
    }

    protected virtual void SpawnEventObject()
    {
        // Only STAR_GRANTED has an effect here, and it spawns nothing, so _eventGameObject stays
        // null and the parenting step is skipped.
        switch (_eventType)
        {
            case ReplayManager.EventTypeEnum.STAR_GRANTED:
                {
                    Singleton.ReplayManager.AddStar();
                    break;
                }
        }
    }
}
