using Prime31;
using UnityEngine;
using Xunit;
using State = InAppPurchaseInterface.InAppPurchaseStateEnum;

public class PurchaseTests
{
	const string Pack = "gems_pack_1";

	static PriceBonusData PackData { get { return Singleton.DataManager.BalconomyManager.Viewer.GetPriceBonusDataByInAppID(Pack); } }

	// Buys the pack as the shop's in-app button does; the mall's answer, or null if none came. The
	// store's message is closed, as the player would.
	static bool? Buy()
	{
		bool? result = null;
		ShoppingMall.BuyOperationCompleteDelegate done = (success, uid) => result = success;
		Singleton.ShoppingMall.OnBuyOperationComplete += done;
		try
		{
			Assert.True(Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(PackData));
			GameRun.RunUntil(() => result.HasValue, 300);
		}
		finally
		{
			Singleton.ShoppingMall.OnBuyOperationComplete -= done;
			UiKit.HidePopups();
		}
		return result;
	}

	[Fact]
	public void ProductsAreListedAndAnUnpaidPurchaseCreditsNothing()
	{
		GameRun.Start();
		GoogleIAB.StandInAddSku(new GoogleSkuInfo { productId = Pack, price = "0.99 EUR", priceCurrencyCode = "EUR", priceAmountMicros = 990000 });
		Singleton.InAppManager.RequestProductData(null);
		Assert.Equal("0.99 EUR", Singleton.InAppManager.GetInAppFormattedPrice(PackData));

		int gems = CastleTests.Have(ResourceManager.ResourceType.RUBY), mark = GameRun.Mark();
		Assert.False(Buy());
		Assert.True(GameRun.Reached(mark, "/_internal/server/health/"));
		Assert.False(GameRun.Reached(mark, "iap/verify"));
		Assert.Equal(gems, CastleTests.Have(ResourceManager.ResourceType.RUBY));
	}

	// A completed store purchase is credited only after the server accepts its receipt; a receipt of
	// another application is refused before the server is asked.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AReceiptIsVerifiedBeforeAnyCredit(bool ownPackage)
	{
		GameRun.Start();
		int gems = CastleTests.Have(ResourceManager.ResourceType.RUBY), mark = GameRun.Mark();
		State? state = null;
		InAppPurchaseInterface.InAppPurchaseHandler seen = d => state = d.InAppPurchaseState;
		Singleton.InAppManager.OnInAppPurchase += seen;
		GoogleIAB.StandInCompleteNextPurchase(new GooglePurchase { productId = Pack, orderId = "order-1", signature = "signature",
			packageName = ownPackage ? Application.identifier : "com.other.app", originalJson = "{\"productId\":\"" + Pack + "\"}" });
		Assert.False(Buy());
		Singleton.InAppManager.OnInAppPurchase -= seen;

		Assert.Equal(ownPackage ? State.NOT_AUTHORIZED_SERWER : State.NOT_AUTHORIZED_LOCAL, state);
		Assert.Equal(ownPackage, GameRun.Reached(mark, "iap/verify"));
		Assert.Equal(gems, CastleTests.Have(ResourceManager.ResourceType.RUBY));
		// A receipt the server refused stays unfinished: buying again checks it again, no new charge.
		Assert.Equal(ownPackage, Singleton.InAppManager.HasAnUnfinishedTransactionForProduct(PackData));
		if (ownPackage)
		{
			mark = GameRun.Mark();
			Assert.False(Buy());
			Assert.True(GameRun.Reached(mark, "iap/verify"));
			Singleton.InAppManager.PurchaseInterface.CancelUnfinishedTransactionForProduct(Pack);
		}
	}
}
