/*
 * Adapts Google Play in-app billing, through the Prime31 GoogleIAB plugin, to the game's
 * InAppPurchaseInterface. Callers request product data and then purchase, and plugin events reach
 * the handlers subscribed in RegisterToCallbacks, which drive the rest of the flow. Consumables
 * are consumed first and only then sent for server receipt validation, while other products go
 * straight to validation. Two lists keyed by product id hold purchases whose consume or validation
 * step is still pending, so a later purchase call for the same id resumes that step instead of
 * buying again. Validation runs as a coroutine with up to three server attempts and ends in
 * purchaseSuccessful or purchaseNotAuthorized.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using Prime31;
public class InAppPurchase_GoogleIAB : InAppPurchaseInterface
{
    // For now, we will want our local game client to perform receipt validation with this key
    private const string ANDROID_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	/// <summary>
	/// Response code checked in purchaseFailedEvent; it still ends in purchaseFailed, only with its
	/// own log line.
	/// </summary>
	const int RESPONSE_ITEM_ALREADY_OWNED = 7;
	/// <summary>
	/// Response code that purchaseFailedEvent maps to purchaseCancelled rather than purchaseFailed.
	/// </summary>
	const int RESPONSE_USER_CANCELLED = -1005;
   /// <summary>
   /// Set only by the billing supported and not supported events, so it is false until the first of
   /// them arrives; canMakePayments returns it.
   /// </summary>
   bool _billingSupported;
	
	// stores unverified inApp that should have its receipt verification retried, It contains purchases other than consumables
	List<GooglePurchase> _listOfUnverifiedInApps = new List<GooglePurchase>();

	// stores unconsumed consumables and product which don't need AppServer verification. IT contains only consumables
	List<GooglePurchase> _listOfUnconsumedConsumables = new List<GooglePurchase>();
	
	/// <summary>
	/// Purchase handed to consumeProduct from purchaseSucceededEvent, kept so that a failed consume
	/// can park it in the unconsumed list; consumePurchaseFailedEvent clears it.
	/// </summary>
	GooglePurchase _currentlyConsumedInApp = null;
	/// <summary>
	/// Sku details from the last successful inventory query; while it is null, TrackerHelper tracks
	/// nothing.
	/// </summary>
	List<GoogleSkuInfo> _rawProducts = null;

	public InAppPurchase_GoogleIAB():base()
	{

	}

	public override void Initialize ()
	{
		base.Initialize ();

		GoogleIAB.enableLogging( true );
		// Plugin events only reach this class once RegisterToCallbacks has subscribed the
		// handlers.
		GoogleIAB.init( ANDROID_PUBLIC_KEY );
	}

	// LISTENERS
	public override void RegisterToCallbacks ()
	{
		// The events are static, so every handler added here must be removed in
		// UnregisterToCallbacks, or a discarded instance keeps receiving them.
		base.RegisterToCallbacks ();
		
		GoogleIABManager.billingSupportedEvent+=billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent+=billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent+=queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent+=queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent+=purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent+=purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent+=purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent+=consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent+=consumePurchaseFailedEvent;
	}
	
	public override void UnregisterToCallbacks ()
	{
		base.UnregisterToCallbacks ();
		
		GoogleIABManager.billingSupportedEvent-=billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent-=billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent-=queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent-=queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent-=purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent-=purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent-=purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent-=consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent-=consumePurchaseFailedEvent;
	}
	
	//CALLS
	public override void requestProductData(string[] productIdentifiersRaw)
	{
		// Only non-null consumable ids are queried: for input {"a", null, "b"} with only "a"
		// consumable, the store query and the base request both get {"a"}, while the log line
		// below shows the full raw list.
		List<string> productIdentifiers = new List<string>();
		for (int i = 0; i < productIdentifiersRaw.Length; i++) 
		{	
			if(productIdentifiersRaw[i] == null)
				continue;

			// GoogleIAB library does not support retrieval of NonConsumables ....
			if(Singleton.DataViewer.EconomyData.IsThisInAppConsumable(productIdentifiersRaw[i]))
				productIdentifiers.Add(productIdentifiersRaw[i]);			
		}

		DebugUtils.Log("F: " + Time.frameCount + " requestProductData:" + string.Join(",",new List<string>(productIdentifiersRaw).ToArray()));
		base.requestProductData(productIdentifiers.ToArray());
		GoogleIAB.queryInventory( productIdentifiers.ToArray() );
	}

	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		DebugUtils.Log("F: " + Time.frameCount + 
		                     " queryInventorySucceededEvent purchases: " + purchases.Count + " skus: " + skus.Count);
		// Saved before the purchases are processed so TrackerHelper can match later purchases to
		// their sku details.
		_rawProducts = skus;
		
		// validate all the purchases
		ProcessExistingGooglePurchases( purchases );
		
		// convert the GoogleSkuInfo objects into IAPProduct objects
		List<IAPProduct> iapProducts = new List<IAPProduct>();
		// Each sku becomes one IAPProduct in store order; SetProductList is called even when the
		// list is empty.
		for( int x = 0; x < skus.Count; x++ )
			iapProducts.Add( new IAPProduct( skus[x] ) );
		
		// fire our event
		SetProductList(iapProducts);
	}

	/// <summary>
	/// Query failures go straight to the failure callback; the pending lists and _rawProducts are
	/// left unchanged.
	/// </summary>
	private void queryInventoryFailedEvent( string error )
	{
		requestProductDataFailedEvent (error);
	}

	/// <summary>
	/// Resumes pending work before buying: an owned but unconsumed consumable is consumed again, a
	/// purchase awaiting validation is validated again, and only when neither exists is a new store
	/// purchase started.
	/// </summary>
	public override void purchaseProduct(string productIdentifier, int quantity)
	{
		if (Singleton.DataViewer.EconomyData.IsThisInAppConsumable (productIdentifier)) 
		{
			GooglePurchase purchase = FindUnconsumedConsumable(productIdentifier);
			if (purchase != null) 
			{				
				// A successful consume continues in consumePurchaseSucceededEvent, which validates
				// the receipt.
				GoogleIAB.consumeProduct(productIdentifier);				
				return;
			}
		}
		
		// Reached for non-consumables and for consumables that have nothing left to consume.
		GooglePurchase purchaseInApp = FindUnverifiedInApp(productIdentifier);
		if (purchaseInApp != null) 
		{			
			PerformRecieptValidation(purchaseInApp);			
		} 
		else 
		{
			GoogleIAB.purchaseProduct(productIdentifier);
		}		
	}
	
	/// <summary>
	/// Consumables are consumed before validation and continue in consumePurchaseSucceededEvent;
	/// other products are validated at once and never consumed here.
	/// </summary>
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		if (Singleton.DataViewer.EconomyData.IsThisInAppConsumable (purchase.productId)) 
		{
			_currentlyConsumedInApp = purchase;
			GoogleIAB.consumeProduct(purchase.productId);
			
		} 
		else 
		{
			PerformRecieptValidation(purchase);
		}
	}
	
	void purchaseFailedEvent( string error, int response )
	{
		DebugUtils.LogWarning("F: " + Time.frameCount + " purchaseFailedEvent " + error + " " + response);   

		// Only RESPONSE_USER_CANCELLED reports a cancellation; every other code, this one
		// included, reports a failure with the code appended, so error "x" with response 6 becomes
		// "x 6".
		if (response == RESPONSE_ITEM_ALREADY_OWNED) 
		{
			DebugUtils.LogWarning("F: " + Time.frameCount + " product " + _currentlyConsumedInApp + " owned => consuming");
			purchaseFailed(error + " " + response);			
		} 		
		else if (response == RESPONSE_USER_CANCELLED)  
		{
			DebugUtils.LogWarning("F: " + Time.frameCount + " cancelled");
			purchaseCancelled(error);
		} 
		else 
		{
			DebugUtils.LogWarning("F: " + Time.frameCount + " failed");
			purchaseFailed(error + " " + response);
		}
	}
	
	void billingSupportedEvent()
	{
		DebugUtils.LogWarning("F: " + Time.frameCount + " billingSupportedEvent");
		_billingSupported = true;		
	}
	
	void billingNotSupportedEvent( string error )
	{
		DebugUtils.LogWarning("F: " + Time.frameCount + " billingNotSupportedEvent -> " + error);
		_billingSupported = false; 
	}

	/// <summary>
	/// Only logs; receipt data and signature are later read from the GooglePurchase in
	/// ValidateInAppReceiptCoroutine.
	/// </summary>
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		DebugUtils.LogWarning("F: " + Time.frameCount + " purchaseCompleteAwaitingVerificationEvent -> (" + purchaseData + ") (" + signature + ") TODO: receipt checking with server");
	}
	
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{	
		// Removes every pending entry with this product id before validating, so purchaseProduct
		// will not try to consume it again.
		RemoveUnique (purchase.productId, _listOfUnconsumedConsumables);	
		PerformRecieptValidation(purchase);
		DebugUtils.LogWarning("F: " + Time.frameCount + " consumePurchaseSucceededEvent " + purchase);   
	}
	
	void consumePurchaseFailedEvent( string error )
	{
		// Keeps the purchase in the unconsumed list so the next purchaseProduct call for its id
		// retries the consume instead of buying again.
		if (_currentlyConsumedInApp != null)
			AddUnique (_currentlyConsumedInApp, _listOfUnconsumedConsumables);
		purchaseFailed(error);
		_currentlyConsumedInApp = null;
		DebugUtils.LogWarning("F: " + Time.frameCount + " consumePurchaseFailedEvent " + error);   
	}

	public override bool canMakePayments()
	{
		return _billingSupported;
	}
	

	/// <summary>
	/// Tracks the transaction only when the product id matches a sku from the last inventory query;
	/// with no query yet or no match, nothing is tracked.
	/// </summary>
	void TrackerHelper(GooglePurchase purchase)
	{
		string productId = purchase.productId;
		GoogleSkuInfo rawProduct = null;
		if(_rawProducts == null)
		{
			return;
		}
		for(int i = 0; i < _rawProducts.Count; i++)
		{
			// The first sku with a matching id is used.
			if(_rawProducts[i].productId == productId)
			{
				rawProduct = _rawProducts[i];
				break;
			}
		}
		if(rawProduct != null)
		{
			Singleton.BIManager.TransactionTracker.InAppTraceTransaction(new TransactionTracker.TransactionInApp(purchase, rawProduct));
		}
	}
	// Validating transactions
	void PerformRecieptValidation(GooglePurchase purchase)
	{
		// Runs when the coroutine ends: a refused or unanswered receipt is kept in
		// _listOfUnverifiedInApps so a later purchaseProduct call validates it again instead of
		// charging again. A valid receipt is tracked and reported as successful. Returns 0 only to
		// fit the Func signature.
		System.Func<BIManager.RECEIPT_VALIDATION_BAEVENT, int> onReceiptValidationOperationComplete = delegate(BIManager.RECEIPT_VALIDATION_BAEVENT receiptStatusSerwer) 
		{
			Singleton.BIManager.LogEvent(receiptStatusSerwer, "IAP", purchase.productId);     			

			if(receiptStatusSerwer == BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_NOT_VALID)
			{
				AddUnique (purchase, _listOfUnverifiedInApps);
				// transaction invalid				
				purchaseNotAuthorized(BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_NOT_VALID.ToString());
			}
			else if(receiptStatusSerwer != BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_VALID)
			{
				//transaction validation error occured, mark this purchase as "failed" and check the receipt again on the next launch
				AddUnique (purchase, _listOfUnverifiedInApps);
                purchaseNotAuthorized(BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_VALIDATION_ERROR.ToString());
			}
			else
			{
				// Removal is by product id, so every entry for this product is dropped, not just
				// this object.
				RemoveUnique (purchase, _listOfUnverifiedInApps);

				TrackerHelper(purchase);
				purchaseSuccessful(purchase.productId, purchase.originalJson);  				
			}
			return 0;
		};

		// Three local checks run before any server call: a null purchase, a missing receipt and a
		// package name rejected by Usefull.Receipt each end in purchaseNotAuthorized with a
		// distinct reason, and none is added to the retry list.
		if(purchase == null)
		{
			Singleton.BIManager.LogEvent(BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_TRANSCATION_ERROR, "IAP", "UNKNOWN");			
			purchaseNotAuthorized(BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_TRANSCATION_ERROR.ToString());
		}
		else if(string.IsNullOrEmpty(purchase.originalJson))
		{
			// no receipt
			Singleton.BIManager.LogEvent(BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_ERROR, "IAP", "UNKNOWN");			
			purchaseNotAuthorized(BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_ERROR.ToString());
		}
		else
		{
			// local BID validation
			Usefull.Receipt.RECEIPT_BID_STATUS packageNameStatus = Usefull.Receipt.IsReceiptBIDValid(purchase.packageName);			
			if(packageNameStatus == Usefull.Receipt.RECEIPT_BID_STATUS.BID_NOT_VALID)
			{
				Singleton.BIManager.LogEvent(BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_NOT_VALID_LOCAL, "IAP", purchase.productId);
				purchaseNotAuthorized(BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_NOT_VALID_LOCAL.ToString());
				return;
			}
			
			// The coroutine is hosted by Singleton.Instance; its result arrives later through the
			// delegate above.
			Singleton.Instance.StartCoroutine(ValidateInAppReceiptCoroutine(purchase, onReceiptValidationOperationComplete));
		}
	}

	/// <summary>
	/// Posts the receipt up to three times, one request at a time, stopping as soon as the server
	/// answers valid or not valid. Each start waits 35 frames times the attempt number after the
	/// previous reply: attempt 0 goes at once, attempt 1 after 35 frames, attempt 2 after 70. After
	/// three errors the result stays RECEIPT_VALIDATION_ERROR, and finishDelegate is called at the
	/// end in every case.
	/// </summary>
	IEnumerator ValidateInAppReceiptCoroutine(GooglePurchase transaction, System.Func<BIManager.RECEIPT_VALIDATION_BAEVENT, int> finishDelegate)
	{
		const int RECEIPT_VALIDATION_FAILSAFE = 3;
		int attemptStarted = 0;
		int attemptFinished = 0;
		// Starting at the error value keeps the loop running until a server reply replaces it.
		BIManager.RECEIPT_VALIDATION_BAEVENT attemptResult = BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_VALIDATION_ERROR; 
		
		// Both server callbacks only record the outcome and count the finished attempt; the loop
		// reads these values on later frames.
		ServerRequestComplete OnRecieptValidationOperationSuccessful = delegate (ServerRequest receiptValidationSuccesful)
		{
			IAPData validationResult = receiptValidationSuccesful.GetData<IAPData>();
			if(validationResult.valid)
			{
				attemptResult = BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_VALID;
			}
			else
			{
				attemptResult = BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_NOT_VALID;
			}			
			attemptFinished++;
		};

		ServerRequestError OnRecieptValidationOperationFailed = delegate(ErrorDataJSON errorJson) 
		{						
			attemptResult = BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_VALIDATION_ERROR;
			attemptFinished++;		
		};
	
		// Sends a POST containing transaction receipt and signature to get validated by the server.
		Hashtable recieptToValidate = new Hashtable();
		// The receipt JSON is sent Base64-encoded from its UTF-8 bytes, with the store signature
		// beside it unchanged.
		recieptToValidate.Add("data", Convert.ToBase64String(Encoding.UTF8.GetBytes(transaction.originalJson)));
		recieptToValidate.Add("signature", transaction.signature);
		string jsonValidationData = Json.Serialize(recieptToValidate);
		DebugUtils.Log("prepared validation string: " + jsonValidationData);

		while(attemptFinished < RECEIPT_VALIDATION_FAILSAFE && attemptResult == BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_VALIDATION_ERROR)
		{		
			// Equal counts mean no request is in flight, so a new one may start; otherwise the
			// loop waits a frame for the reply.
			if(attemptStarted == attemptFinished)
			{
				int attempTimeStamp = Time.frameCount;
				
				// wait until X (max is RECEIPT_VALIDATION_FAILSAFE) frames to retry 
				while(Time.frameCount < attempTimeStamp + (attemptStarted * 35))
				{
					yield return new WaitForEndOfFrame();	
				}
				DebugUtils.Log(" validation attempt: " + attemptStarted );

				// Incremented before posting, so the counts differ until a reply arrives.
				attemptStarted++;
				ServerApi.PostIAPVerify(recieptToValidate, OnRecieptValidationOperationSuccessful, OnRecieptValidationOperationFailed);
			}
			else
			{
				yield return new WaitForEndOfFrame();	
			}
		}	
		// call validation completed with RECEIPT_VALID || RECEIPT_NOT_VALID || RECEIPT_VALIDATION_ERROR
		finishDelegate(attemptResult);
	}
	
	// INTERNAL
	void ProcessExistingGooglePurchases(List<GooglePurchase> purchaseList)
	{
		// Sorts purchases the store reports as owned into the two pending lists by product type;
		// an id already listed is skipped, and nothing is removed here.
		for( int x = 0; x < purchaseList.Count; x++ )
		{
			if(Singleton.DataViewer.EconomyData.IsThisInAppConsumable(purchaseList[x].productId))
			{
				AddUnique(purchaseList[x], _listOfUnconsumedConsumables);
			}
			else
			{
				AddUnique(purchaseList[x], _listOfUnverifiedInApps);
			}
		}
	}	
	
	GooglePurchase FindUnconsumedConsumable(string productId)
	{
		int index = FindProductIndexOnList(productId, _listOfUnconsumedConsumables);
		if (index != -1)
			return _listOfUnconsumedConsumables[index];
		
		// other wise not found
		return null;
	}
	
	GooglePurchase FindUnverifiedInApp(string productId)
	{
		int index = FindProductIndexOnList(productId, _listOfUnverifiedInApps);
		if (index != -1) 
			return _listOfUnverifiedInApps[index];
		
		// other wise not found
		return null;
	}
	
	/// <summary>
	/// Linear search by product id that returns the first matching index, or -1.
	/// </summary>
	int FindProductIndexOnList(string productId, List<GooglePurchase> purchasesList)
	{
		for (int i = 0; i < purchasesList.Count; i++) 
		{
			if (purchasesList[i].productId == productId) 
			{
				return i; 
			}
		}
		
		// we didn't find the item
		return -1;
	}
	
	/// <summary>
	/// Adds at most one entry per product id; a purchase whose id is already listed is ignored, and
	/// the earlier object is kept.
	/// </summary>
	void AddUnique(GooglePurchase purchase, List<GooglePurchase> list)
	{
		int index = FindProductIndexOnList(purchase.productId, list);
		if (index == -1) // add to list
		{			
			list.Add(purchase);
		} 
	}
	
	void RemoveUnique(GooglePurchase purchase, List<GooglePurchase> list)
	{
		RemoveUnique (purchase.productId, list);
	}
	
	void RemoveUnique(string productId, List<GooglePurchase> list)
	{	
		int index = FindProductIndexOnList(productId, list);
		// Repeats the search until no entry with the id remains, so all matches are removed, not
		// only the first.
		while (index != -1)
		{
			list.RemoveAt(index);
			index = FindProductIndexOnList(productId, list);
		}	
	}	

	/// <summary>
	/// Drops pending entries from both lists without consuming or validating them; the store itself
	/// is not called.
	/// </summary>
	public override void CancelUnfinishedTransactionForProduct(string productId)
	{
		// remove all transactions related to productIdentifier		
		if (HasAnUnfinishedTransactionForProduct (productId) == false)
			return;

		RemoveUnique (productId, _listOfUnconsumedConsumables);
		RemoveUnique (productId, _listOfUnverifiedInApps);
	}

	/// <summary>
	/// True when the id is pending in either list, that is, when purchaseProduct would resume work
	/// instead of starting a new purchase.
	/// </summary>
	public override bool HasAnUnfinishedTransactionForProduct( string productIdentifier )
	{
		if (FindUnconsumedConsumable(productIdentifier) != null)
			return true;

		if (FindUnverifiedInApp(productIdentifier) != null)
			return true;

		return false;
	}

	public override bool IsIAPModuleInstalled ()
	{
		// This platform always reports the module as present.
		return true;
	}
}
