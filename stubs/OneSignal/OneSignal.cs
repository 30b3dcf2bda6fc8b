// Stand-in for the OneSignal Unity SDK (push notifications): init and tags.
// Keeps every call it is given, tags included, as an event (StandInEvents: name and parameters)
// and logs it; nothing is sent and no notification arrives.
using System.Collections.Generic;

public class OneSignal
{
	// Collects the init settings; EndInit finishes the init.
	public class UnityBuilder
	{
		public string appID;
		public string googleProjectNumber;

		public void EndInit()
		{
			_log.Record("Init", new Dictionary<string, object> { { "appID", appID }, { "googleProjectNumber", googleProjectNumber } });
		}
	}

	static readonly StandInEventLog _log = new StandInEventLog("OneSignal");

	public static IList<StandInEvent> StandInEvents
	{
		get { return _log.Events; }
	}

	public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
	{
		UnityBuilder builder = new UnityBuilder();
		builder.appID = appID;
		builder.googleProjectNumber = googleProjectNumber;
		return builder;
	}

	public static void SendTag(string tagName, string tagValue)
	{
		_log.Record("SendTag", new Dictionary<string, object> { { tagName, tagValue } });
	}
}
