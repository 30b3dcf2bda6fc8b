// Stand-in for the Fabric Crashlytics Unity SDK (crash reporting): the static calls.
// Keeps what it is given (StandInEvents: name and parameters) and logs it; nothing is sent.
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
	public class Crashlytics
	{
		static readonly StandInEventLog _log = new StandInEventLog("Crashlytics");

		public static IList<StandInEvent> StandInEvents
		{
			get { return _log.Events; }
		}

		public static void RecordCustomException(string name, string reason, string stackTraceString)
		{
			_log.Record("RecordCustomException", new Dictionary<string, object>
			{
				{ "name", name }, { "reason", reason }, { "stackTraceString", stackTraceString }
			});
		}
	}
}
