/*
 * One stat row: a description label plus a bar object whose progress bar component each setter
 * looks up on every call. The setters differ only in which bar method they reach: formatted
 * filling, unformatted filling, per-hour, or the three-value upgrade form of
 * DoubleProgressBarControl.
 */
using UnityEngine;



public class PrimaryStatControl : BaseControlContainer
{
	
	public GameObject	StatDescription;
	public GameObject	StatBarProgressBarControl;
	
	
	#region Public methods
	
	/// <summary>
	/// Both fade overrides just pass the fading time on to the base.
	/// </summary>
	protected override void ShowInternal(float fadingTime)
	{
		base.ShowInternal(fadingTime);
	}
	
	protected override void HideInternal(float fadingTime)
	{
		base.HideInternal(fadingTime);
	}
	
	/// <summary>
	/// SetMinMaxText and SetAmountFormatedFilling call the same bar method, so for the same values
	/// they give the same display.
	/// </summary>
	public void SetMinMaxText(int currentValue, int maxValue)
	{
		StatBarProgressBarControl.GetComponent<ProgressBarControl>().SetFormatedFilling(currentValue,maxValue);
	}
	
	public void SetMinMaxText(float currentValue, float maxValue)
	{
		StatBarProgressBarControl.GetComponent<ProgressBarControl>().SetFormatedFilling(currentValue,maxValue);
	}
	
	/// <summary>
	/// Both SetAmountText overloads use the unformatted filling instead.
	/// </summary>
	public void SetAmountText(int currentValue, int maxValue)
	{
		StatBarProgressBarControl.GetComponent<ProgressBarControl>().SetUnformattedFilling(currentValue, maxValue);
	}
	
	public void SetAmountFormatedFilling(float currentValue, float maxValue)
	{
		StatBarProgressBarControl.GetComponent<ProgressBarControl>().SetFormatedFilling(currentValue, maxValue);
	}
	
	public void SetAmountFormatedFilling(int currentValue, int maxValue)
	{
		StatBarProgressBarControl.GetComponent<ProgressBarControl>().SetFormatedFilling(currentValue, maxValue);
	}
	
	public void SetAmountText(float currentValue, float maxValue)
	{
		StatBarProgressBarControl.GetComponent<ProgressBarControl>().SetUnformattedFilling(currentValue, maxValue);
	}
	
	/// <summary>
	/// Shows the same two values on the bar in per-hour form.
	/// </summary>
	public void SetProductionText(float currentValue, float maxValue)
	{
		StatBarProgressBarControl.GetComponent<ProgressBarControl>().SetPerHour(currentValue,maxValue);
	}
	
	// Upgraded doublePB
	public void SetCurrentUpgradedMaxText(int currentValue, int upgradedValue, int maxValue)
	{
		// The upgrade variants need a DoubleProgressBarControl on the bar object; without one they
		// only log a warning and leave the bar as it was.
		if (StatBarProgressBarControl.GetComponent<DoubleProgressBarControl>()!=null)
		{
			StatBarProgressBarControl.GetComponent<DoubleProgressBarControl>().SetFormatedFilling(currentValue, upgradedValue, maxValue);
		}
		else
		{
			Debug.LogWarning("Only upgrade window offers dubleProgressBar");
		}
	}
	
	public void SetCurrentUpgradedMaxText(float currentValue, float upgradedValue, float maxValue)
	{
		if (StatBarProgressBarControl.GetComponent<DoubleProgressBarControl>()!=null)
		{
			StatBarProgressBarControl.GetComponent<DoubleProgressBarControl>().SetFormatedFilling(currentValue, upgradedValue, maxValue);
		}
		else
		{
			Debug.LogWarning("Only upgrade window offers dubleProgressBar");
		}
	}
	
	public void SetCurrentUpgradedMaxProductionText(float currentValue, float upgradedValue, float maxValue)
	{
		if (StatBarProgressBarControl.GetComponent<DoubleProgressBarControl>()!=null)
		{
			StatBarProgressBarControl.GetComponent<DoubleProgressBarControl>().SetFormatedFillingProduction(currentValue, upgradedValue, maxValue);
		}
		else
		{
			Debug.LogWarning("Only upgrade window offers dubleProgressBar");
		}
	}
	
	
	/// <summary>
	/// A colon and a space are appended, so "Damage" is shown as "Damage: ".
	/// </summary>
	public void SetStatDescription(string stat)
	{
		StatDescription.GetComponent<TextFieldExtension>().SetTextOnLabel(stat + ": ");
	}
	
	
	#endregion
	
	
}
