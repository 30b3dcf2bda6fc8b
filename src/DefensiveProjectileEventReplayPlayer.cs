/*
 * Replays a recorded defensive laser as a line from a fixed origin to the recorded target
 * positions. Init reads the frame list, origin and depth from a LaserProjectileReplayEvent and
 * sets the play length to the frame count. The base FixedUpdate then spawns the laser prefab on
 * the starting frame and calls ApplyStuff on later frames. ApplyStuff interpolates between two
 * recorded target positions and moves the line's end point, while the start point stays at the
 * origin.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefensiveProjectileEventReplayPlayer : BaseEventReplayPlayer 
{
    private List<ReplayManager.ReplayFrameWithHealth> _replayFrames;
    private Vector3 _originPoint;

    public override void Init(ReplayManager.BaseReplayEvent replayEvt)
    {
        base.Init(replayEvt);

        ReplayManager.LaserProjectileReplayEvent laserEvent = replayEvt as ReplayManager.LaserProjectileReplayEvent;
        if (laserEvent != null)
        {
            _replayFrames = laserEvent.ReplayFrames;
            // Play length equals the frame count, so ApplyStuff runs for offsets 1 to Count − 1
            // and its reads at offset − 1 and offset stay in range; offset 1 blends frames 0 and
            // 1.
            _iFramesCountToPlay = _replayFrames.Count;
            transform.position = new Vector3(0f, 0f, laserEvent.zPosition);
            _originPoint = laserEvent.OriginPosition;
        }
        else
        {
            // On a wrong event class the list stays null and the play length stays 0. The base
            // therefore destroys this player on the first frame past the start without calling
            // ApplyStuff.
            DebugUtils.LogError("Wrong replayEvent object - misscast error");
        }
    }

    protected override void ApplyStuff()
    {
        int framesToSkipToIndexer = Singleton.ReplayManager.FramesToSkip % Singleton.ReplayManager.ModuloCounter;
        if (framesToSkipToIndexer == 0)
        {
            framesToSkipToIndexer = Singleton.ReplayManager.ModuloCounter;
        }

        float lerpFactor = (float)framesToSkipToIndexer / (float)Singleton.ReplayManager.ModuloCounter;

        int currentFrameCounter = (_iCurrentFrame - _iStartingFrame);

        Vector3 firstFramePos = _replayFrames[currentFrameCounter - 1].GetOriginalPositionAndRotation();
        Vector3 secondFramePos = _replayFrames[currentFrameCounter].GetOriginalPositionAndRotation();
        Vector3 resultPosition = Vector3.Lerp(firstFramePos, secondFramePos, lerpFactor);

        // The end point keeps this object's recorded depth instead of the interpolated z, which
        // carries the recorded rotation.
        resultPosition.z = transform.position.z;

        _eventGameObject.GetComponent<LineRenderer>().SetPosition(1, resultPosition);
    }

    protected override void SpawnEventObject()
    {
        switch (_eventType)
        {
            case ReplayManager.EventTypeEnum.PROJECTILE_LASER:
                {
                    _eventGameObject = Instantiate(Resources.Load("Prefabs/Castle/Projectiles/Defence/DefenceLaserProjectile")) as GameObject;
                    _eventGameObject.GetComponent<LineRenderer>().SetPosition(0, _originPoint);
                    break;
                }
        }
        RemoveRedundantComponents();
    }

    /// <summary>
    /// Strips the collider and the live LaserProjectile behaviour from the spawned prefab, so the
    /// replayed laser only draws its line.
    /// </summary>
    private void RemoveRedundantComponents()
    {
        // RemoveRedundant  as this is just a replayed object 
        CircleCollider2D defenceLaserCollider = _eventGameObject.GetComponent<CircleCollider2D>();
        if (defenceLaserCollider != null)
        {
            Destroy(defenceLaserCollider);
        }

        LaserProjectile laserProjectile = _eventGameObject.GetComponent<LaserProjectile>();
        if (laserProjectile != null)
        {
            Destroy(laserProjectile);
        }
    }
}
