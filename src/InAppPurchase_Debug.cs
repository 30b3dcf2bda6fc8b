/*
 * Simulates a store so purchases and restores can run without a real one. purchaseProduct and
 * restoreCompletedTransactions each start a coroutine on Singleton.Instance that waits a random
 * number of frames. The coroutine then picks a random outcome and reports it through the base
 * class helpers, so listeners receive the same events a real store would raise. Initialize sets an
 * empty product list, and requestProductData replaces it with locally built entries that all carry
 * one fixed price.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

using static DataManager;

using static Usefull;


/// <summary>
/// IInAppPurchaseInterface implementation to debug mode purpose
/// </summary>
public class InAppPurchase_Debug : InAppPurchaseInterface {
	
	public InAppPurchase_Debug() {
	}
	
	public override void Initialize() { 
		Products = new List<IAPProduct>();
		
	}
    public override bool canMakePayments()
    {
        return true;
    }

    public override void purchaseProduct( string productIdentifier, int quantity )
    {
        // Returns at once, and the result arrives frames later; quantity is ignored, and each call
        // starts its own coroutine, so overlapping purchases finish in random order.
        Singleton.Instance.StartCoroutine(PurchaseResponseDelayCoroutine(productIdentifier));
    }

    public System.Collections.IEnumerator PurchaseResponseDelayCoroutine(string productIdentifier)
    {
        const int maxFramesDelay = 90;
        const int minFramesDelay = 3;

        // The delay is drawn from the 3..90 bounds passed to MathUtils.Random.Range, and one frame
        // is consumed per loop pass below.
        int framesDelay = MathUtils.Random.Range(minFramesDelay, maxFramesDelay);

        while (framesDelay > 0)
        {
            framesDelay -= 1;
            yield return new WaitForEndOfFrame();
        }

        // The transaction object only carries the product id into purchaseSuccessful.
        StoreKitTransaction transaction = new StoreKitTransaction();
        transaction.productIdentifier = productIdentifier;

        // Outcome bands: below 70 success, 70–74 cancel, 75–79 server-invalid, 80–84
        // local-invalid, 85–89 transaction error, 90–94 RECEIPT_ERROR, and all higher values plain
        // failure.
        int random = MathUtils.Random.Range(0, 100);

        if (random < 70)
        {
            // The receipt passed here is an empty string, not null.
            purchaseSuccessful(transaction.productIdentifier, string.Empty);
            
            //hack to add money after succesful purchase
            List<PriceBonusData> inPurchasesDataList = Singleton.DataManager.BalconomyManager.Viewer.GetAllInAppsFromBalconomy();
            for (int j = 0; j < inPurchasesDataList.Count; j++)
            {
                if (inPurchasesDataList[j].InAppID == productIdentifier)
                {

                    // Only the first balconomy entry whose InAppID matches is used, and its Value
                    // is sent; an unknown id sends nothing.
                    Usefull.Request.PostDebugAddGems(inPurchasesDataList[j].Value);
                    break;
                }
            }
                
            
        }
        else if (random < 75)
        {
            purchaseCancelled("Random generated error - cancelled");
        }
        else if (random < 80)
        {
            purchaseNotAuthorized(BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_NOT_VALID.ToString());
        }
        else if (random < 85)
        {
            purchaseNotAuthorized(BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_NOT_VALID_LOCAL.ToString());
        }
        else if (random < 90)
        {
            purchaseNotAuthorized(BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_TRANSCATION_ERROR.ToString());
        }
        else if (random < 95)
        {
            // RECEIPT_ERROR is not among the names purchaseNotAuthorized compares, so it ends in
            // its final branch as NOT_AUTHORIZED_RECEIPT.
            purchaseNotAuthorized(BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_ERROR.ToString());
        }
        else
        {
            purchaseFailed("Random generated error - failed");
        }
    }

	public override void requestProductData( string[] productIdentifiers) 
	{
		List<IAPProduct> products = new List<IAPProduct>();
		
		foreach( string product in productIdentifiers )
		{
			// No failure path exists here, so OnRequestProductDataFailed is never raised by this
			// class.
			products.Add( new IAPProduct( product, GetProductPrice( product ) ) );
		}
		
		SetProductList (products);
	}
	
	public override void restoreCompletedTransactions()
	{
        Singleton.Instance.StartCoroutine(RestoreResponseDelayCoroutine());
	}

    public System.Collections.IEnumerator RestoreResponseDelayCoroutine()
    {
        const int maxFramesDelay = 90;
        const int minFramesDelay = 3;

        int framesDelay = MathUtils.Random.Range(minFramesDelay, maxFramesDelay);

        while (framesDelay > 0)
        {
            framesDelay -= 1;
            yield return new WaitForEndOfFrame();
        }

		int random = MathUtils.Random.Range(0, 100);
		
		 if ( random < 80 )
        {
			// A fixed list of five ids, independent of what was requested or bought earlier.
			string[] p31ids =  {"ReviveInstant","XPUltimate","removeAds_A","removeAds_B","removeAds_C"};
		
			for (  int i = 0 ; i < p31ids.Length;i++)
				purchaseSuccessful(p31ids[i], string.Empty);
			
            restoreTransactionsFinished();
        }
        else
        {
            // The base class drops this text and reports only false.
            restoreTransactionsFailed("Magic Error");
        }	
    }
	
	private string GetProductPrice( string productUID ) {
        return "1.99 PLN";
	}
	
	
	public override bool IsIAPModuleInstalled()
	{
		return true;
	}
}
