/*
 * Flies a star sprite from the world origin to a star icon once a pulse on the star peaks, then
 * swaps the icon to the "star01" sprite and pulses it. Init resets and shows the star, starts its
 * pulse and plays a sound. The pulse callback starts the flight, and Update moves and rescales the
 * star over one second of real time before hiding it again.
 */
using UnityEngine;

public class FlyingStarControl : BaseControl
{
	public AnimationCurve traceProgress;

	public GameObject traceStar;

	private Vector3 endPosition;

	private Vector3 startPosition;

	private Vector3 endStarScale;

	private bool _bStartFlying;

	private float time;

	private GameObject starsContainerReference;

	protected override void Start()
	{
		base.Start();
		this.traceStar.GetComponent<BaseControl>().Activate(false);
	}

	protected override void Update()
	{
		base.Update();
		if (this._bStartFlying)
		{
			this.time += Singleton.TimeMachine.deltaTimeReal;
			if (this.time < 1f)
			{
				// Position follows traceProgress, but scale lerps linearly on raw time from 1 to
				// the icon's sprite scale, so the star arrives at the icon's size.
				Vector3 position = Vector3.Lerp(this.startPosition, this.endPosition, this.traceProgress.Evaluate(this.time));
				this.traceStar.transform.position = position;
				this.traceStar.GetComponent<tk2dSprite>().scale = Vector3.Lerp(Vector3.one, this.endStarScale, this.time);
			}
			else
			{
				this._bStartFlying = false;
				this.time = 0f;
				Usefull.Sprite.ChangeSprite(this.starsContainerReference, "star01", string.Empty);
				this.ShakeIco(0.15f);
				this.traceStar.GetComponent<BaseControl>().Activate(false);
			}
		}
	}

	public void Init(GameObject StarIconRef)
	{
		this.traceStar.GetComponent<BaseControl>().Activate(true);
		this.starsContainerReference = StarIconRef;
		this.endPosition = new Vector3(StarIconRef.transform.position.x, StarIconRef.transform.position.y, base.transform.position.z);
		// The start point is the origin in X and Y, kept at this control's own depth.
		this.startPosition = Vector3.zero;
		this.startPosition.z = base.transform.position.z;
		this.traceStar.transform.position = this.startPosition;
		this.traceStar.transform.localScale = new Vector3(1f, 1f, 1f);
		this.endStarScale = this.starsContainerReference.GetComponent<tk2dSprite>().scale;
		this.traceStar.GetComponent<PulseBehaviour>().PulseOnce();
		this.traceStar.GetComponent<PulseBehaviour>().OnPulseMaxScaleReached += this.OnPulseMaxScaleReached;
		SoundManager.PlaySFX("fxGameBattleStarWin", true, false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
	}

	private void OnPulseMaxScaleReached(GameObject go)
	{
		this._bStartFlying = true;
	}

	public void ShakeIco(float pulseT)
	{
		// The pulse lasts half the given time, so ShakeIco(0.15f) pulses for 0.075.
		this.starsContainerReference.GetComponent<PulseBehaviour>().pulseTime = pulseT / 2f;
		this.starsContainerReference.GetComponent<PulseBehaviour>().PulseOnce();
	}
}
