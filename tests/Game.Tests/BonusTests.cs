/*
 * Starts the game, adds gifts to the bonus manager's gift box and collects them, checking that the
 * profile's gem counters rise once per gift and that a daily quest's bonus is found by its numeric
 * id. The shared currency object is read before the gifts and restored after them. Consumables are
 * then added and used, and their per-id counts are checked down to removal.
 */
using Xunit;

/// <summary>Gift box bonuses credited to the profile; consumables counted per id.</summary>
public class BonusTests
{
	/// <summary>
	/// The base gift is built only through this subclass, which passes its data to the base
	/// constructor.
	/// </summary>
	class Gift : BonusManager.BaseGift
	{
		public Gift(PriceBonusData data) : base(data) { }
	}

	[Fact]
	public void GiftBoxBonusIsCreditedOnceAndConsumablesAreCountedPerId()
	{
		GameRun.Start();
		PlayerJSONProfile.CurrencyData currency = Singleton.DataManager.ProfileManager.JSONData.currency;
		int hard = currency.hard, hardBonus = currency.hardBonus, hardSpent = currency.hardSpent;
		Gift gift = new Gift(new PriceBonusData { UID = "giftGems", ResourceTypeOfValue = PriceBonusData.ResourceType.RUBY, Value = 7 });
		Singleton.BonusManager.AddNewGift(gift);
		Singleton.BonusManager.AddNewGift(new Gift(null));
		// The gift with no data must not end up after the real one.
		Assert.Same(gift, Singleton.BonusManager.GiftBoxList[Singleton.BonusManager.GiftBoxList.Count - 1]);
		Singleton.BonusManager.CollectBaseGift(gift);
		// Collecting the same gift twice is expected to credit its 7 gems only once.
		Singleton.BonusManager.CollectBaseGift(gift);
		Assert.Equal(new[] { hard + 7, hardBonus + 7, hardSpent }, new[] { currency.hard, currency.hardBonus, currency.hardSpent });
		// A daily quest's bonus is looked up by its id.
		Gift quest = new Gift(new PriceBonusData { UID = "7", ResourceTypeOfValue = PriceBonusData.ResourceType.RUBY, Value = 3 });
		Singleton.BonusManager.AddNewGift(quest);
		// The quest gift's UID "7" is matched by the number 7.
		Assert.True(Singleton.BonusManager.IsDailyQuestBonusInGigtBox(7));
		Assert.False(Singleton.BonusManager.IsDailyQuestBonusInGigtBox(8));
		Singleton.BonusManager.CollectDailyQuestBonusFromGigtBox(7);
		// 10 is the first gift's 7 plus this gift's 3.
		Assert.Equal(hard + 10, currency.hard);
		Assert.False(Singleton.BonusManager.IsDailyQuestBonusInGigtBox(7));
		// hardSpent was checked as unchanged, so only these two counters are restored.
		currency.hard = hard;
		currency.hardBonus = hardBonus;

		ConsumableManager consumables = Singleton.ConsumableManager;
		// A shield pack holds as many uses as its shields.
		consumables.AddConsumable("conShieldX3");
		consumables.AddConsumable("conShieldX3");
		consumables.AddConsumable("conScoreBoost");
		consumables.AddConsumable("conReviveX5");
		// Two three-shield packs give 2 x 3 = 6 uses.
		Assert.Equal(6, consumables.GetConsumableQuantity("conShieldX3"));
		Assert.Equal(1, consumables.GetConsumableQuantity("conScoreBoost"));
		// A revive pack is used as soon as it is added.
		Assert.Null(consumables.GetConsumable("conReviveX5"));
		consumables.UseConsumable("conShieldX3");
		consumables.UseConsumable("conScoreBoost");
		// One use takes the shields from 6 to 5. The single score boost drops to 0 and is gone.
		Assert.Equal(5, consumables.GetConsumableQuantity("conShieldX3"));
		Assert.Null(consumables.GetConsumable("conScoreBoost"));
		// Five more uses bring the shields to 0, which removes them.
		for (int use = 0; use < 5; use++)
			consumables.UseConsumable("conShieldX3");
		Assert.Null(consumables.GetConsumable("conShieldX3"));
	}
}
