/*
 * Makes an object bob around a base position with one sine wave per axis, advanced by
 * Singleton.TimeMachine.deltaTimeReal. SetBasePosition moves the base itself, easing from the
 * current base to a new one over a given time, and OnChangePosComplete fires when it arrives. Each
 * frame the position is the base plus the sine offset, so bobbing continues during a move.
 */
using UnityEngine;

public class FloatingObjectBehaviour : MonoBehaviour
{
    public Vector2 period = new Vector2(1f, 2f);
    public Vector2 periodOffset = new Vector2(0f, 0.8f);
    public Vector2 amplitude = new Vector2(10f, 10f);

    private float _fTimeCounter;

	private Vector3 _v3BaseIslandPosition = Vector3.zero;

	private bool _bLerpPos;
    private Vector3 _v3OldPosition = Vector3.zero;
    private Vector3 _v3NewPosition = Vector3.zero;
    private float _fLerpTime;
    private float _fChangePosProgress;

    public delegate void BehaviourComplete();

	public event BehaviourComplete OnChangePosComplete = delegate {};

	// Use this for initialization
	void Start ()
    {
        _fTimeCounter = 0;

		// Unless SetBasePosition has already set a non-zero target, the base is taken from the
		// current local position with z dropped.
		if( _v3BaseIslandPosition == _v3NewPosition )
		{
			_v3BaseIslandPosition = this.gameObject.transform.localPosition;
	        _v3BaseIslandPosition.z = 0f;
			_v3NewPosition = _v3BaseIslandPosition;
		}
    }

    // Update is called once per frame
    void Update()
    {
        if( _bLerpPos )
		{
			_fChangePosProgress += Singleton.TimeMachine.deltaTimeReal;
			float progress = _fChangePosProgress / _fLerpTime;

			// Once progress reaches 1 the base snaps exactly to the target and the move state is
			// cleared before the event is raised.
			if( progress < 1f )
			{
                progress = MathUtils.Progress.AcceleratedSlowdown(progress);
				_v3BaseIslandPosition.x = Mathf.Lerp( _v3OldPosition.x, _v3NewPosition.x, progress );
				_v3BaseIslandPosition.y = Mathf.Lerp( _v3OldPosition.y, _v3NewPosition.y, progress );
			}
			else
			{
				_v3BaseIslandPosition = _v3NewPosition;
				_fLerpTime = 0f;
				_fChangePosProgress = 0f;
				_bLerpPos = false;

				OnChangePosComplete();
			}
		}

        // The 0.65 factor slows the waves: with period.y 2, one full y cycle takes π / 0.65 ≈ 4.8
        // seconds.
        _fTimeCounter += (Singleton.TimeMachine.deltaTimeReal) * 0.65f;
		Vector3 offset = new Vector3 ();
        offset.x = Mathf.Sin(_fTimeCounter * period.x + periodOffset.x) * amplitude.x;
        offset.y = Mathf.Sin(_fTimeCounter * period.y + periodOffset.y) * amplitude.y;
        Usefull.SetLocalPosition(this.gameObject, _v3BaseIslandPosition + offset);
    }

    /// <summary>
    /// A fLerpTime of 0 makes the next Update divide to infinity and snap straight to the target.
    /// </summary>
    public void SetBasePosition(Vector3 newPos, float fLerpTime = 1.0f)
    {

        _v3OldPosition = _v3BaseIslandPosition;
        _v3NewPosition = newPos;
        _fLerpTime = fLerpTime;
        _fChangePosProgress = 0f;

        _bLerpPos = true;
    }
}
