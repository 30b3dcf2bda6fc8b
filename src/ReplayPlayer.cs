/*
 * Plays back one object's recorded transform from the shared storage keyed by UniqueId. Call Init
 * first, then GetFramesToPlay, which loads the list and notes the last frame number, or -1 for an
 * empty list, which halts playback. FixedUpdate counts capture ticks, blends toward an entry on
 * the tick before its frame number, moves to the next entry on that number, and destroys the
 * object on the last one.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReplayPlayer : MonoBehaviour 
{
	public	string    UniqueId;

	private int 			_iCurrentFrame;
	private List<ReplayManager.ReplayFrame> _replayFrames;

	private int				_iLastFrameToPlay;

	/// <summary>
	/// Starts at 1 so that entry 0 can serve as the previous position for the first blend.
	/// </summary>
	private int				_iCurrentReplayFrame = 1;

	public	void Init(int uniqueNumber)
	{
		UniqueId = uniqueNumber.ToString();
		_iCurrentFrame = 0;
		_iCurrentReplayFrame = 1;
	}


	public	void GetFramesToPlay()
	{
		_replayFrames = Singleton.ReplayManager.CreateOrGetReplayFramesStorageInDict( UniqueId );
		if( _replayFrames != null && _replayFrames.Count > 0 )
		{
			_iLastFrameToPlay = _replayFrames[ _replayFrames.Count - 1 ].frame;
		}
		else
		{
			_iLastFrameToPlay = -1;
		}
	}

	private void ApplyFrame()
	{
		int framesToSkip = Singleton.ReplayManager.FramesToSkip % Singleton.ReplayManager.ModuloCounter;
		if( framesToSkip == 0 )
		{
			framesToSkip = Singleton.ReplayManager.ModuloCounter;
		}

		float interpolationValue = (float)framesToSkip / (float)Singleton.ReplayManager.ModuloCounter;

		Vector3 prevPos = _replayFrames[ _iCurrentReplayFrame - 1 ].GetOriginalPositionAndRotation();
		Vector3 currentPos = _replayFrames[ _iCurrentReplayFrame ].GetOriginalPositionAndRotation();

		float rot = Mathf.LerpAngle( prevPos.z, currentPos.z, interpolationValue);
		Vector3 pos = Vector3.Lerp( prevPos, currentPos, interpolationValue);
		pos.z = transform.position.z;

		transform.position = pos;

		transform.rotation = Quaternion.Euler( new Vector3( 0, 0, rot ) );
	}

	void FixedUpdate()
	{
		if( Singleton.ReplayManager.IsPlaying )
		{
			if (_iLastFrameToPlay == -1)
			{
				return;
			}

			// With entries at frames 3 and 7, a count of 2 blends entry 0 to entry 1, a count of 3
			// moves the index to 2, and a count of 6 blends entry 1 to entry 2; between those
			// ticks the object holds still.
			if( _iCurrentReplayFrame < _replayFrames.Count && _iCurrentFrame == _replayFrames[ _iCurrentReplayFrame ].frame - 1 )
			{
				ApplyFrame();
			}

			if( Singleton.ReplayManager.CatchFrame )
			{
				_iCurrentFrame++;

				if( _iCurrentReplayFrame < _replayFrames.Count && _iCurrentFrame == _replayFrames[ _iCurrentReplayFrame ].frame )
				{
					_iCurrentReplayFrame++;
				}

				if( _iCurrentFrame == _iLastFrameToPlay )
				{
					Destroy( gameObject );
				}
			}
		}
	}
}
