/*
 * Records the catapult's x and y position, arm z rotation and scaled health into the shared list
 * that Start fetches from the replay manager. On each caught frame while recording, a frame is
 * added only when one of those four values changed since the last added frame, so periods without
 * change add nothing. Each new frame is passed to the replay manager's InitReplayFrame before it
 * is appended.
 */
using UnityEngine;
using System.Collections.Generic;


public class CatapultRecorder : MonoBehaviour
{
    public GameObject arm;


    private List<ReplayManager.ReplayFrameWithHealth> _recordsListRef;

    /// <summary>
    /// Starts at zero with health 100. A catapult at (0, 0) with its arm at rotation 0 and scaled
    /// health reading 100 therefore records nothing until something changes.
    /// </summary>
    private Vector3 previousFrame = new Vector3();

    private float previousHp = 100.0f;

    private void Start()
    {
        _recordsListRef = Singleton.ReplayManager.GetCatapultRecordsListRef();
    }

    private void FixedUpdate()
    {
        if (Singleton.ReplayManager.IsRecording == true)
        {
            if (Singleton.ReplayManager.CatchFrame == true)
            {
                if (this.previousFrame != new Vector3(transform.position.x, transform.position.y, arm.transform.rotation.eulerAngles.z) ||
                    this.previousHp != Singleton.CatapultManager.GetScaledHpLeft())
                {
                    CatchFrame();
                    this.previousFrame = new Vector3(transform.position.x, transform.position.y, arm.transform.rotation.eulerAngles.z);
                    this.previousHp = Singleton.CatapultManager.GetScaledHpLeft();
                }
            }
        }
    }

    private void CatchFrame()
    {
        ReplayManager.ReplayFrameWithHealth recordedFrameWithHP = new ReplayManager.ReplayFrameWithHealth(this.transform.position.x,
                                                                                            this.transform.position.y,
                                                                                            arm.transform.rotation.eulerAngles.z,
                                                                                            Singleton.CatapultManager.GetScaledHpLeft());
        Singleton.ReplayManager.InitReplayFrame(recordedFrameWithHP);
        _recordsListRef.Add(recordedFrameWithHP);
    }    
}
