/*
 * Draws a framed bar with two overlapping fill sprites, one for a current value and one for an
 * upgraded value, both measured against the same maximum. InitDoubleProgressBar runs each time the
 * control is activated. It sizes the frame to ControlSize and the background and fills to that
 * size less the frame on every side, and it stores that inner size. The Set methods then change
 * only the widths of the two fills, so they depend on the stored size. The labelled variants also
 * show the current value and the gain to the upgraded one.
 */
using UnityEngine;

public class DoubleProgressBarControl : BaseControlContainer 
{
	public TextFieldExtension	ProgressLabel;

	public GameObject			ProgressFrame;
	public GameObject			ProgressBackground;
	public GameObject			ProgressSpriteBasic;
	public GameObject			ProgressSpriteUpgrade;

	private Vector2				v2ProgressBarSize;
	public Vector2				ControlSize = new Vector2(0f, 0f);

	public float				progressBarFrameThickness = 4f;

	protected override void ActivateInternal(bool active)
    {
        base.ActivateInternal(active);

        InitDoubleProgressBar();
    }

	public void InitDoubleProgressBar()
	{
		// Frame thickness comes off both sides of each axis: a 200 by 40 control with thickness 4
		// gives a 192 by 32 inner bar.
		v2ProgressBarSize = new Vector2(ControlSize.x - (progressBarFrameThickness*2), ControlSize.y - (progressBarFrameThickness*2));

		ProgressFrame.GetComponent<tk2dSlicedSprite>().dimensions = ControlSize;
		ProgressBackground.GetComponent<tk2dSlicedSprite>().dimensions = v2ProgressBarSize;

		ProgressSpriteBasic.GetComponent<tk2dSlicedSprite>().dimensions = v2ProgressBarSize;
		// Moves the fill left by half the inner width (-96 for a 192-wide bar) and keeps its z
		// from the scene.
		ProgressSpriteBasic.transform.localPosition = new Vector3(-v2ProgressBarSize.x / 2, 0, ProgressSpriteBasic.transform.localPosition.z);

		ProgressSpriteUpgrade.GetComponent<tk2dSlicedSprite>().dimensions = v2ProgressBarSize;
		ProgressSpriteUpgrade.transform.localPosition = new Vector3(-v2ProgressBarSize.x / 2, 0, ProgressSpriteUpgrade.transform.localPosition.z);
	}

	public void SetFormatedFilling(int current, int upgraded, int max)
	{
		// The label shows the gain, not the upgraded total: current 5 and upgraded 8 read "5+3".
		ProgressLabel.SetTextOnLabel(current.ToString() + "+" + (upgraded-current).ToString(), true);

		// A max of 0 makes a positive value infinite, which Clamp01 in the setters turns into a
		// full bar.
		float currentFill = ((float)current) / ((float)max);
		SetBasicProgressSpriteDimensions(currentFill);

		float upgradedFill = ((float)upgraded) / ((float)max);
		SetUpgradeProgressSpriteDimensions(upgradedFill);
	}

	public void SetFormatedFilling(float current, float upgraded, float max)
    {
        // Same as the int overload but with one decimal: 2.5 and 4 read "2.5+1.5".
        ProgressLabel.SetTextOnLabel(current.ToString("0.0") + "+" + (upgraded - current).ToString("0.0"), false);

        float currentFill = current / max;
        SetBasicProgressSpriteDimensions(currentFill);

        float upgradedFill = upgraded / max;
        SetUpgradeProgressSpriteDimensions(upgradedFill);
    }

	public void SetFormatedFillingProduction(float current, float upgraded, float max)
	{
		// Adds a per-hour suffix, so 2 and 3 read "2.0+1.0 / h".
		ProgressLabel.SetTextOnLabel(current.ToString("0.0") + "+" + (upgraded-current).ToString("0.0") + " / h", false);

		float currentFill = current / max;
		SetBasicProgressSpriteDimensions(currentFill);
		
		float upgradedFill = upgraded / max;
		SetUpgradeProgressSpriteDimensions(upgradedFill);
	}

	/// <summary>
	/// Changes only the fills; the label keeps whatever text it had.
	/// </summary>
	public void SetFilling(float current , float upgraded, float max)
	{
		float currentFill = current / max;
		SetBasicProgressSpriteDimensions(currentFill);

		float upgradedFill = upgraded / max;
		SetUpgradeProgressSpriteDimensions(upgradedFill);
	}

	private void SetBasicProgressSpriteDimensions(float fill)
	{
        // Width is the inner width times the fill clamped to 0..1, and height stays the full inner
        // height: a fill of 0.25 on a 192-wide bar gives 48.
        Vector2 v = new Vector2(v2ProgressBarSize.x * Mathf.Clamp01(fill), v2ProgressBarSize.y);

        ProgressSpriteBasic.GetComponent<tk2dSlicedSprite>().dimensions = v;
    }

    private void SetUpgradeProgressSpriteDimensions(float fill)
    {
        Vector2 v = new Vector2(v2ProgressBarSize.x * Mathf.Clamp01(fill), v2ProgressBarSize.y);

        ProgressSpriteUpgrade.GetComponent<tk2dSlicedSprite>().dimensions = v;
    }
}
