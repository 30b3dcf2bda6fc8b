// Stand-in for the GameAnalytics Unity SDK: the static event calls.
// Keeps the events it is given (StandInEvents: name and parameters) and logs them; nothing is sent.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public class GameAnalytics
	{
		static readonly StandInEventLog _log = new StandInEventLog("GameAnalytics");

		public static IList<StandInEvent> StandInEvents
		{
			get { return _log.Events; }
		}

		public static void NewDesignEvent(string eventName)
		{
			_log.Record("NewDesignEvent", new Dictionary<string, object> { { "eventName", eventName } });
		}

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			_log.Record("NewBusinessEventGooglePlay", new Dictionary<string, object>
			{
				{ "currency", currency }, { "amount", amount }, { "itemType", itemType }, { "itemId", itemId },
				{ "cartType", cartType }, { "receipt", receipt }, { "signature", signature }
			});
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			_log.Record("NewResourceEvent", new Dictionary<string, object>
			{
				{ "flowType", flowType }, { "currency", currency }, { "amount", amount }, { "itemType", itemType }, { "itemId", itemId }
			});
		}
	}
}
