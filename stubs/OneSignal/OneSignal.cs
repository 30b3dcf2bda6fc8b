// Stand-in for the OneSignal Unity SDK (push notifications): init and tags.
// Keeps every call it is given as an event (StandInEvents: name and parameters) and the tags it
// was sent (StandInTags), and logs them; nothing is sent and no notification arrives.
using System.Collections.Generic;
using UnityEngine;

public class OneSignal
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

	// Collects the init settings; EndInit finishes the init.
	public class UnityBuilder
	{
		public string appID;
		public string googleProjectNumber;

		public void EndInit()
		{
			Record("Init", new Dictionary<string, object> { { "appID", appID }, { "googleProjectNumber", googleProjectNumber } });
		}
	}

	static readonly List<StandInEvent> _events = new List<StandInEvent>();
	static readonly Dictionary<string, string> _tags = new Dictionary<string, string>();

	public static IList<StandInEvent> StandInEvents
	{
		get { return _events.AsReadOnly(); }
	}

	public static IDictionary<string, string> StandInTags
	{
		get { return new Dictionary<string, string>(_tags); }
	}

	public static void StandInReset()
	{
		_events.Clear();
		_tags.Clear();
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
		Record("SendTag", new Dictionary<string, object> { { tagName, tagValue } });
	}

	static void Record(string name, Dictionary<string, object> parameters)
	{
		StandInEvent recorded = new StandInEvent(name, parameters);
		_events.Add(recorded);
		Debug.Log("[OneSignal] " + recorded);
	}
}
