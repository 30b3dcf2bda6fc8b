// Stand-in for the AppsFlyer Unity SDK (attribution): the static calls.
// Keeps every call it is given as an event (StandInEvents: name and parameters) and logs it;
// nothing is sent and no conversion data or validation callback ever arrives.
using System.Collections.Generic;

public class AppsFlyer
{
	static readonly StandInEventLog _log = new StandInEventLog("AppsFlyer");

	public static IList<StandInEvent> StandInEvents
	{
		get { return _log.Events; }
	}

	public static void setAppsFlyerKey(string key)
	{
		_log.Record("setAppsFlyerKey", new Dictionary<string, object> { { "key", key } });
	}

	public static void setAppID(string appID)
	{
		_log.Record("setAppID", new Dictionary<string, object> { { "appID", appID } });
	}

	public static void setIsDebug(bool isDebug)
	{
		_log.Record("setIsDebug", new Dictionary<string, object> { { "isDebug", isDebug } });
	}

	public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod)
	{
		_log.Record("createValidateInAppListener", new Dictionary<string, object>
		{
			{ "aObject", aObject }, { "callbackMethod", callbackMethod }, { "callbackFailedMethod", callbackFailedMethod }
		});
	}

	public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
	{
		_log.Record("loadConversionData", new Dictionary<string, object>
		{
			{ "callbackObject", callbackObject }, { "callbackMethod", callbackMethod }, { "callbackFailedMethod", callbackFailedMethod }
		});
	}

	public static void trackAppLaunch()
	{
		_log.Record("trackAppLaunch", new Dictionary<string, object>());
	}
}
