/*
 * Draws letterbox bars at the top and bottom of the screen, each edged by a gradient strip, sized
 * from a hidden-screen percent where 1 means the bars meet in the middle. Other code raises a
 * ChangePercent event through SiEventManager. A positive time fades from the current percent to
 * the new one, shaped by animationCurve, while zero or less snaps at once. The bars are placed
 * once in Awake using the scene size measured then.
 */
using UnityEngine;

public class LetterBoxWithGradient : MonoBehaviour
{
	public class ChangePercent
	{
		public readonly float percent;

		public readonly float time;

		/// <summary>
		/// The percent runs from 0 (no bar) to 1 (each bar covers half the screen). The time is the
		/// fade length in seconds, and zero or less snaps.
		/// </summary>
		public ChangePercent(float percent, float time)
		{
			this.percent = percent;
			this.time = time;
		}
	}

	public enum State
	{
		IDLE,
		FADING
	}

	private State _state;

	public AnimationCurve animationCurve;

	public tk2dSlicedSprite spriteTop;

	public tk2dSlicedSprite spriteBottom;

	public tk2dSlicedSprite gradientTop;

	public tk2dSlicedSprite gradientBottom;

	public float gradientHeight = 50f;

	private Vector2 _sceneSize = Vector2.zero;

	private float _requestedPercent;

	private float _requestedTime;

	private float _fadingProgress;

	private float _savedPercent;

	private float _currentPercent;

	private void Awake()
	{
		Init();
	}

	private void Init()
	{
		_sceneSize = Usefull.Sprite.GetSceneSize();
		Usefull.SetLocalPosition(spriteTop.transform, new Vector2((0f - _sceneSize.x) * 0.5f, _sceneSize.y * 0.5f));
		Usefull.SetLocalPosition(spriteBottom.transform, new Vector2((0f - _sceneSize.x) * 0.5f, (0f - _sceneSize.y) * 0.5f));
		Singleton.SiEventManager.RegisterEventHandler<ChangePercent>(OnChangePercent);
	}

	private void OnDestroy()
	{
		if (Singleton.IsValid)
		{
			Singleton.SiEventManager.UnregisterEventHandler<ChangePercent>(OnChangePercent);
		}
	}

	private void Update()
	{
		switch (_state)
		{
		case State.IDLE:
			break;
		case State.FADING:
			// The fade runs in real time and ends when progress reaches exactly 1 after clamping.
			_fadingProgress += Singleton.TimeMachine.deltaTimeReal / _requestedTime;
			_fadingProgress = Mathf.Clamp01(_fadingProgress);
			// The curve maps progress to blend weight; Mathf.Lerp clamps that weight to the 0 to 1
			// range.
			_currentPercent = Mathf.Lerp(_savedPercent, _requestedPercent, animationCurve.Evaluate(_fadingProgress));
			SetHiddenScreenPercent(_currentPercent);
			if (_fadingProgress == 1f)
			{
				ChangeState(State.IDLE);
			}
			break;
		}
	}

	private void ChangeState(State newState)
	{
		_state = newState;
	}

	private void OnChangePercent(ChangePercent evt)
	{
		if (evt.time > 0f)
		{
			// A new fade starts from the percent currently shown, so interrupting a fade continues
			// from where it is.
			_savedPercent = _currentPercent;
			_requestedPercent = evt.percent;
			_requestedTime = evt.time;
			_fadingProgress = 0f;
			ChangeState(State.FADING);
		}
		else
		{
			_currentPercent = evt.percent;
			// The snap path feeds the same raw percent to the sprites that it stores, so the
			// next fade starts from the height shown.
			SetHiddenScreenPercent(_currentPercent);
			ChangeState(State.IDLE);
		}
	}

	private void SetHiddenScreenPercent(float percent)
	{
		// The bar height is half the screen height times the percent, minus the gradient height
		// times (1 - percent), floored at 0. For example, with a height of 600, a gradient of 50
		// and a percent of 0.5, 150 - 25 gives 125. At 0 the result is -50, which is clamped to 0.
		float barHeight = _sceneSize.y * percent * 0.5f - gradientHeight * (1f - percent);
		barHeight = Mathf.Clamp(barHeight, 0f, float.MaxValue);
		spriteTop.dimensions = new Vector2(_sceneSize.x, barHeight);
		spriteBottom.dimensions = new Vector2(_sceneSize.x, barHeight);
		gradientTop.dimensions = new Vector2(_sceneSize.x, gradientHeight);
		gradientBottom.dimensions = new Vector2(_sceneSize.x, gradientHeight);
		// Each gradient's y is the bar's inner edge moved outward by gradientHeight*(1 - percent):
		// the full strip height at 0 and nothing at 1.
		Usefull.SetLocalPosition(gradientTop.transform, new Vector2((0f - _sceneSize.x) * 0.5f, _sceneSize.y * 0.5f - barHeight - gradientHeight * (percent - 1f)));
		Usefull.SetLocalPosition(gradientBottom.transform, new Vector2((0f - _sceneSize.x) * 0.5f, (0f - _sceneSize.y) * 0.5f + barHeight + gradientHeight * (percent - 1f)));
	}
}
