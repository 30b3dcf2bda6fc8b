using UnityEngine;

public partial class DataManager
{
	public partial class BalconomyDataManager
	{
		/// <summary>
		/// Prices and ranks from the economy part of the balconomy, which DataViewer.EconomyData
		/// gives. Each curve is the power function A * x^B + C of its PowerFunctionDescription; a
		/// curve missing from the data counts as its defaults (A = 1, B = 1, C = 0). Gem prices are
		/// rounded up and never below zero.
		/// </summary>
		public partial class BalconomyDataViewer
		{
			/// <summary>
			/// Ranks run from 1 to one past the last rank achievement (RANK_21).
			/// </summary>
			private const int MAX_PLAYER_RANK = (int)AchievementManager.EAchievementType.COUNT + 1;

			/// <summary>
			/// Gems to finish at once what still needs the given seconds; nothing left costs nothing.
			/// </summary>
			public int GetImmediateFinishGemsConst(float secondsLeft)
			{
				if (secondsLeft <= 0f)
				{
					return 0;
				}
				return GetPrice(_balconomyRawData.economy.immediateFinishSettings, secondsLeft);
			}

			/// <summary>
			/// Gems for the given amount of gold or mana.
			/// </summary>
			public int GetExchangeRescourcesGemsCost(float resourcesAmount)
			{
				if (resourcesAmount <= 0f)
				{
					return 0;
				}
				return GetPrice(_balconomyRawData.economy.exchangeGemsRateSettings, resourcesAmount);
			}

			/// <summary>
			/// Gold to uncover a cloud of the map; clouds further out, with higher ids, cost more.
			/// </summary>
			public int GetCloudPrice(int cloudId)
			{
				return GetPrice(_balconomyRawData.economy.cloudPricesCurveDesc, cloudId);
			}

			public int GetSearchNewPlayerPrice()
			{
				return _balconomyRawData.economy.playerSearchCost;
			}

			/// <summary>
			/// Every player starts at rank 1; rank r + 1 is reached with the rank curve's value at r
			/// trophies. With the default curve 5 trophies give rank 6.
			/// </summary>
			public int GetPlayerRankByTrophies(int trophies)
			{
				int rank = 1;
				while (rank < MAX_PLAYER_RANK && trophies >= EvaluatePowerFunction(_balconomyRawData.economy.rankLevelsSettings, rank))
				{
					rank++;
				}
				return rank;
			}

			public string GetPlayerTitle(int trophies)
			{
				return Singleton.TextManager.GetText("PLAYERTITLE_" + GetPlayerRankByTrophies(trophies));
			}

			/// <summary>
			/// The game's in-app products are its gem packs, which are used up when bought.
			/// </summary>
			public bool IsThisInAppConsumable(string productId)
			{
				return _balconomyRawData.economy.gemsInApps.inApps.Exists(x => x.InAppID == productId);
			}

			/// <summary>
			/// True for the price data of one of those products, which the store prices.
			/// </summary>
			public bool IsThisInAppPriceData(PriceBonusData priceBonusData)
			{
				return priceBonusData != null && !string.IsNullOrEmpty(priceBonusData.InAppID) && IsThisInAppConsumable(priceBonusData.InAppID);
			}

			private static float EvaluatePowerFunction(PowerFunctionDescription function, float x)
			{
				if (function == null)
				{
					function = new PowerFunctionDescription();
				}
				return function.powerFunctionParamA * Mathf.Pow(x, function.powerFunctionParamB) + function.powerFunctionParamC;
			}

			private static int GetPrice(PowerFunctionDescription function, float x)
			{
				return Mathf.Max(0, Mathf.CeilToInt(EvaluatePowerFunction(function, x)));
			}
		}
	}
}
