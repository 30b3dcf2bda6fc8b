/*
 * Records one object's x, y and z rotation into shared storage keyed by UniqueId. A frame is
 * stored only after a move of more than 0.1 on x or y, or a turn of more than 0.5 degrees, since
 * the last stored frame. Init clears that storage, so a reused id starts empty. CatchLastFrame
 * stores a frame with no check, and OnDestroy does the same once anything has been recorded, so
 * the final pose is kept.
 */
using UnityEngine;
using System.Collections.Generic;


public class ReplayRecorder : MonoBehaviour 
{
	const float POSITION_MIN_DELTA = 0.1f;
	const float ROTATION_MIN_DELTA = 0.5f;

	public	string 					UniqueId;
	private	List<ReplayManager.ReplayFrame> 	_replayFrames;

	/// <summary>
	/// Starts at zero, so the first capture is stored unless the object rests within the thresholds
	/// of the origin with a rotation near 0.
	/// </summary>
	private Vector3 previousFrame;

    void OnDestroy()
    {
        if (_replayFrames.Count > 0)
        {
            CatchFrame();
        }
    }

	public	void Init(int uniqueNumber)
	{
		UniqueId = uniqueNumber.ToString();
		_replayFrames = Singleton.ReplayManager.CreateOrGetReplayFramesStorageInDict( UniqueId );
		_replayFrames.Clear();
		previousFrame = Vector3.zero;
	}

	private void CatchFrame()
	{
		ReplayManager.ReplayFrame resultFrame = new ReplayManager.ReplayFrame
													( transform.position.x, 
                                                      transform.position.y,
													  transform.rotation.eulerAngles.z );

        Singleton.ReplayManager.InitReplayFrame( resultFrame );

		_replayFrames.Add( resultFrame );
	}

	void FixedUpdate()
	{
		if( Singleton.ReplayManager.IsRecording )
		{
		    if (Singleton.ReplayManager.CatchFrame)
		    {
                    // The difference is taken against the last stored frame, not the last tick, so
                    // slow drift is stored once it adds up past a threshold.
                    if (IsNewFrameChangedEnough(previousFrame - new Vector3(transform.position.x, transform.position.y, transform.rotation.eulerAngles.z)))
                    {
                        CatchFrame();
                        previousFrame = new Vector3(transform.position.x, transform.position.y, transform.rotation.eulerAngles.z);
                    }
		    }
		}
	}

	public void CatchLastFrame()
	{
		CatchFrame ();
	}

	/// <summary>
	/// Any one axis over its limit is enough; the rotation component is a raw difference of Euler
	/// angles in degrees.
	/// </summary>
	private bool IsNewFrameChangedEnough( Vector3 delta )
    {
	    if (Mathf.Abs(delta.x) > POSITION_MIN_DELTA)
	    {
	        return true;
	    }

	    if (Mathf.Abs(delta.y) > POSITION_MIN_DELTA)
	    {
	        return true;
	    }

	    if (Mathf.Abs(delta.z) > ROTATION_MIN_DELTA)
	    {
	        return true;
	    }

	    return false;
	}
}
