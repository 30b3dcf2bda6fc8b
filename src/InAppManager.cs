using System.Collections.Generic;

using static DataManager;


//In_App purchase manager
public class InAppManager
{
	private InAppPurchaseInterface _purchaseImplementation;

    //definition of event handlers
    public event InAppRestoreHandler OnInAppRestore    = delegate { };
    public event InAppPurchaseInterface.InAppPurchaseHandler OnInAppPurchase   = delegate { };

	
	public InAppManager()
	{
        // purchase mode logic settings
        _purchaseImplementation = new InAppPurchase_GoogleIAB();

		// subscribe to events
		_purchaseImplementation.RegisterToCallbacks();
		
		// restore logic subscriptions
		_purchaseImplementation.OnInAppRestore += OnInAppRestoreEvent;
		
		// validation error subscriptions
		_purchaseImplementation.OnRequestProductDataFailed +=OnRequestProductDataFailed;
	}

	public InAppPurchaseInterface PurchaseInterface{get{return _purchaseImplementation;}}

	// checking this value we can prevent doubled rewards of restoring logic with other rewarding logic
	public bool Restoring {get;private set;}

	/// <summary>
	/// Runs on the finalizer thread at an undefined time, so listeners stay subscribed until the
	/// garbage collector collects this instance.
	/// </summary>
	~InAppManager()
	{
		// restore logic unsubscrition
		_purchaseImplementation.OnInAppRestore -= OnInAppRestoreEvent;

		// validation error unsubscription
		_purchaseImplementation.OnRequestProductDataFailed -=OnRequestProductDataFailed;

		_purchaseImplementation.UnregisterToCallbacks();
	}
	
	//initialisation
	public void Initialize()
    {
        Restoring = false;

		// initalizing connection to GooglePlay
		_purchaseImplementation.Initialize();
        // Product data is requested again every time the balconomy data changes, so the store list
        // follows the current in-app catalogue.
        Singleton.DataManager.BalconomyManager.OnBalconomyDataChange += RequestProductData;

        // add purchase events
        _purchaseImplementation.OnInAppPurchase += OnImplementationInAppPurchase;
	}
	
	//product data not recived event
	private void OnRequestProductDataFailed(string result)
    {
    }

	//RequestProductData
    public void RequestProductData(BalconomyDataManager.BalconomyData balconomy)
    {
		List<string> productIds = new List<string>();

		foreach (PriceBonusData pbd in Singleton.DataManager.BalconomyManager.Viewer.GetAllInAppsFromBalconomy() ){
			productIds.Add(pbd.InAppID);
		}

		_purchaseImplementation.requestProductData(productIds.ToArray());

	}

	//RestorePurchases
    public void RestorePurchases()
    {
        // Set before the store call so that purchase callbacks raised during the restore are
        // recognised as restore results.
        Restoring = true;
        PurchaseInterface.restoreCompletedTransactions();
    }

	//restore end event
	private void OnInAppRestoreEvent(bool result){
		// Listeners run while Restoring is still true, so reward code they trigger can still see
		// that a restore is in progress; clear it only after raising the event.
		OnInAppRestore(result);
		Restoring = false;
	}
	
	// its InAppManager event to watch over incomming information on valid process via product implementation 
	// and data information about state of In_App completion !
	private void OnImplementationInAppPurchase(InAppPurchaseInterface.InAppPurchaseDesc inAppPurchaseDesc)
	{
		// Only a successful state reaches the BI and permanent-item logic; every other state skips
		// them.
		if (inAppPurchaseDesc.InAppPurchaseState == InAppPurchaseInterface.InAppPurchaseStateEnum.SUCCESFULL)
		{	 
			// BI logic for the purchase
			InAppBILogic(inAppPurchaseDesc.InAppPurchaseID);
			// logic for pernament scale
            PernamentInAppLogic(inAppPurchaseDesc.InAppPurchaseID);
		}

		// The profile is pushed for every purchase result, including failed and cancelled ones,
		// and before listeners are notified.
		Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();

		// Raised after the reward and save steps, so listeners see the profile already updated.
		OnInAppPurchase(inAppPurchaseDesc);
	}
	
	//BI in app logic function - skipped while restoring
	private void InAppBILogic(string uid)
	{
		if(Restoring){
            return;
        }
	}

	// return store price of the in app, if known
	public string GetInAppFormattedPrice( PriceBonusData pbd) {
		
		if (Singleton.DataViewer.EconomyData.IsThisInAppPriceData(pbd)){ 
			
			if( _purchaseImplementation.Products == null ) {
				// An empty string means the store product list has not arrived yet.
				return string.Empty;
			}

			foreach( Prime31.IAPProduct product in _purchaseImplementation.Products ) {
				
				if( product.productId == pbd.InAppID ) {
					return product.price;
				}
			}
	
		}
		
		// Fallback for items without in-app price data; a known in-app with no matching store
		// product ends the loop and also returns this.
		return "PRICEBTN1";
	}
	
	//Pernament in app logic
	public void PernamentInAppLogic(PriceBonusData pbd)
    {
		// A null item is ignored; otherwise the item's Name, not its InAppID, is passed on as the
		// UID.
		if ( pbd == null )
            return;

        PernamentInAppLogic(pbd.Name);
    }

	public void PernamentInAppLogic(string inAppUID)
    {
	}

	/// <summary>
	/// Determines whether this instance has an unfinished transaction for product.
	/// </summary>
	/// <returns> <c>true</c> if this instance has an unfinished transaction for product the specified pbd; otherwise, <c>false</c>.</returns>
	/// <param name="pbd">Pbd.</param>
	public bool HasAnUnfinishedTransactionForProduct(PriceBonusData pbd) {
		if ( pbd == null )
			return false;
		
		// An item with no store id cannot have a pending store transaction.
		if ( string.IsNullOrEmpty(pbd.InAppID) )
			return false;
		
		return _purchaseImplementation.HasAnUnfinishedTransactionForProduct(pbd.InAppID);
	}

	//InAppRestore handler definition
	public delegate void InAppRestoreHandler(bool status);
}
