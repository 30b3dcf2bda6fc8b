// Stand-in for the Prime31 Play Game Services plugin: the events the service raises.
// PlayGameServices (the stand-in service) raises them; callers subscribe to them.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<string> authenticationFailedEvent;
		public static event Action<string, string> unlockAchievementFailedEvent;
		public static event Action<string, bool> unlockAchievementSucceededEvent;
		public static event Action<string, string> submitScoreFailedEvent;
		public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;

		internal static void RaiseAuthenticationFailed(string error)
		{
			if (authenticationFailedEvent != null) authenticationFailedEvent(error);
		}
	}
}
