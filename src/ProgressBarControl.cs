/*
 * Draws one framed fill bar with a label. InitProgressBar runs in Awake and sizes the frame to
 * ControlSize, and the background and fill to that size less the frame thickness on each side. It
 * stores that inner size. Each Set method turns its values into a fill fraction and changes only
 * the fill's width through SetProgressSpriteDimensions. The methods differ in their labels: a
 * countdown, a per-hour rate, "current / max", or the current value alone, while SetFilling leaves
 * the label as it is.
 */
using UnityEngine;
using System;

public class ProgressBarControl : BaseControlContainer 
{
	public TextFieldExtension	ProgressLabel;
	
	public GameObject			ProgressFrame;
	public GameObject			ProgressBackground;
	public GameObject			ProgressSprite;
	
	private Vector2				v2ProgressBarSize;
	public Vector2				ControlSize = new Vector2(0f, 0f);
	
	public float				progressBarFrameThickness = 4f;
	
	protected override void Awake()
	{
		base.Awake();
		InitProgressBar();
	}
	
	public void InitProgressBar()
	{
		// With the default thickness of 4, a 100 by 20 control gives a 92 by 12 inner bar.
		v2ProgressBarSize = new Vector2(ControlSize.x - (progressBarFrameThickness*2), ControlSize.y - (progressBarFrameThickness*2));
		
		ProgressFrame.GetComponent<tk2dSlicedSprite>().dimensions = ControlSize;
		ProgressBackground.GetComponent<tk2dSlicedSprite>().dimensions = v2ProgressBarSize;
		ProgressSprite.GetComponent<tk2dSlicedSprite>().dimensions = v2ProgressBarSize;
		
		// Shifts the fill left by half the inner width (-46 for a 92-wide bar), keeping its z.
		ProgressSprite.transform.localPosition = new Vector3(-v2ProgressBarSize.x / 2, 0, ProgressSprite.transform.localPosition.z);
	}
	
	public void SetRemainingTime(TimeSpan remainingTime, float totalTime)
	{
		// Adding one second rounds the display up, so 0.4 s left becomes 1.4 s and reads "1s". The
		// fill below uses this padded value too.
		TimeSpan timeToDisplay =  TimeSpan.FromSeconds(remainingTime.TotalSeconds + 1);
		
		// From one day upward only whole days show, so 1 day 5 hours reads "1d".
		if(timeToDisplay.Days != 0)
		{
			ProgressLabel.SetTextOnLabel(timeToDisplay.Days.ToString() + "d" , true);
		}
		else
		{
			// Zero parts are skipped, so 1 h 0 m 30 s reads "1h 30s".
			string time = string.Empty;
			
			if(timeToDisplay.Hours != 0)
				time += timeToDisplay.Hours + "h ";
			
			if(timeToDisplay.Minutes != 0)
				time += timeToDisplay.Minutes + "m ";
			
			if(timeToDisplay.Seconds != 0)
				time += timeToDisplay.Seconds + "s";

			ProgressLabel.SetTextOnLabel(time , true);
		}

		// Fill grows as time runs out: 300 s left of 1200 is padded to 301, giving 1 - 301/1200,
		// about 0.75.
		float fill = 1 - ((float)timeToDisplay.TotalSeconds) / totalTime;

		SetProgressSpriteDimensions(fill);
	}

	public void SetPerHour(float current, float max)
	{
		// Only the rate appears in the label; max sets the fill alone.
		ProgressLabel.SetTextOnLabel(current.ToString("0.0") + " / h", true);
		
		float percentage = current / max;
		SetProgressSpriteDimensions(percentage);
	}

	public void SetFormatedFilling(int current, int max)
	{
		ProgressLabel.SetTextOnLabel(current.ToString() + " / " + max.ToString(), true);
		
		float percentage = ((float)current) / ((float)max);
		SetProgressSpriteDimensions(percentage);
	}

	public void SetFormatedFilling(float current, float max)
	{
		ProgressLabel.SetTextOnLabel(current.ToString("0.0") + " / " + max.ToString("0.0"), true);
		
		float fill = current / max;
		SetProgressSpriteDimensions(fill);
	}

	public void SetUnformattedFilling(int current, int max)
	{
		ProgressLabel.SetTextOnLabel(current.ToString(), true);
		float fill = ((float)current) / ((float)max);
		SetProgressSpriteDimensions(fill);
	}

	public void SetUnformattedFilling(float current, float max)
	{
		ProgressLabel.SetTextOnLabel(current.ToString("0.0"), true);
		
		float fill = current / max;
		SetProgressSpriteDimensions(fill);
	}

	public void SetFilling(float current , float max)
	{
		float fill = current / max;
		SetProgressSpriteDimensions(fill);
	}
	
	private void SetProgressSpriteDimensions(float fill)
	{
		// Clamp01 keeps over- and under-range values inside the bar; height always stays the full
		// inner height.
		Vector2 v = new Vector2(v2ProgressBarSize.x * Mathf.Clamp01(fill), v2ProgressBarSize.y);
		
		ProgressSprite.GetComponent<tk2dSlicedSprite>().dimensions = v;
	}
}
