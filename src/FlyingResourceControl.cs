/*
 * Animates a resource pickup flying from a game-world position to a GUI resource icon. Init copies
 * the icon three times, places the copies at the start point converted from game-camera to
 * GUI-camera space, and gives each one a progress curve. Update then moves each copy along its own
 * curve, plus a sideways offset, for one second of real time. When that second ends, it stops the
 * smoke, destroys the copies and this object, and shakes the target icon if it has a
 * ResourceControl. Nothing moves until Init has been called.
 */
using System;
using UnityEngine;

public class FlyingResourceControl : MonoBehaviour
{
	public AnimationCurve traceProgressVariation1;

	public AnimationCurve traceProgressVariation2;

	public AnimationCurve traceProgressVariation3;

	public AnimationCurve trace1PositionXModify;

	public AnimationCurve trace2PositionXModify;

	public AnimationCurve trace3PositionXModify;

	/// <summary>
	/// Scales the X-offset curves; with 2, a curve value of 0.5 shifts a copy one unit sideways.
	/// </summary>
	public float dispersionForce = 2f;

	private ParticleControl smokeParticle;

	private Vector3 endPosition;

	private Vector3 startPosition;

	private GameObject trace1;

	private GameObject trace2;

	private GameObject trace3;

	private bool _bStartFlying;

	private float time;

	private GameObject resourceButtonReference;

	private AnimationCurve trace1RandomProgress;

	private AnimationCurve trace2RandomProgress;

	private AnimationCurve trace3RandomProgress;

	private void Start()
	{
	}

	private void Update()
	{
		if (this._bStartFlying)
		{
			this.time += Singleton.TimeMachine.deltaTimeReal;
			// time runs from 0 to 1 over one real second and is the input to every curve; the
			// copies are never snapped to the end, so they stay wherever the curves put them on
			// the last frame before 1.
			if (this.time < 1f)
			{
				Vector3 trace1Position = Vector3.Lerp(this.startPosition, this.endPosition, this.trace1RandomProgress.Evaluate(this.time));
				Vector3 trace2Position = Vector3.Lerp(this.startPosition, this.endPosition, this.trace2RandomProgress.Evaluate(this.time));
				Vector3 trace3Position = Vector3.Lerp(this.startPosition, this.endPosition, this.trace3RandomProgress.Evaluate(this.time));
				trace1Position.x += this.trace1PositionXModify.Evaluate(this.time) * this.dispersionForce;
				trace2Position.x += this.trace2PositionXModify.Evaluate(this.time) * this.dispersionForce;
				trace3Position.x += this.trace3PositionXModify.Evaluate(this.time) * this.dispersionForce;
				this.trace1.transform.position = trace1Position;
				this.trace2.transform.position = trace2Position;
				this.trace3.transform.position = trace3Position;
			}
			else
			{
				this._bStartFlying = false;
				this.time = 0f;
				if (this.smokeParticle != null)
				{
					this.smokeParticle.Stop(true);
				}
				UnityEngine.Object.Destroy(this.trace1);
				UnityEngine.Object.Destroy(this.trace2);
				UnityEngine.Object.Destroy(this.trace3);
				if (this.resourceButtonReference.GetComponent<ResourceControl>() != null)
				{
					this.resourceButtonReference.GetComponent<ResourceControl>().ShakeIco(0.15f, 0.15f);
				}
				// The whole effect object is destroyed after one flight, so each pickup needs a
				// fresh instance and a fresh Init.
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}

	public void Init(GameObject resourceButtonReference)
	{
		this.resourceButtonReference = resourceButtonReference;
		GameObject resourceIcon = resourceButtonReference.GetComponent<BaseControlContainer>().GetChildByName("resourceIco");
		this.endPosition = resourceIcon.transform.position;
		// The first copy is made from the target icon itself and tinted to 70% opacity; the other
		// two are cloned from it after it is positioned and scaled, so all three start out
		// identical.
		this.trace1 = UnityEngine.Object.Instantiate(resourceIcon);
		this.trace1.GetComponent<BaseGraphicControl>().SetColor(new Color(1f, 1f, 1f, 0.7f), true, true, false);
		if (this.smokeParticle == null)
		{
			// The smoke is attached to the first copy and is stopped when the flight ends.
			this.smokeParticle = Singleton.ParticleManager.SpawnAndAttachParticleControl("particleManaSmoke", this.trace1.gameObject, 50, false);
		}
		// This object's position is in the game camera's world; projecting it to the screen and
		// back through the GUI camera gives the matching GUI point, and z then comes from the
		// button so the copies share its depth.
		Vector3 screenPosition = Singleton.CameraManager.GameCamera.GetComponent<Camera>().WorldToScreenPoint(base.transform.position);
		this.startPosition = Singleton.CameraManager.GUICamera.GetComponent<Camera>().ScreenToWorldPoint(screenPosition);
		this.startPosition.z = resourceButtonReference.transform.position.z;
		this.trace1.transform.position = this.startPosition;
		if (resourceButtonReference.GetComponent<ResourceControl>() != null)
		{
			this.trace1.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
		}
		this.trace2 = UnityEngine.Object.Instantiate(this.trace1);
		this.trace3 = UnityEngine.Object.Instantiate(this.trace1);
		this.trace1RandomProgress = this.RandomlySelectProgressCurve();
		this.trace2RandomProgress = this.RandomlySelectProgressCurve();
		this.trace3RandomProgress = this.RandomlySelectProgressCurve();
		this._bStartFlying = true;
	}

	private AnimationCurve RandomlySelectProgressCurve()
	{
		// Maps the returned value to a progress curve: 1, 2 and 3 pick the matching variation and
		// any other value gives null. Each copy calls this separately, so copies can move at
		// different paces.
		int variation = MathUtils.Random.Range(1, 3);
		switch (variation)
		{
		case 1:
			return this.traceProgressVariation1;
		case 2:
			return this.traceProgressVariation2;
		case 3:
			return this.traceProgressVariation3;
		default:
			return null;
		}
	}
}
