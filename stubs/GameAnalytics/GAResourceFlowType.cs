// Stand-in for the GameAnalytics Unity SDK: the direction of a resource event.
namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType
	{
		Sink = 2
	}
}
