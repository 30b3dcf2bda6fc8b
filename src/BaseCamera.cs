/*
 * Drives a Unity orthographic camera once per LateUpdate with three separate animations: a
 * position move, an orthographic-size zoom and a random shake. Public calls such as MoveTo,
 * SetTarget, Zoom and Shake only store a start, destination, duration and curve. MoveUpdate,
 * ZoomUpdate and ShakeUpdate then advance the elapsed time and write the transform and size.
 * _cameraState chooses the move behaviour, including following a Rigidbody2D with a speed-based
 * lead and zoom. After the updates, the position is clamped to the world bounds. Every size change
 * goes through SetNewCameraOrtoSize, which clamps it and raises onCameraOrthoChange.
 */
using System;
using UnityEngine;


public class BaseCamera : MonoBehaviour 
{
	/// <summary>
	/// GetCurve maps each value to one of the inspector curve fields below, and any value it does
	/// not list falls back to linearCurve.
	/// </summary>
	public enum ECameraCurve
	{
		CURVE_LINEAR,
		CURVE_SLOWDOWN,
		CURVE_ACCELERATE,
		CURVE_ACCELERATE_SLOWDOWN,
		CURVE_SHAKE
	}

	/// <summary>
	/// Selects what MoveUpdate does each frame: STOP_MOVE does nothing, MOVE_TO eases from
	/// _v3StartPosition to _v3DestPosition, SET_TARGET snaps to _v3DestPosition, and FOLLOW tracks
	/// _TargetRigidBody.
	/// </summary>
	public enum ECameraState
	{
		CAMERA_STOP_MOVE,
		CAMERA_MOVE_TO,
		CAMERA_SET_TARGET,
		CAMERA_FOLLOW
	}

	public delegate void CameraMoveEndHandler();
	/// <summary>
	/// Raised by MoveUpdate on the frame a MOVE_TO with no rigid body target runs past its
	/// duration; the empty lambda lets it be invoked without a null check.
	/// </summary>
	public event CameraMoveEndHandler OnCameraMoveEnd = () => { };

	public delegate void OverrideBaseCamera();

	public delegate void CameraOrthoChange();

	// =========================================================
	// private:
	// =========================================================

	/**
	 * @var _bSetTargetInTime - true, if SetTarget(Rigidbody2D rb, float zoomSpeedFactor, float offsetMin, float offsetSpeedFactor, ECameraCurve curveType, float t) was used for follow.
	 */
	private bool _bSetTargetInTime = false;

	/// <summary>
	/// Follow settings stored by SetTarget(Rigidbody2D, ...) and read on every FOLLOW frame: the
	/// minimum horizontal lead, the lead added per unit of horizontal speed, and the orthographic
	/// size added per unit of speed.
	/// </summary>
	private	float _fOffsetMin = 0f;
	private float _fOffsetSpeedFactory = 0f;
	private float _fZoomSpeedFactory = 0f;

	/// <summary>
	/// Duration and elapsed time of the current move; FOLLOW mode reuses them as its easing window,
	/// and MoveUpdate passes the duration on when it restarts a follow or falls back to a move.
	/// </summary>
	private float _fMoveToTime = 0.0f;
	private float _fMoveToCurrentTime = 0.0f;
	
	private AnimationCurve _currentMoveCurve = null;
	
	private float _fShakeTime = 0.0f;
	private float _fShakeCurrentTime = 0.0f;
	private AnimationCurve _currentShakeCurve = null;

	/// <summary>
	/// Zoom start and end sizes; ZoomUpdate lerps between them over _fZoomTime.
	/// </summary>
	private float _fStartOrtographicSize = 0.0f;
	private float _fDestOrtho = 0.0f;

	private float _fZoomTime = 0.0f;
	private AnimationCurve _currentZoomCurve = null;

	/// <summary>
	/// DEF_ORTHO_SIZE is the size ResetZoom returns to; SCENE_VIRTUAL_HEIGHT is the fixed height of
	/// the virtual screen space used by GetVirtualWidth, GetVirtualHeight and
	/// WorldToVirtualScreenPosition.
	/// </summary>
	private const float DEF_ORTHO_SIZE = 15.36f;
	private const float SCENE_VIRTUAL_HEIGHT = 1536.0f;

	// =========================================================

	// ================================================
	// public:
	// ================================================
	
	/**
	 * @var staticCamera - if this falg is true, this camera cannot change the position
	 */
	public bool staticCamera = false;

	/// <summary>
	/// Curves assigned in the inspector; GetCurve returns one of these, and MoveUpdate, ZoomUpdate
	/// and ShakeUpdate evaluate it at a 0..1 progress.
	/// </summary>
	public AnimationCurve linearCurve;
	public AnimationCurve accelerateCurve;
	public AnimationCurve slowdownCurve;
	public AnimationCurve acceleratedSlowdownCurve;
	public AnimationCurve shakeCurve;

	/// <summary>
	/// Called in LateUpdate after the move, zoom and shake updates but before the bounds clamp, so
	/// anything it does to the position is still clamped.
	/// </summary>
	public OverrideBaseCamera overrideBaseCamera;

	/// <summary>
	/// Invoked by SetNewCameraOrtoSize after the new size has been clamped.
	/// </summary>
	public CameraOrthoChange onCameraOrthoChange;

	// ================================================
	// private:
	// ================================================

	private Camera _myCamera;
	private Rigidbody2D _TargetRigidBody;

	private ECameraState _cameraState = ECameraState.CAMERA_STOP_MOVE;


	/// <summary>
	/// Last interpolated orthographic size; the FOLLOW easing and ZoomUpdate both write it before
	/// passing it to SetNewCameraOrtoSize.
	/// </summary>
	private float _fCurrentCameraOrtho = 0.0f;

	/// <summary>
	/// Normalized progress shared by the move, zoom and shake updates; each one overwrites it
	/// before reading it in the same frame.
	/// </summary>
	private float _fLinearProgres = 0.0f;

	private float _fMaxOrtho;
	private float _fMinOrtho;

	private Vector3 _v3StartPosition = Vector3.zero;
	private Vector3 _v3DestPosition = Vector3.zero;
	private Vector3 _v3CurrentPosition = Vector3.zero;

	/// <summary>
	/// float.MaxValue marks "no zoom running": ZoomUpdate returns while the elapsed time exceeds
	/// _fZoomTime, and every zoom call resets the elapsed time to zero.
	/// </summary>
	private float _fZoomToCurrentTime = float.MaxValue;

	private float _fShakeAmplitude = 0.0f;
	private bool _bShakeInProgress = false;
	/// <summary>
	/// Shake displacement added to the camera this frame; the next LateUpdate subtracts it before
	/// any update runs, so shakes never build up in the stored position.
	/// </summary>
	private Vector3 _v3ShakeOffset = Vector3.zero;

	/// <summary>
	/// World rectangle that ClampCameraPositionToWorldSize keeps the view inside; SetWorldBounds
	/// also derives the maximum orthographic size from it.
	/// </summary>
	private Vector2 _minXY = Vector2.zero;
	private Vector2 _maxXY = Vector2.zero;


	// ================================================


	void MoveUpdate()
	{
		// Called from LateUpdate before the zoom and shake updates.
		if (_cameraState == ECameraState.CAMERA_STOP_MOVE) return;
		
		switch (_cameraState)
		{
		case ECameraState.CAMERA_MOVE_TO:
			_fMoveToCurrentTime += Time.deltaTime;

			_fLinearProgres = 0f;
			// A move ends only when its time is up and there is no rigid body target; for example,
			// a 2 s move gives progress 0.25 after 0.5 s and becomes exactly 1 once elapsed passes
			// 2 s.
			if (_fMoveToCurrentTime > _fMoveToTime && _TargetRigidBody == null)
			{
				_fLinearProgres = 1.0f;
				_cameraState = ECameraState.CAMERA_STOP_MOVE;
			}
			else 
			{
				_fLinearProgres = _fMoveToCurrentTime / _fMoveToTime;
			}

			//if camera following rigid body never switch camera state in internal functions
			if (_TargetRigidBody)
			{
				// While a follow target is moving horizontally, SetTarget puts the state back to
				// FOLLOW and restarts its eased timer. The lerp below still runs this frame, but
				// between the new start (the camera) and the new destination (the body). Because
				// the state is no longer STOP_MOVE, OnCameraMoveEnd is not raised.
				if (_TargetRigidBody.velocity.x != 0)
				{
					SetTarget(_TargetRigidBody,
					          _fZoomSpeedFactory,
					          _fOffsetMin,
					          _fOffsetSpeedFactory, 
					          ECameraCurve.CURVE_ACCELERATE_SLOWDOWN, 
					          _fMoveToTime);
				}
			}
			
			float fProgressCurveMove = _currentMoveCurve.Evaluate(_fLinearProgres);
			
			_v3CurrentPosition = Vector3.Lerp(_v3StartPosition, _v3DestPosition, fProgressCurveMove);
			
			// Only x and y are animated; the camera keeps its own z.
			_myCamera.transform.position = new Vector3(
				_v3CurrentPosition.x,
				_v3CurrentPosition.y,
				_myCamera.transform.position.z);

			// Fires once, because next frame the early return at the top skips STOP_MOVE.
			if (_cameraState == ECameraState.CAMERA_STOP_MOVE)
				OnCameraMoveEnd();
			break;

		case ECameraState.CAMERA_SET_TARGET:
			// The destination is not refreshed from the target, so this holds the position
			// captured by SetTarget(GameObject) on every frame until another call changes state.
			_myCamera.transform.position = new Vector3(_v3DestPosition.x, _v3DestPosition.y, _myCamera.transform.position.z);
			break;

		case ECameraState.CAMERA_FOLLOW:
			{
				_fMoveToCurrentTime += Time.deltaTime;
				
				// Progress is not capped at 1 here; while following, the timer keeps running until
				// SetTarget restarts it.
				_fLinearProgres = _fMoveToCurrentTime / _fMoveToTime;
				float fProgressCurveFollow = _currentMoveCurve.Evaluate(_fLinearProgres);

				if (_TargetRigidBody != null)
				{
					if (_TargetRigidBody.velocity.x != 0)
					{
						// Lead ahead of the body in its direction of travel: with an offset factor
						// of 0.5 and velocity.x of -4, x becomes body.x - 2.
						float fRigidbodySpeed = Mathf.Abs(_TargetRigidBody.velocity.x);
						_v3CurrentPosition.x = (_TargetRigidBody.position.x + _fOffsetSpeedFactory*fRigidbodySpeed * Mathf.Sign(_TargetRigidBody.velocity.x));
						_v3CurrentPosition.y = (_TargetRigidBody.position.y);
						_v3CurrentPosition.z = (_myCamera.transform.position.z);
							
						// With _fMinOrtho 5, a zoom factor of 1 and speed 4, this gives 9, which
						// is kept within 7 to 15 here and then within _fMinOrtho to _fMaxOrtho by
						// SetNewCameraOrtoSize.
						float fDestOrtho = Mathf.Clamp(_fMinOrtho + _fZoomSpeedFactory*fRigidbodySpeed, 7.0f, 15.0f);
						// In eased mode the start is re-read from the camera each frame, so each
						// frame covers a curve-weighted fraction of the remaining gap instead of
						// one fixed path.
						if (_bSetTargetInTime == true)
						{
							_fCurrentCameraOrtho = _myCamera.orthographicSize;
							
							_v3StartPosition.x = _myCamera.transform.position.x;
							_v3StartPosition.y = _myCamera.transform.position.y; 
								
							// The speed-based lead is used only when it beats the minimum lead and
							// the zoom exceeds the minimum size. For example, factor 0.5 at speed
							// 4 gives 2, which beats an offsetMin of 1; otherwise the minimum lead
							// and _fMinOrtho are used.
							if ((fRigidbodySpeed * _fOffsetSpeedFactory > _fOffsetMin) && (fDestOrtho > _fMinOrtho ) )
							{
								_v3CurrentPosition.x = _v3StartPosition.x + (_v3CurrentPosition.x - _v3StartPosition.x) * fProgressCurveFollow;
								_fCurrentCameraOrtho = Mathf.Lerp(_fCurrentCameraOrtho, fDestOrtho, fProgressCurveFollow);
							}
							else
							{
								_v3CurrentPosition.x = _TargetRigidBody.position.x + _fOffsetMin*Mathf.Sign(_TargetRigidBody.velocity.x);
								fDestOrtho = _fMinOrtho;
								_fCurrentCameraOrtho = Mathf.Lerp(_fCurrentCameraOrtho, fDestOrtho, fProgressCurveFollow);
							}
							
							_v3CurrentPosition.y = _v3StartPosition.y + (_TargetRigidBody.transform.position.y - _v3StartPosition.y) * fProgressCurveFollow;
							SetNewCameraOrtoSize(_fCurrentCameraOrtho);
						}
						else
						{
							// Without eased mode the size jumps straight to the speed-based value
							// each frame.
							SetNewCameraOrtoSize(fDestOrtho);
						}
						_myCamera.transform.position = _v3CurrentPosition;
					}
					else
					{
						// When the body stops horizontally, an eased move to its position plus the
						// minimum lead begins. MoveToInternal ignores the passed z and switches
						// the state to MOVE_TO, so the Zoom call after it passes its follow guard.
						// For example, a _fMinOrtho of 5 with a current size of 10 gives a ratio
						// of 0.5.
						MoveToInternal(new Vector3( _TargetRigidBody.transform.position.x + _fOffsetMin,
						                            _TargetRigidBody.transform.position.y,
						                            _myCamera.transform.position.y),
						               ECameraCurve.CURVE_ACCELERATE_SLOWDOWN,
						               _fMoveToTime);
						Zoom(_fMinOrtho / _myCamera.orthographicSize, ECameraCurve.CURVE_ACCELERATE_SLOWDOWN, _fMoveToTime);
					}
				}
				else
				{
					// With the target gone, the camera eases back to _v3StartPosition. SetTarget
					// recorded that position, and the eased branch refreshes it to the camera
					// position each frame.
					MoveToInternal(new Vector3(_v3StartPosition.x,
					                           _v3StartPosition.y, 
					                           _myCamera.transform.position.z), 
					               ECameraCurve.CURVE_ACCELERATE_SLOWDOWN, 
					               _fMoveToTime);
					return;
				}
			}
			break;
		}
	}

	public void MoveTo(GameObject target, ECameraCurve curveType, float t)
	{
		// Clearing the target lets the MOVE_TO end and raise OnCameraMoveEnd instead of being
		// turned back into a follow.
		_TargetRigidBody = null;
		MoveToInternal(target.transform.position, curveType, t);
	}

	public void MoveTo(Vector3 v3DestPoint, ECameraCurve curveType, float t)
	{
		_TargetRigidBody = null;
		MoveToInternal(v3DestPoint, curveType, t);
	}

	public void Move(Vector2 v2MoveVector, ECameraCurve curveType, float t)
	{
		_TargetRigidBody = null;
		// The destination is relative to the current x and y; the Vector2 becomes a Vector3 with z
		// 0, which MoveToInternal replaces with the camera's z.
		Vector2 v2MovePoint = _myCamera.transform.position.ToVector2() + v2MoveVector;
		MoveToInternal(v2MovePoint, curveType, t);
	}

	public void StopMoveTo()
	{
		// Queues a zero-length MOVE_TO onto the current position rather than stopping outright.
		// With no rigid body target and a positive frame time, the next MoveUpdate finishes it at
		// once and raises OnCameraMoveEnd; the target itself is not cleared here.
		_v3StartPosition = _myCamera.transform.position;
		_v3DestPosition = _v3StartPosition;
		_v3CurrentPosition = _v3StartPosition;
		
		_fMoveToTime = 0.0f;
		_fMoveToCurrentTime = 0.0f;
		
		_currentMoveCurve = GetCurve(ECameraCurve.CURVE_LINEAR);
		_cameraState = ECameraState.CAMERA_MOVE_TO;
	}

	private void MoveToInternal(Vector3 v3DestPoint, ECameraCurve curveType, float t)
	{
		// Every move starts from the live transform position, so a new move picks up smoothly from
		// wherever the previous one stopped.
		_v3StartPosition = _myCamera.transform.position;
		_v3DestPosition = new Vector3( v3DestPoint.x, v3DestPoint.y, _myCamera.transform.position.z);
		_v3CurrentPosition = _v3StartPosition;
		
		_fMoveToTime = t;
		_fMoveToCurrentTime = 0.0f;
		
		_currentMoveCurve = GetCurve(curveType);
		_cameraState = ECameraState.CAMERA_MOVE_TO;
	}

	public void SetTarget(GameObject target)
	{
		_v3DestPosition = new Vector3(	target.transform.position.x, 
		                              	target.transform.position.y, 
		                              	_myCamera.transform.position.z);
		_cameraState = ECameraState.CAMERA_SET_TARGET;
	}

	public void SetTarget(GameObject target, ECameraCurve curveType, float t)
	{
		MoveTo(target, curveType, t);
	}

	public void SetTarget(GameObject target, float offset , ECameraCurve curveType, float t)
	{
		_v3StartPosition = _myCamera.transform.position;
		
		// The target is shifted horizontally by offset; MoveTo then re-reads the start from the
		// camera and clears any rigid body target.
		_v3DestPosition = new Vector3(	target.transform.position.x + offset, 
		                              	target.transform.position.y, 
		                              	_myCamera.transform.position.z);
		MoveTo(_v3DestPosition, curveType, t);
	}


	/**
	 * @brief Follow to the Rigidbody2D externally. Will bet camera's state changed externally.
	 */ 
	public void SetTarget(Rigidbody2D rb, float zoomSpeedFactor, float offsetMin, float offsetSpeedFactor, ECameraCurve curveType, float t)
	{
		// Sets up the follow and then adds an easing curve and window; _bSetTargetInTime makes
		// FOLLOW frames ease toward the lead and zoom instead of jumping to them.
		SetTarget(rb, zoomSpeedFactor, offsetMin, offsetSpeedFactor);
		_fCurrentCameraOrtho = _myCamera.orthographicSize;
		
		_currentMoveCurve = GetCurve(curveType);
		_fMoveToTime = t;
		
		_bSetTargetInTime = true;
		_fMoveToCurrentTime = 0.0f;
	}

	/// <summary>
	/// This overload leaves _bSetTargetInTime unchanged, so an earlier eased follow stays eased;
	/// only ResetCameraState clears it.
	/// </summary>
	public void SetTarget(Rigidbody2D rb, float zoomSpeedFactor, float offsetMin, float offsetSpeedFactor)
	{
		_v3StartPosition = _myCamera.transform.position;
		_v3DestPosition = new Vector3( rb.transform.position.x, rb.transform.position.y, _myCamera.transform.position.z);
		
		_TargetRigidBody = rb;
		
		_fOffsetMin = offsetMin;
		_fZoomSpeedFactory = zoomSpeedFactor;
		_fOffsetSpeedFactory = offsetSpeedFactor;
		
		// While in FOLLOW with a body set, Zoom, ZoomTo, ScrollZoom and ResetZoom refuse to run.
		_cameraState = ECameraState.CAMERA_FOLLOW;
	}

	public void ShakeUpdate()
	{
		// The offset is added after the move has been written and subtracted again at the start of
		// the next LateUpdate. For example, an amplitude of 0.5 and a curve value of 0.4 give a
		// radius of 0.2; x and y come from two separate unit-circle samples, so each stays within
		// ±0.2.
		if (_bShakeInProgress == true)
		{
			_fShakeCurrentTime += Time.deltaTime;
			if(_fShakeCurrentTime > _fShakeTime)
			{
				_fLinearProgres = 1.0f;
				_bShakeInProgress = false;
			}
			else 
			{
				_fLinearProgres = _fShakeCurrentTime / _fShakeTime;
			}
			float fProgressCurveShake = _currentShakeCurve.Evaluate(_fLinearProgres) * _fShakeAmplitude;
			_v3ShakeOffset = new Vector3(
				UnityEngine.Random.insideUnitCircle.x * fProgressCurveShake,
				UnityEngine.Random.insideUnitCircle.y * fProgressCurveShake,
				0);
			_myCamera.transform.position += _v3ShakeOffset;
		}
	}

	public void Shake(float amplitude, ECameraCurve curveType, float t)
	{
		// Calling again while a shake runs restarts it with the new amplitude, curve and duration.
		_fShakeAmplitude = amplitude;
		
		_fShakeTime = t;
		_fShakeCurrentTime =0.0f;
		
		_currentShakeCurve = GetCurve(curveType);
		_bShakeInProgress = true;
	}

	public void ZoomUpdate()
	{
		if (_fZoomToCurrentTime > _fZoomTime)
			return;

		_fZoomToCurrentTime += Time.deltaTime;
		// The last frame uses progress exactly 1 so the size lands on _fDestOrtho; after that the
		// elapsed time exceeds _fZoomTime and the early return stops the zoom.
		if (_fZoomToCurrentTime > _fZoomTime)
		{
			_fLinearProgres = 1.0f;
		}
		else
		{
			_fLinearProgres = _fZoomToCurrentTime / _fZoomTime;
		}
		
		float fProgressCurveZoom = _currentZoomCurve.Evaluate(_fLinearProgres);
		_fCurrentCameraOrtho = Mathf.Lerp(_fStartOrtographicSize, _fDestOrtho, fProgressCurveZoom);
		SetNewCameraOrtoSize(_fCurrentCameraOrtho);
	}

	public void Zoom(float zoomPerc, ECameraCurve curveType, float t)
	{
		if (_cameraState == ECameraState.CAMERA_FOLLOW && _TargetRigidBody != null)
		{
			DebugUtils.LogWarning("Can't Zoom camera while following rigid body target");
			return;
		}
		
		_fStartOrtographicSize = _myCamera.orthographicSize;
		// Relative zoom: a zoomPerc of 0.5 on a size of 10 targets 5, which is then clamped to
		// _fMinOrtho.._fMaxOrtho when applied.
		_fDestOrtho = _fStartOrtographicSize * zoomPerc;
		_fCurrentCameraOrtho = _fStartOrtographicSize;
		
		_fZoomTime = t;
		_fZoomToCurrentTime = 0.0f;
		
		_currentZoomCurve = GetCurve(curveType);
	}

	public void ZoomTo(float TargetOrthosize, ECameraCurve curveType, float t)
	{
		if (_cameraState == ECameraState.CAMERA_FOLLOW && _TargetRigidBody != null)
		{
			DebugUtils.LogWarning("Can't Zoom camera while following rigid body target");
			return;
		}
		
		_fStartOrtographicSize = _myCamera.orthographicSize;
		_fDestOrtho = TargetOrthosize;
		// Targets below 5 are raised to 5 before the min/max clamp is applied.
		if(_fDestOrtho < 5)
		{
			_fDestOrtho = 5;
		}
		_fCurrentCameraOrtho = _fStartOrtographicSize;
		
		_fZoomTime = t;
		_fZoomToCurrentTime = 0.0f;
		
		_currentZoomCurve = GetCurve(curveType);
	}

	public void ScrollZoom(float Orthosize, ECameraCurve curveType, float t)
	{
		if (_cameraState == ECameraState.CAMERA_FOLLOW && _TargetRigidBody != null)
		{
			DebugUtils.LogWarning("Can't Zoom camera while following rigid body target");
			return;
		}
		
		_fStartOrtographicSize = _myCamera.orthographicSize;
		// Additive change: a scroll value of -2 on a size of 10 targets 8.
		_fDestOrtho = _fStartOrtographicSize + Orthosize;
		_fCurrentCameraOrtho = _fStartOrtographicSize;
		
		_fZoomTime = t;
		_fZoomToCurrentTime = 0.0f;
		
		_currentZoomCurve = GetCurve(curveType);
	}

	public void ResetZoom(ECameraCurve curveType, float t)
	{
		if (_cameraState == ECameraState.CAMERA_FOLLOW && _TargetRigidBody != null)
		{
			DebugUtils.LogWarning("Can't Zoom camera while following rigid body target");
			return;
		}
		
		_fStartOrtographicSize = _myCamera.orthographicSize;
		_fDestOrtho = DEF_ORTHO_SIZE;
		_fCurrentCameraOrtho = _fStartOrtographicSize;
		
		_fZoomTime = t;
		_fZoomToCurrentTime = 0.0f;
		
		_currentZoomCurve = GetCurve(curveType);
	}

	/// <summary>
	/// The three rect-fitting zooms below have no follow guard. The visible width is 2 × size ×
	/// aspect, so a width of 32 at aspect 16/9 gives a size of 9.
	/// </summary>
	public void ZoomToWidth(float fRectWidth, ECameraCurve curveType, float t)
	{
		_fStartOrtographicSize = _myCamera.orthographicSize;
		_fCurrentCameraOrtho = _fStartOrtographicSize;

		_fDestOrtho = (fRectWidth / GetAspectRatio()) * 0.5f;
		
		_fZoomTime = t;
		_fZoomToCurrentTime = 0.0f;
		
		_currentZoomCurve = GetCurve(curveType);
	}

	public void ZoomToHeight(float fRectHeight, ECameraCurve curveType, float t)
	{
		_fStartOrtographicSize = _myCamera.orthographicSize;
		_fCurrentCameraOrtho = _fStartOrtographicSize;
		
		// The orthographic size is half the visible height.
		_fDestOrtho = fRectHeight * 0.5f;
		
		_fZoomTime = t;
		_fZoomToCurrentTime = 0.0f;
		
		_currentZoomCurve = GetCurve(curveType);
	}

	public void ZoomToRect(Vector2 v2RectSize, ECameraCurve curveType, float t)
	{
		_fStartOrtographicSize = _myCamera.orthographicSize;
		_fCurrentCameraOrtho = _fStartOrtographicSize;
		
		// Takes the larger of the sizes that fit the height and the width, so the whole rect is
		// visible: 32×20 at 16/9 gives max(10, 9) = 10.
		_fDestOrtho = Mathf.Max((v2RectSize.y * 0.5f), (v2RectSize.x / GetAspectRatio()) * 0.5f);
		
		_fZoomTime = t;
		_fZoomToCurrentTime = 0.0f;
		
		_currentZoomCurve = GetCurve(curveType);
	}

	void Start()
	{
		if (_myCamera == null)
		{
			// The camera is read from the Camera component on this object.
			_myCamera = GetComponent<Camera>();
		}

		_fStartOrtographicSize = _myCamera.orthographicSize;
		
		// Starts with min size 1, no upper limit and bounds from (0,0) to (1,1); another
		// ResetCameraState call replaces these.
		ResetCameraState(1.0f, float.MaxValue, Vector3.zero, Vector3.one);
	}

	/// <summary>
	/// Clears the follow target, the easing mode and all timers; setting zoom elapsed to
	/// float.MaxValue marks the zoom as idle. A shake offset already applied is still removed by
	/// the next LateUpdate.
	/// </summary>
	public void ResetCameraState(float fMinOrtho, float fMaxOrtho, Vector2 minXY, Vector2 maxXY)
	{
		_fMinOrtho = fMinOrtho;
		_fMaxOrtho = fMaxOrtho;
		
		_TargetRigidBody = null;	
		_fLinearProgres = 0.0f;		
		_bSetTargetInTime = false;	
		
		_fMoveToTime = 0.0f;
		_fZoomTime = 0.0f;
		_fShakeTime = 0.0f;
		
		_fMoveToCurrentTime = 0.0f;
		_fShakeCurrentTime = 0.0f;
		_fZoomToCurrentTime = float.MaxValue;
		_bShakeInProgress = false;
		

		_cameraState = ECameraState.CAMERA_STOP_MOVE;
		SetWorldBounds(minXY, maxXY);
	}

	void SetWorldBounds(Vector2 minXY, Vector2 maxXY)
	{
		if(staticCamera)
			return;

		_minXY = minXY;
		_maxXY = maxXY;

		// Largest size that fits the bounds: a height of 20 allows 10, and a width of 40 at aspect
		// 2 allows 10, so the smaller of the two becomes the cap.
		float fHeightLimitOrtho = Mathf.Abs(_minXY.y - _maxXY.y) / 2.0f;
		float fWidthLimitOrtho = Mathf.Abs(_minXY.x - _maxXY.x) / (_myCamera.aspect * 2.0f);
		float fLimitOrtho = Mathf.Min(fHeightLimitOrtho, fWidthLimitOrtho);

		// The cap can only lower the max passed to ResetCameraState, never raise it.
		_fMaxOrtho = Mathf.Min(_fMaxOrtho, fLimitOrtho);

		if (_fMaxOrtho > fLimitOrtho)
		{
			Debug.LogWarning("World Bounds crops max ortho size to " + _fMaxOrtho);
		}

		// Reapplies the current size so the new limits take effect at once.
		SetNewCameraOrtoSize(GetCurrentOrthoSize());
		
	}

	/**
		* @brief the camera is updated via Late Update so it happens after all the other scene updates because objects in 'update' have certain behaviours in their own update so if the camera is moved after they have updated then the camera won't be slightly behind the time. Camera's LateUpdate is called after all 'Update' functions of all scripts.
		*/
	void LateUpdate()
	{
		if(staticCamera)
			return;

		// Removes last frame's shake so the move and follow logic work on the unshaken position.
		_myCamera.transform.position -= _v3ShakeOffset;
		_v3ShakeOffset = Vector3.zero;

		MoveUpdate();
		ZoomUpdate();
		ShakeUpdate();
		
		if(overrideBaseCamera != null)
		{
			overrideBaseCamera();
		}
		
		// Clamping runs last so moves, shake and overrides never show space outside the world.
		// What the clamp takes off a shake is taken off the offset undone next frame.
		Vector3 v3Unclamped = _myCamera.transform.position;
		ClampCameraPositionToWorldSize();
		if (_v3ShakeOffset != Vector3.zero)
			_v3ShakeOffset += _myCamera.transform.position - v3Unclamped;
	}
	
	public AnimationCurve GetCurve(ECameraCurve curve)
	{
		switch(curve)
		{
		case ECameraCurve.CURVE_LINEAR:
			return linearCurve;
			
		case ECameraCurve.CURVE_ACCELERATE:
			return accelerateCurve;
			
		case ECameraCurve.CURVE_SLOWDOWN:
			return slowdownCurve;
			
		case ECameraCurve.CURVE_ACCELERATE_SLOWDOWN:
			return acceleratedSlowdownCurve;
			
		case ECameraCurve.CURVE_SHAKE:
			return shakeCurve;
			
		default:
			return linearCurve;
		}
	}

	void ClampCameraPositionToWorldSize()
	{
		// The view's corners are converted to world space from the bottom-left and top-right
		// screen pixels, and half their span gives the distance from centre to edge.
		Vector3 zeroVector3 = new Vector3(0, 0, 0);
		Vector3 screenBoundVector3 = new Vector3(Screen.width, Screen.height, 0);

		Vector3 edgeVector3 = _myCamera.ScreenToWorldPoint(zeroVector3);
		Vector3 edgeVector3Up = _myCamera.ScreenToWorldPoint(screenBoundVector3);
		float fLimitX = (edgeVector3Up.x - edgeVector3.x) / 2.0f;
		float fLimitY = (edgeVector3Up.y - edgeVector3.y) / 2.0f;


		// Left overflow is checked before right, so a view wider than the bounds snaps to the left
		// edge. For example, bounds 0..100 with a half-width of 10 and a left edge at -3 move x to
		// 10.
		if (edgeVector3.x < _minXY.x)
		{
			_myCamera.transform.position = new Vector3(
				_minXY.x + fLimitX,
				_myCamera.transform.position.y, 
				_myCamera.transform.position.z);
		}
		else if (edgeVector3Up.x > _maxXY.x)
		{
			_myCamera.transform.position = new Vector3(
				_maxXY.x - fLimitX,
				_myCamera.transform.position.y, 
				_myCamera.transform.position.z);
		}
		
		// The top edge is not clamped while in FOLLOW, so a followed body can take the view above
		// _maxXY.y but not below _minXY.y.
		if (edgeVector3.y < _minXY.y)
		{
			_myCamera.transform.position = new Vector3(
				_myCamera.transform.position.x,
				_minXY.y + fLimitY,
				_myCamera.transform.position.z);	
		}
		else if (edgeVector3Up.y > _maxXY.y && _cameraState != ECameraState.CAMERA_FOLLOW)
		{

			_myCamera.transform.position = new Vector3(
				_myCamera.transform.position.x,
				_maxXY.y - fLimitY,
				_myCamera.transform.position.z);	
		}
	}

	public void SetNewCameraOrtoSize(float newCameraOrtographicSize )
	{
	

		_myCamera.orthographicSize = newCameraOrtographicSize;
		
		// Clamps after assignment, so a request of 20 with a max of 12 leaves 12 on the camera.
		_myCamera.orthographicSize = Mathf.Clamp(_myCamera.orthographicSize, _fMinOrtho, _fMaxOrtho);

		if (onCameraOrthoChange != null)
		{
			onCameraOrthoChange();
		}
	}

	public float GetCurrentOrthoSize()
	{
		return _myCamera.orthographicSize;
	}

	public float GetMaxOrthoSize()
	{
		return _fMaxOrtho;
	}

	public float GetMinOrthoSize()
	{
		return _fMinOrtho;
	}

	public float GetAspectRatio()
	{
		return _myCamera.aspect;
	}

	public float GetPixelWidth()
	{
		return _myCamera.pixelWidth;
	}

	public float GetPixelHeight()
	{
		return _myCamera.pixelHeight;
	}
	
	public float GetVirtualWidth()
	{
		// The virtual width scales with aspect: at 16/9 it is 1536 × 1.778 ≈ 2730.7.
		float currentHeight = SCENE_VIRTUAL_HEIGHT;
		float currentWidth = currentHeight * GetAspectRatio();
		
		return currentWidth;
	}
	
	public float GetVirtualHeight()
	{
		return SCENE_VIRTUAL_HEIGHT;
	}
	
	public Vector2 ScreenToWorldPosition(Vector2 v2ScreenPosition)
	{
		// The Vector2 becomes a Vector3 with z 0; on an orthographic camera, x and y of the result
		// depend only on the screen point.
		return _myCamera.ScreenToWorldPoint(v2ScreenPosition);
	}

	public Vector2 WorldToScreenPosition(Vector2 v2WorldPosition)
	{
		return _myCamera.WorldToScreenPoint(v2WorldPosition);
	}


	public Vector2 WorldToVirtualScreenPosition(Vector2 v2WorldPosition)
	{
		Vector2 v2VirtualPosition = new Vector2();
		Vector3 v3ScreenPosition = _myCamera.WorldToScreenPoint(v2WorldPosition);
		// Pixel coordinates are scaled to the virtual size, then shifted so the screen centre is
		// (0,0). At 1920×1080, pixel (960,540) maps to (1365.3, 768) and ends at (0,0).
		v2VirtualPosition.x = SCENE_VIRTUAL_HEIGHT * _myCamera.aspect * v3ScreenPosition.x/_myCamera.pixelWidth;
		v2VirtualPosition.y = SCENE_VIRTUAL_HEIGHT * v3ScreenPosition.y/_myCamera.pixelHeight;
		v2VirtualPosition -= new Vector2( GetVirtualWidth()/2, GetVirtualHeight()/2);//virtual(0, 0)
		return v2VirtualPosition;
	}
	
	public int GetCullingMask()
	{
		return _myCamera.cullingMask;
	}

	public Vector2 GetLeftAndRightWorldBounds()
	{
		// Returns the horizontal world bounds packed as (min x, max x).
		return new Vector2(_minXY.x, _maxXY.x);
	}
}
