// Stand-in for the GameAnalytics Unity SDK: the direction of a resource event.
namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType
	{
		Undefined = 0,
		Source = 1,
		Sink = 2
	}
}
