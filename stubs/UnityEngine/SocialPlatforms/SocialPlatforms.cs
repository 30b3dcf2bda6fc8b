// Stand-in for the Unity engine: UnityEngine.SocialPlatforms, the achievement and leaderboard
// interfaces that a social service implements (the members the code calls).
namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; set; }
		bool completed { get; }
	}

	public interface ILeaderboard
	{
		string id { get; set; }
	}
}
