// Stand-in for the GameAnalytics Unity SDK: the static event calls.
// Keeps the events it is given (StandInEvents: name and parameters) and logs them; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public class GameAnalytics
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

		public static void NewDesignEvent(string eventName)
		{
			Record("NewDesignEvent", new Dictionary<string, object> { { "eventName", eventName } });
		}

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			Record("NewBusinessEventGooglePlay", new Dictionary<string, object>
			{
				{ "currency", currency }, { "amount", amount }, { "itemType", itemType }, { "itemId", itemId },
				{ "cartType", cartType }, { "receipt", receipt }, { "signature", signature }
			});
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Record("NewResourceEvent", new Dictionary<string, object>
			{
				{ "flowType", flowType }, { "currency", currency }, { "amount", amount }, { "itemType", itemType }, { "itemId", itemId }
			});
		}

		static void Record(string name, Dictionary<string, object> parameters)
		{
			StandInEvent recorded = new StandInEvent(name, parameters);
			_events.Add(recorded);
			Debug.Log("[GameAnalytics] " + recorded);
		}
	}
}
