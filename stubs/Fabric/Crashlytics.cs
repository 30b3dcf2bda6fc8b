// Stand-in for the Fabric Crashlytics Unity SDK (crash reporting): the static calls.
// Keeps what it is given (StandInEvents: name and parameters) and logs it; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Crashlytics
{
	public class Crashlytics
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

		public static void RecordCustomException(string name, string reason, string stackTraceString)
		{
			StandInEvent recorded = new StandInEvent("RecordCustomException", new Dictionary<string, object>
			{
				{ "name", name }, { "reason", reason }, { "stackTraceString", stackTraceString }
			});
			_events.Add(recorded);
			Debug.Log("[Crashlytics] " + recorded);
		}
	}
}
