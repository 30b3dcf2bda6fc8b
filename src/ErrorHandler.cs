using UnityEngine;

/// <summary>
/// Watches the engine log once initialized. The first exception of a run opens a bug report mail
/// for the programmers with the message, the stack and the build description; later ones are only
/// logged.
/// </summary>
public class ErrorHandler
{
	private bool _isReportSent = false;

	public void Initialize()
	{
		Application.logMessageReceived += OnLogMessageReceived;
	}

	private void OnLogMessageReceived(string logString, string stackTrace, LogType type)
	{
		if (type != LogType.Exception || _isReportSent || !Singleton.IsValid)
		{
			return;
		}

		// Set before composing, so a failure while composing cannot report itself again.
		_isReportSent = true;

		DataManager.EmailDescription email = Singleton.DataManager.GetEmailDescriptionForFirstException(logString, stackTrace, type);
		Singleton.ExternalUtillsManager.Implementation.showMailComposer(email);
	}
}
