/*
 * Shows a floating GUI text in one of two modes. StartFlyEffect sets up a one-shot effect that
 * LateUpdate walks through State: appear, start the Scale coroutine, move from a world point
 * toward a randomly offset target, wait for scaling, fade out, then destroy the object.
 * SetStillText instead keeps the text, with a background balloon, pinned above a target object.
 * Positions are held in world space and converted to GUI screen positions each frame, so the text
 * follows camera movement.
 */
using System;
using System.Collections;
using UnityEngine;

public class TextParticle : BaseControlContainer
{
	private TextParticle.State floatingTextState;

	public float growFactor;

	public float moveTime;

	public float growTime;

	public float waitTime;

	public GameObject textMesh;

	public AnimationCurve moveCurve;

	public AnimationCurve plainTextScaler;

	public Color goldColor;

	public Color manaColor;

	public Color rubyColor;

	public Color plainTextColor;

	public tk2dSlicedSprite backgroundBaloon;

	private float _fElapsedMoveTime;

	private float _fRandX;

	private Vector3 v3StartPosWorld;

	private Vector3 v3EndPosWorld;

	private bool _bScaleEnd;

	private bool _bMoveEnd;

	private bool _bFly;

	private bool _bStay;

	private GameObject trueParent;

	public float plainTextMultiplier = 1f;

	public TextParticle()
	{
	}

	public void StartFlyEffect(string text, ResourceManager.ResourceType resourceType, GameObject parentPosition, float FlyHight = 1f, float scaleMultiplier = -1f)
	{
		backgroundBaloon.GetComponent<BaseControl>().Activate(false);
		_bFly = true;
		ChangeText(text);
		floatingTextState = TextParticle.State.INIT;
		// FlyHight sets both the rise and the horizontal spread: with 1 the target is 1 unit up
		// and between 1 left and 1 right of the start.
		_fRandX = UnityEngine.Random.Range(-FlyHight, FlyHight);
		// Hidden instantly so nothing shows before the INIT state fades it in.
		textMesh.gameObject.GetComponent<BaseGraphicControl>().Hide(0f);
		// The default -1 keeps the UIScaler's current multiplier.
		if (scaleMultiplier > 0f)
		{
			GetComponent<UIScaler>().curveScaleMultiplier = scaleMultiplier;
		}
		v3StartPosWorld = parentPosition.transform.position;
		v3EndPosWorld = parentPosition.transform.position + new Vector3(_fRandX, FlyHight, 0f);
		_bScaleEnd = false;
		_bMoveEnd = false;
		// Any other resource type keeps the text's existing colour.
		switch (resourceType)
		{
			case ResourceManager.ResourceType.GOLD:
			{
				textMesh.GetComponent<BaseGraphicControl>().SetColor(goldColor, true, true, false);
				break;
			}
			case ResourceManager.ResourceType.MANA:
			{
				textMesh.GetComponent<BaseGraphicControl>().SetColor(manaColor, true, true, false);
				break;
			}
			case ResourceManager.ResourceType.RUBY:
			{
				textMesh.GetComponent<BaseGraphicControl>().SetColor(rubyColor, true, true, false);
				break;
			}
		}
	}

	public void SetStillText(string text, GameObject parentPosition)
	{
		GetComponent<UIScaler>().scaleMultiplierCurve = plainTextScaler;
		GetComponent<UIScaler>().curveScaleMultiplier = plainTextMultiplier;
		_bStay = true;
		ChangeText(text);
		trueParent = parentPosition;
		textMesh.GetComponent<BaseGraphicControl>().SetColor(plainTextColor, true, true, false);
		Vector2 dimensions = backgroundBaloon.GetComponent<tk2dSlicedSprite>().dimensions;
		// Balloon width follows the text, e.g. a label width of 200 gives 130; the height is kept.
		dimensions.x = textMesh.GetComponent<TextFieldExtension>().GetTextLabelWidth() * 0.65f;
		backgroundBaloon.GetComponent<tk2dSlicedSprite>().dimensions = dimensions;
		SetVisible(true);
	}

	private void LateUpdate()
	{
		// Still mode wins if both flags are set.
		if (_bStay)
		{
			StillUpdate();
		}
		else if (_bFly)
		{
			FlyUpdate();
		}
	}

	private void StillUpdate()
	{
		// Kept 1 world unit above the target, converted to a GUI position every frame.
		base.transform.position = MathUtils.CameraUtils.WorldPositionToGuiScreenPosition(trueParent.transform.position + new Vector3(0f, 1f, 0f));
	}

	private void FlyUpdate()
	{
		Vector3 startScreenPosition = MathUtils.CameraUtils.WorldPositionToGuiScreenPosition(v3StartPosWorld);
		Vector3 endScreenPosition = MathUtils.CameraUtils.WorldPositionToGuiScreenPosition(v3EndPosWorld);
		// After the move ends, the text stays on the target's current screen position through
		// WAIT, HIDE and DELETE.
		if (_bMoveEnd)
		{
			base.transform.position = endScreenPosition;
		}
		switch (floatingTextState)
		{
			case TextParticle.State.INIT:
			{
				floatingTextState = TextParticle.State.GROW;
				SetVisible(true);
				break;
			}
			case TextParticle.State.GROW:
			{
				// GROW lasts one frame: the coroutine starts once and runs alongside the FLY
				// movement.
				StartCoroutine(Scale());
				floatingTextState = TextParticle.State.FLY;
				break;
			}
			case TextParticle.State.FLY:
			{
				if (_fElapsedMoveTime < moveTime)
				{
					// Progress is elapsed time over moveTime, fed through moveCurve; e.g. moveTime
					// 1 after 0.25 s evaluates the curve at 0.25.
					base.transform.position = Vector3.Lerp(startScreenPosition, endScreenPosition, moveCurve.Evaluate(_fElapsedMoveTime / moveTime));
					_fElapsedMoveTime += Time.deltaTime;
					break;
				}
				else
				{
					base.transform.position = endScreenPosition;
					_bMoveEnd = true;
					floatingTextState = TextParticle.State.WAIT;
					break;
				}
			}
			case TextParticle.State.WAIT:
			{
				if (_bScaleEnd)
				{
					floatingTextState = TextParticle.State.HIDE;
				}
				break;
			}
			case TextParticle.State.HIDE:
			{
				SetVisible(false);
				floatingTextState = TextParticle.State.DELETE;
				break;
			}
			case TextParticle.State.DELETE:
			{
				// Destroyed only once the 0.2 s hide started in HIDE has finished.
				if (textMesh.gameObject.GetComponent<BaseGraphicControl>().IsHided())
				{
					UnityEngine.Object.Destroy(base.gameObject);
				}
				break;
			}
		}
	}

	private IEnumerator Scale()
	{
		float elapsedTime = 0f;
		while (elapsedTime < growTime)
		{
			elapsedTime += Time.deltaTime;
			// Growth is cumulative: each frame adds moveCurve at growTime / elapsedTime, times
			// growFactor, to the current scale. That ratio falls toward 1 over time; e.g. growTime
			// 0.5 at 0.25 s evaluates the curve at 2.
			textMesh.transform.localScale = textMesh.transform.localScale + (Vector3.one * this.moveCurve.Evaluate(growTime / elapsedTime) * growFactor);
			yield return null;
		}
		_bScaleEnd = true;
	}

	private void ChangeText(string text)
	{
		textMesh.GetComponent<TextFieldExtension>().SetTextOnLabel(text, true, false, false, false);
	}

	private void SetVisible(bool value)
	{
		if (!value)
		{
			textMesh.GetComponent<BaseGraphicControl>().Hide(0.2f);
		}
		else
		{
			textMesh.GetComponent<BaseGraphicControl>().Show(0.2f);
		}
	}

	private enum State
	{
		INIT,
		GROW,
		FLY,
		WAIT,
		HIDE,
		DELETE
	}
}
