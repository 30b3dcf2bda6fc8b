// Stand-in for the Prime31 Flurry Analytics plugin (Android).
// Keeps the events it is given (StandInEvents) and logs them; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class FlurryAnalytics
	{
		public sealed class StandInEvent
		{
			public readonly string Name;
			public readonly Dictionary<string, string> Parameters;
			public readonly bool IsTimed;

			public StandInEvent(string name, Dictionary<string, string> parameters, bool isTimed)
			{
				Name = name;
				Parameters = parameters;
				IsTimed = isTimed;
			}
		}

		static readonly List<StandInEvent> _events = new List<StandInEvent>();

		public static IList<StandInEvent> StandInEvents
		{
			get { return _events.AsReadOnly(); }
		}

		// The API key of the last startSession call, null before it.
		public static string StandInApiKey { get; private set; }

		public static void startSession(string apiKey, bool enableCrashReporting)
		{
			StandInApiKey = apiKey;
			Debug.Log("[Flurry] session started");
		}

		public static void logEvent(string eventName, bool isTimed)
		{
			logEvent(eventName, new Dictionary<string, string>(), isTimed);
		}

		public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
		{
			Dictionary<string, string> copy = new Dictionary<string, string>(parameters);
			_events.Add(new StandInEvent(eventName, copy, isTimed));
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, string> pair in copy)
				pairs.Add(pair.Key + "=" + pair.Value);
			Debug.Log("[Flurry] " + eventName + " {" + string.Join(", ", pairs) + "}");
		}
	}
}
