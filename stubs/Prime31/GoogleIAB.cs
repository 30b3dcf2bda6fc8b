// Stand-in for the Prime31 Google In-App Billing plugin: the store calls.
// The store answers unpaid. init works; queryInventory answers with the owned purchases and with
// only those requested SKUs that a test registered (StandInAddSku), never an invented catalogue;
// purchaseProduct raises purchaseFailedEvent, because no payment is made, unless a test's own call
// to StandInCompleteNextPurchase set the purchase that completes. Events are raised at once.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class GoogleIAB
	{
		const int RESPONSE_ERROR = 6;
		const int RESPONSE_ITEM_ALREADY_OWNED = 7;

		static bool _logging;
		static bool _initialized;
		static readonly List<GoogleSkuInfo> _knownSkus = new List<GoogleSkuInfo>();
		static readonly List<GooglePurchase> _ownedPurchases = new List<GooglePurchase>();
		static GooglePurchase _nextPurchase;

		public static void enableLogging(bool shouldEnable)
		{
			_logging = shouldEnable;
		}

		public static void init(string publicKey)
		{
			_initialized = true;
			Log("init");
			GoogleIABManager.RaiseBillingSupported();
		}

		public static void queryInventory(string[] skus)
		{
			Log("queryInventory " + string.Join(",", skus));
			if (!_initialized)
			{
				GoogleIABManager.RaiseQueryInventoryFailed("billing is not initialized");
				return;
			}
			List<GoogleSkuInfo> found = new List<GoogleSkuInfo>();
			foreach (string sku in skus)
			{
				GoogleSkuInfo info = _knownSkus.Find(s => s.productId == sku);
				if (info != null && !found.Contains(info))
					found.Add(info);
			}
			GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(_ownedPurchases), found);
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			Log("purchaseProduct " + sku);
			if (!_initialized)
			{
				GoogleIABManager.RaisePurchaseFailed("billing is not initialized", RESPONSE_ERROR);
				return;
			}
			if (_ownedPurchases.Exists(p => p.productId == sku))
			{
				GoogleIABManager.RaisePurchaseFailed("item already owned: " + sku, RESPONSE_ITEM_ALREADY_OWNED);
				return;
			}
			GooglePurchase purchase = _nextPurchase;
			_nextPurchase = null;
			if (purchase == null)
			{
				GoogleIABManager.RaisePurchaseFailed("no payment was made for " + sku, RESPONSE_ERROR);
				return;
			}
			if (string.IsNullOrEmpty(purchase.productId))
				purchase.productId = sku;
			_ownedPurchases.Add(purchase);
			GoogleIABManager.RaisePurchaseCompleteAwaitingVerification(purchase.originalJson, purchase.signature);
			GoogleIABManager.RaisePurchaseSucceeded(purchase);
		}

		public static void consumeProduct(string sku)
		{
			Log("consumeProduct " + sku);
			GooglePurchase purchase = _ownedPurchases.Find(p => p.productId == sku);
			if (purchase == null)
			{
				GoogleIABManager.RaiseConsumePurchaseFailed("item not owned: " + sku);
				return;
			}
			_ownedPurchases.Remove(purchase);
			GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
		}

		// Test hooks; nothing in the game calls them.
		public static void StandInCompleteNextPurchase(GooglePurchase purchase)
		{
			_nextPurchase = purchase;
		}

		public static void StandInAddSku(GoogleSkuInfo sku)
		{
			_knownSkus.RemoveAll(s => s.productId == sku.productId);
			_knownSkus.Add(sku);
		}

		static void Log(string message)
		{
			if (_logging)
				Debug.Log("[GoogleIAB] " + message);
		}
	}
}
