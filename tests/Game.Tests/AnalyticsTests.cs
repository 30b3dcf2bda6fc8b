using System.Linq;
using GameAnalyticsSDK;
using Prime31;
using Xunit;

public class AnalyticsTests
{
	[Fact]
	public void AnEventReachesEveryAnalyticsServiceWithItsParameters()
	{
		GameRun.Start();
		Assert.Equal("YOUR_FLURRY_API_KEY", FlurryAnalytics.StandInApiKey);
		int flurry = FlurryAnalytics.StandInEvents.Count, gameAnalytics = GameAnalytics.StandInEvents.Count;

		// Gems exchanged for gold, as the shop's exchange button buys them.
		int gold = 10, gems = Singleton.DataViewer.EconomyData.GetExchangeRescourcesGemsCost(gold), mark = GameRun.Mark();
		Assert.True(Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(new PriceBonusData(gems, "exchangeGemsForResource", gold, PriceBonusData.ResourceType.GOLD)));
		Usefull.Request.PostExchangeResources(gems, "GOLD", gold, null, null);
		// Posted before the test ends, so no later test reads the server's gems before it lands.
		Assert.True(GameRun.Posted(mark, "ExchangeResources"));

		FlurryAnalytics.StandInEvent logged = Assert.Single(FlurryAnalytics.StandInEvents.Skip(flurry));
		Assert.Equal("SHOP_ITEM_EXCHANGE", logged.Name);
		Assert.Equal("GEMS_TO_GOLD", Assert.Single(logged.Parameters, p => p.Key == "EXCHANGE_TYPE").Value);
		// GameAnalytics takes the parameters in the event's name, and the transaction as a resource sink.
		Assert.Equal(new[] {
			"NewResourceEvent {flowType=Sink, currency=GEMS, amount=" + gems + ", itemType=CURRENCY, itemId=GOLD}",
			"NewDesignEvent {eventName=SHOP_ITEM_EXCHANGE:EXCHANGE_TYPE:GEMS_TO_GOLD}" },
			GameAnalytics.StandInEvents.Skip(gameAnalytics).Select(e => e.ToString()));
	}
}
