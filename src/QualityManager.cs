/*
 * Chooses SD or HD atlas quality and hands tk2d the matching platform string. Initalize reads the
 * saved setting, falls back to a default based on device memory, and assigns the result through
 * the private setter, which keeps tk2dSystem.CurrentPlatform in step.
 */
using UnityEngine;

public class QualityManager 
{
	private EQualitySettings _qualitySettings = EQualitySettings.HD;
	
	public QualityManager()
	{
	}

	public EQualitySettings QualitySettings
	{
		get { return _qualitySettings; }
		// Every assignment also updates tk2dSystem.CurrentPlatform; the field initializer alone
		// leaves tk2d untouched until Initalize runs.
		private set
		{
			_qualitySettings = value;				
			tk2dSystem.CurrentPlatform = GetTk2dPlatformString(_qualitySettings);
		}
	}

	public void Initalize()
	{
		// A missing or unknown saved value falls back to the quality this device's memory allows.
		QualitySettings = GetAtlasQuality(Singleton.ApplicationSettings.GetString(ApplicationSettingsManager.Settings.m_qualitySettings, null), GetQualitySettingsForThisDevice());
        DebugUtils.Log("Atlas Quality : " + QualitySettings);
	}
	
	private EQualitySettings GetAtlasQuality(string qualityToParse, EQualitySettings defaultQuality = EQualitySettings.SD)
	{
		if(string.IsNullOrEmpty(qualityToParse))
		{
			return defaultQuality;
		}
		else if(!System.Enum.IsDefined(typeof(EQualitySettings), qualityToParse))
		{
			return defaultQuality;
		}

		return (EQualitySettings)System.Enum.Parse(typeof(EQualitySettings), qualityToParse);
	}

	public EQualitySettings GetQualitySettingsForThisDevice()
	{
		if(Singleton.DataViewer.DeviceData.IsThisLowMemoryDevice())
		{
			return EQualitySettings.SD;
		}

		return EQualitySettings.HD;
	}

	private string GetTk2dPlatformString(EQualitySettings settings)
	{
		
		switch(settings)
		{
		case EQualitySettings.SD:
			return "2x";
			
		case EQualitySettings.HD:
			return "4x";

		// Only reachable for values outside SD and HD, for example a cast integer.
		default:
			return string.Empty;
		}
	}
	
	public enum EQualitySettings
	{
		SD,
		HD
	}
}
