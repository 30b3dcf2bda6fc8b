/*
 * Records a live laser projectile for replay. Init must be called before the first caught frame.
 * It finds the LaserProjectile on the same object, registers the event with the replay manager,
 * and stores the laser's current world position as the line origin. While recording, each caught
 * frame appends the target's x and y, this object's z rotation and a fixed health of 1 to the
 * event's frame list.
 */
using UnityEngine;

// this event - is a new object base on the projectile

public class DefensiveProjectileEventReplayRecorder : MonoBehaviour
{
    private ReplayManager.LaserProjectileReplayEvent _projectileReplayEventRef;
    private LaserProjectile _laserProjRef;

    public void Init(ReplayManager.LaserProjectileReplayEvent evtRef)
    {
        _laserProjRef = base.GetComponent<LaserProjectile>();

        _projectileReplayEventRef = evtRef;
        Singleton.ReplayManager.RegisterAndInitEvent(evtRef);
        _projectileReplayEventRef.OriginPosition = _laserProjRef.transform.position;
    }
   
    private void CatchFrame()
    {
        // A frame with no laser or no target is skipped, not filled. The event's frame list can
        // then be shorter, and the replayed line plays for fewer frames.
        if (_laserProjRef != null)
        {
            if (_laserProjRef.target != null)
            {
                ReplayManager.ReplayFrameWithHealth replayFrame = new ReplayManager.ReplayFrameWithHealth(_laserProjRef.target.transform.position.x,
                                                                                 _laserProjRef.target.transform.position.y,
                                                                                 base.transform.rotation.eulerAngles.z,
                                                                                 1f);
                Singleton.ReplayManager.InitReplayFrame(replayFrame);
                _projectileReplayEventRef.ReplayFrames.Add(replayFrame);
            }
        }
    }

    private void FixedUpdate()
    {
        if (Singleton.ReplayManager.IsRecording == true)
        {
            if (Singleton.ReplayManager.CatchFrame == true)
            {
                CatchFrame();
            }
        }
    }
}
