/*
 * Replays the recorded catapult movement and health on this object. Start registers the player
 * with the replay manager. SetReplayFrames supplies the list that FixedUpdate reads, so it must be
 * called before playback starts. FixedUpdate walks that list in step with a caught-frame counter.
 * Each applied step interpolates between the previous and the current recorded frame: it moves the
 * body in x and y, turns the arm about z, and raises a health bar event when the recorded health
 * is not the maximum.
 */
using System.Collections.Generic;
using UnityEngine;

public class CatapultPlayer : MonoBehaviour
{
    public GameObject arm;

    private int _iCurrentFrame = 0;
    private List<ReplayManager.ReplayFrameWithHealth> _replayFrames;

    private float _maxHp = 100.0f;

    /// <summary>
    /// Starts at 1 because ApplyFrame reads the frame at index − 1; a list of fewer than two
    /// frames is not played.
    /// </summary>
    private int _iCurrentReplayFrame = 1;

    private void Start()
    {
        Singleton.ReplayManager.RegisterCatapultPlayer(this);
    }

    private void ApplyFrame()
    {
        //In case we missed some recording frames due to skip  
        int framesToSkipNotation = Singleton.ReplayManager.FramesToSkip % Singleton.ReplayManager.ModuloCounter;
        // Example: with FramesToSkip 7 and ModuloCounter 3, the remainder 1 gives a lerp factor of
        // 1/3. A remainder of 0 becomes 3 instead, giving factor 1, so the second frame is used as
        // recorded.
        if (framesToSkipNotation == 0)
        {
            framesToSkipNotation = Singleton.ReplayManager.ModuloCounter;
        }

        float lerpFactor = (float)framesToSkipNotation / (float)Singleton.ReplayManager.ModuloCounter;

        // The recorded vector holds x and y position with the arm's z rotation in z. The rotation
        // uses LerpAngle so it takes the short way across 0/360, while the z from the plain Lerp
        // is replaced below by this object's own depth.
        Vector3 firstFramePos = _replayFrames[_iCurrentReplayFrame-1].GetOriginalPositionAndRotation();
        Vector3 secondFramePos = _replayFrames[_iCurrentReplayFrame].GetOriginalPositionAndRotation();


        float resultZRotation = Mathf.LerpAngle(firstFramePos.z, secondFramePos.z, lerpFactor);
        Vector3 resultPosition = Vector3.Lerp(firstFramePos, secondFramePos, lerpFactor);

        resultPosition.z = this.transform.position.z;
        this.transform.position = resultPosition;
        arm.transform.rotation = Quaternion.Euler(new Vector3(0, 0, resultZRotation));
        // Health exactly at the 100 maximum raises no event.
        if (_replayFrames[_iCurrentReplayFrame].GetOriginalHealth() != _maxHp)
        {
            Singleton.SiEventManager.RaiseSiEvent(new BattleManager.HealthBarEvent(this.gameObject, _replayFrames[_iCurrentReplayFrame].GetOriginalHealth(), _maxHp));
        }
    }

    private void FixedUpdate()
    {
        if (Singleton.ReplayManager.IsPlaying == true)
        {
            // A recorded frame is applied one caught frame before its recorded number; for
            // example, a frame recorded at 5 is applied while _iCurrentFrame is 4.
            if (_iCurrentReplayFrame < _replayFrames.Count && _iCurrentFrame == _replayFrames[_iCurrentReplayFrame].frame - 1)
            {
                ApplyFrame();
            }

            if (Singleton.ReplayManager.CatchFrame == true)
            {
                _iCurrentFrame++;
                // The index moves on once the counter reaches the current frame's number. It stops
                // at the last index, so the reads at index − 1 and index in ApplyFrame stay in
                // range.
                if (_iCurrentReplayFrame < _replayFrames.Count - 1 &&
                    _iCurrentFrame == _replayFrames[_iCurrentReplayFrame].frame)
                {
                    _iCurrentReplayFrame++;
                }
            }
        }
    }

    public void SetReplayFrames(List<ReplayManager.ReplayFrameWithHealth> framesToPlay)
    {
        _replayFrames = framesToPlay;
    }
}
