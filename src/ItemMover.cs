/*
 * Animates a GameObject towards a target position, scale and/or rotation over a given time without
 * writing its transform. Each frame it eases the shared progress and sends the interpolated values
 * as onManipulatorPosition, onManipulatorScale and onManipulatorRotate messages to the object's
 * components. Each StartLerping overload picks which channels run, and starting again stops every
 * channel it does not name. When progress reaches 1 the pending callback fires once and the
 * component can remove itself. A scene close at its START phase stops any motion without firing
 * the callback.
 */
using System;
using UnityEngine;

public class ItemMover : MonoBehaviour
{
	private Vector3 _startPosition = Vector3.zero;

	private Vector3 _endPosition = Vector3.zero;

	/// <summary>
	/// Scale is uniform: one value drives x and y, and z stays at 1.
	/// </summary>
	private float _startScale = 1f;

	private float _endScale = 1f;

	private Quaternion _startRotation = Quaternion.identity;

	private Quaternion _endRotation = Quaternion.identity;

	/// <summary>
	/// Progress starts at 1, so nothing moves until a StartLerping call sets it to 0.
	/// </summary>
	private float _lerpProgress = 1f;

	private float _requestedLerpTime = 1f;

	private bool _isLerpingPosition;

	private bool _isLerpingScale;

	private bool _isLerpingRotation;

	public bool destroyScriptAfterLerping { get; set; }

	private Transform _transform { get; set; }

	private GameObject _gameObject { get; set; }

	private Action<GameObject> _callbackToFire { get; set; }

	private void Awake()
	{
		_transform = base.transform;
		_gameObject = base.gameObject;
		destroyScriptAfterLerping = false;
		// The scene-close subscription is removed in OnDestroy, but only while Singleton is still
		// valid.
		Singleton.ScenesManager.OnSceneClose += OnSceneClose;
	}

	private void OnDestroy()
	{
		_callbackToFire = null;
		if (Singleton.IsValid)
		{
			Singleton.ScenesManager.OnSceneClose -= OnSceneClose;
		}
	}

	private void OnSceneClose(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		if (phase == ScenesManager.LevelStatePhase.START)
		{
			ResetIsLerpingVariables();
		}
	}

	private void Update()
	{
		HandleLerpingProgress();
	}

	private void HandleLerpingProgress()
	{
		if (_isLerpingPosition || _isLerpingScale || _isLerpingRotation)
		{
			// Progress advances in real time. For example, a time of 0.5 s with 0.1 s frames adds
			// 0.2 per frame and finishes in 5 frames. A time of 0 divides by zero, which gives
			// infinity for a positive delta; that clamps to 1 and finishes on the first frame.
			_lerpProgress += Singleton.TimeMachine.deltaTimeReal / _requestedLerpTime;
			_lerpProgress = Mathf.Clamp01(_lerpProgress);
			// The clamped progress is reshaped by the easing function before interpolation.
			float t = MathUtils.Progress.AcceleratedSlowdown(_lerpProgress);
			if (_isLerpingPosition)
			{
				Vector3 position = Vector3.Lerp(_startPosition, _endPosition, t);
				_gameObject.SendMessage("onManipulatorPosition", position, SendMessageOptions.DontRequireReceiver);
			}
			if (_isLerpingScale)
			{
				// Start and end scales become x-y vectors with z fixed at 1.
				Vector3 scale = Vector3.Lerp(new Vector3(_startScale, _startScale, 1f), new Vector3(_endScale, _endScale, 1f), t);
				_gameObject.SendMessage("onManipulatorScale", scale, SendMessageOptions.DontRequireReceiver);
			}
			if (_isLerpingRotation)
			{
				Quaternion rotation = Quaternion.Lerp(_startRotation, _endRotation, t);
				_gameObject.SendMessage("onManipulatorRotate", rotation, SendMessageOptions.DontRequireReceiver);
			}
			// The exact comparison works because Clamp01 returns exactly 1 for any value at or
			// above it.
			if (_lerpProgress == 1f)
			{
				HandleLerpingEnd();
			}
		}
	}

	private void HandleLerpingEnd()
	{
		_isLerpingPosition = false;
		_isLerpingScale = false;
		_isLerpingRotation = false;
		// The callback is cleared after firing, so it runs at most once per SetCallback.
		if (_callbackToFire != null)
		{
			_callbackToFire(_gameObject);
			_callbackToFire = null;
		}
		if (destroyScriptAfterLerping)
		{
			// Destroys only this component; the GameObject stays.
			UnityEngine.Object.Destroy(this);
		}
	}

	/// <summary>
	/// Stops the channels but keeps the callback, so a callback set earlier fires at the next
	/// motion that completes.
	/// </summary>
	private void ResetIsLerpingVariables()
	{
		_isLerpingPosition = false;
		_isLerpingScale = false;
		_isLerpingRotation = false;
	}

	private void StartLerpingInternal(float time)
	{
		_lerpProgress = 0f;
		_requestedLerpTime = time;
	}

	private void StartLerpingPositionInternal(Vector3 newPosition)
	{
		_isLerpingPosition = true;
		// Start values come from the transform at call time: world position and rotation, but the
		// local scale's x.
		_startPosition = _transform.position;
		_endPosition = newPosition;
	}

	private void StartLerpingScaleInternal(float newScale)
	{
		_isLerpingScale = true;
		_startScale = _transform.localScale.x;
		_endScale = newScale;
	}

	private void StartLerpingRotationInternal(Quaternion newRotation)
	{
		_isLerpingRotation = true;
		_startRotation = _transform.rotation;
		_endRotation = newRotation;
	}

	public void StartLerping(float time, Vector3 newPosition)
	{
		// Every overload resets all channels first, so channels it does not name stop moving.
		ResetIsLerpingVariables();
		StartLerpingInternal(time);
		StartLerpingPositionInternal(newPosition);
	}

	public void StartLerping(float time, float newScale)
	{
		ResetIsLerpingVariables();
		StartLerpingInternal(time);
		StartLerpingScaleInternal(newScale);
	}

	public void StartLerping(float time, Quaternion newRotation)
	{
		ResetIsLerpingVariables();
		StartLerpingInternal(time);
		StartLerpingRotationInternal(newRotation);
	}

	public void StartLerping(float time, Vector3 newPosition, float newScale)
	{
		ResetIsLerpingVariables();
		StartLerpingInternal(time);
		StartLerpingPositionInternal(newPosition);
		StartLerpingScaleInternal(newScale);
	}

	public void StartLerping(float time, float newScale, Quaternion newRotation)
	{
		ResetIsLerpingVariables();
		StartLerpingInternal(time);
		StartLerpingScaleInternal(newScale);
		StartLerpingRotationInternal(newRotation);
	}

	public void StartLerping(float time, Vector3 newPosition, Quaternion newRotation)
	{
		ResetIsLerpingVariables();
		StartLerpingInternal(time);
		StartLerpingPositionInternal(newPosition);
		StartLerpingRotationInternal(newRotation);
	}

	public void StartLerping(float time, Vector3 newPosition, float newScale, Quaternion newRotation)
	{
		ResetIsLerpingVariables();
		StartLerpingInternal(time);
		StartLerpingPositionInternal(newPosition);
		StartLerpingScaleInternal(newScale);
		StartLerpingRotationInternal(newRotation);
	}

	/// <summary>
	/// Can be set before or after StartLerping, since starting a motion does not clear the
	/// callback.
	/// </summary>
	public void SetCallback(Action<GameObject> newCallback)
	{
		_callbackToFire = newCallback;
	}
}
