// Stand-in for the Prime31 Play Game Services plugin: the service calls.
// Never signed in: isSignedIn is false and authenticate raises GPGManager.authenticationFailedEvent.
// Achievement and leaderboard calls do nothing but are kept in StandInCalls.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class PlayGameServices
	{
		public sealed class StandInCall
		{
			public readonly string Method;
			public readonly object[] Args;

			public StandInCall(string method, object[] args)
			{
				Method = method;
				Args = args;
			}

			public override string ToString()
			{
				return Method + "(" + string.Join(", ", Args) + ")";
			}
		}

		static readonly List<StandInCall> _calls = new List<StandInCall>();

		/// <summary>
		/// StandInCalls exists only in this stub, as a record of the calls made; the Prime31 plugin
		/// has no such list.
		/// </summary>
		public static IList<StandInCall> StandInCalls
		{
			get { return _calls.AsReadOnly(); }
		}

		public static bool isSignedIn()
		{
			return false;
		}

		public static void authenticate()
		{
			Record("authenticate");
			GPGManager.RaiseAuthenticationFailed("not signed in: sign-in is not available");
		}

		public static void signOut()
		{
			Record("signOut");
		}

		public static void setToastSettings(GPGToastPlacement placement)
		{
			Record("setToastSettings", placement);
		}

		public static void showAchievements()
		{
			Record("showAchievements");
		}

		public static void showLeaderboards()
		{
			Record("showLeaderboards");
		}

		public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
		{
			Record("unlockAchievement", achievementId, showsCompletionNotification);
		}

		public static void submitScore(string leaderboardId, long score, string scoreTag)
		{
			Record("submitScore", leaderboardId, score, scoreTag);
		}

		static void Record(string method, params object[] args)
		{
			StandInCall call = new StandInCall(method, args);
			_calls.Add(call);
			Debug.Log("[PlayGameServices] not signed in, kept: " + call);
		}
	}
}
