/*
 * Records the path of an object that carries an attached particle. Init gives the event a new
 * empty frame list and registers it with the replay manager. Each FixedUpdate that is recording
 * and flagged for capture then appends x, y and z rotation, with no minimum-change filter.
 */
using UnityEngine;
using System.Collections.Generic;


public class ParticleEventReplayRecorder : MonoBehaviour
{
    private ReplayManager.AttachedParticleEvent _attachedParticleReplayEventRef;

    public void Init(ReplayManager.AttachedParticleEvent evtRef)
    {
        _attachedParticleReplayEventRef = evtRef;
        _attachedParticleReplayEventRef.ReplayFrames = new List<ReplayManager.ReplayFrame>();

        Singleton.ReplayManager.RegisterAndInitEvent(evtRef);
    }

    private void CatchFrame()
    {
        ReplayManager.ReplayFrame resultFrame = new ReplayManager.ReplayFrame
            (transform.position.x,
                transform.position.y,
                transform.rotation.eulerAngles.z);

        Singleton.ReplayManager.InitReplayFrame(resultFrame);

        _attachedParticleReplayEventRef.ReplayFrames.Add(resultFrame);
    }

    void FixedUpdate()
    {
        if (Singleton.ReplayManager.IsRecording)
        {
            if (Singleton.ReplayManager.CatchFrame)
            {
                CatchFrame();
            }
        }
    }
}
