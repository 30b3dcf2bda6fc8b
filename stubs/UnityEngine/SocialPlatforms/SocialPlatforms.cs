// Stand-in for the Unity engine: UnityEngine.SocialPlatforms, the achievement and leaderboard
// interfaces that a social service implements (the members the code calls).
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		bool hidden { get; }
		DateTime lastReportedDate { get; }
		void ReportProgress(Action<bool> callback);
	}

	public interface ILeaderboard
	{
		string id { get; set; }
		string title { get; }
		bool loading { get; }
		void LoadScores(Action<bool> callback);
	}
}
