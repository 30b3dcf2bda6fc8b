// Stand-in for the OneSignal Unity SDK (push notifications): init and tags.
// Keeps every call it is given as an event (StandInEvents: name and parameters) and the tags it
// was sent (StandInTags), and logs them; nothing is sent and no notification arrives.
using System.Collections.Generic;
using UnityEngine;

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
	static readonly Dictionary<string, string> _tags = new Dictionary<string, string>();

	public static IList<StandInEvent> StandInEvents
	{
		get { return _log.Events; }
	}

	public static IDictionary<string, string> StandInTags
	{
		get { return new Dictionary<string, string>(_tags); }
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
		_tags[tagName] = tagValue;
		_log.Record("SendTag", new Dictionary<string, object> { { tagName, tagValue } });
	}
}
