// Stand-in for the AppsFlyer Unity SDK (attribution): the static calls.
// Keeps every call it is given as an event (StandInEvents: name and parameters) and logs it;
// nothing is sent and no conversion data or validation callback ever arrives.
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyer
{
	public sealed class StandInEvent
	{
		public readonly string Name;
		public readonly Dictionary<string, object> Parameters;

		public StandInEvent(string name, Dictionary<string, object> parameters)
		{
			Name = name;
			Parameters = parameters;
		}

		public override string ToString()
		{
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, object> pair in Parameters)
				pairs.Add(pair.Key + "=" + pair.Value);
			return Name + " {" + string.Join(", ", pairs) + "}";
		}
	}

	static readonly List<StandInEvent> _events = new List<StandInEvent>();

	public static IList<StandInEvent> StandInEvents
	{
		get { return _events.AsReadOnly(); }
	}

	public static void StandInReset()
	{
		_events.Clear();
	}

	public static void setAppsFlyerKey(string key)
	{
		Record("setAppsFlyerKey", new Dictionary<string, object> { { "key", key } });
	}

	public static void setAppID(string appID)
	{
		Record("setAppID", new Dictionary<string, object> { { "appID", appID } });
	}

	public static void setIsDebug(bool isDebug)
	{
		Record("setIsDebug", new Dictionary<string, object> { { "isDebug", isDebug } });
	}

	public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod)
	{
		Record("createValidateInAppListener", new Dictionary<string, object>
		{
			{ "aObject", aObject }, { "callbackMethod", callbackMethod }, { "callbackFailedMethod", callbackFailedMethod }
		});
	}

	public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
	{
		Record("loadConversionData", new Dictionary<string, object>
		{
			{ "callbackObject", callbackObject }, { "callbackMethod", callbackMethod }, { "callbackFailedMethod", callbackFailedMethod }
		});
	}

	public static void trackAppLaunch()
	{
		Record("trackAppLaunch", new Dictionary<string, object>());
	}

	static void Record(string name, Dictionary<string, object> parameters)
	{
		StandInEvent recorded = new StandInEvent(name, parameters);
		_events.Add(recorded);
		Debug.Log("[AppsFlyer] " + recorded);
	}
}
