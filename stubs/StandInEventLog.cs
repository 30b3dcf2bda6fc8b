// Shared by the analytics, attribution, push and crash-reporting stand-ins (no library's type): the
// events a stand-in was given, each with its name and parameters, kept in order and logged.
using System.Collections.Generic;
using UnityEngine;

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

public sealed class StandInEventLog
{
	readonly string _library;
	readonly List<StandInEvent> _events = new List<StandInEvent>();

	public StandInEventLog(string library)
	{
		_library = library;
	}

	public IList<StandInEvent> Events
	{
		get { return _events.AsReadOnly(); }
	}

	public void Record(string name, Dictionary<string, object> parameters)
	{
		StandInEvent recorded = new StandInEvent(name, parameters);
		_events.Add(recorded);
		Debug.Log("[" + _library + "] " + recorded);
	}
}
