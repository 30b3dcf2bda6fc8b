/*
 * Base store layer that platform classes extend: its public virtual methods are defaults (mostly
 * no-ops) that a subclass overrides, and its protected helpers are what a subclass calls when the
 * store answers, turning each answer into one of three events. Purchase results reach listeners as
 * an InAppPurchaseDesc holding product id, state and optional receipt. Restore results arrive as a
 * bool, and product-data failures as a string. Each event starts with an empty delegate, so
 * raising it needs no null check even with no subscribers.
 */
using System.Collections.Generic;
using Prime31;

public class InAppPurchaseInterface
{
	// events declarations
	public event InAppPurchaseHandler OnInAppPurchase  = delegate { }; 
	public event InAppRestoreHandler  OnInAppRestore   = delegate { };
	public event RequestProductDataFailedHandler OnRequestProductDataFailed = delegate { };

	/// <summary>
	/// Stays null until a subclass calls SetProductList, because the setter is protected;
	/// InAppManager.GetInAppFormattedPrice checks for that null before searching.
	/// </summary>
	public List<IAPProduct> Products{get;protected set;}

	public virtual void Initialize() { }
	
	public virtual bool canMakePayments()
	{
		// Default lets payments proceed; a subclass overrides this to report a store that refuses
		// them.
		return true;
	}
	
	public virtual void requestProductData(string[] productIdentifiers)
	{ }
	
	// product validation error function
	protected virtual void requestProductDataFailedEvent(string result)
	{
        OnRequestProductDataFailed(result);
	}
	
	//StoreKit
	public virtual void InitializeStore()
	{ }
	
	public virtual void purchaseProduct(string productIdentifier, int quantity)
	{}
	
	public virtual void restoreCompletedTransactions()
	{}
	
	public virtual void RegisterToCallbacks()
	{}

	public virtual void UnregisterToCallbacks(){ }
	
	//set products to sell function 
	protected virtual void SetProductList(List<IAPProduct> productList) 
	{
        Products = productList;
    }


    protected virtual void purchaseFailed(string error)
    {
        // Failure and cancel carry a null product id, so a listener cannot tell which product the
        // result belongs to.
        OnInAppPurchase(new InAppPurchaseDesc(null, InAppPurchaseStateEnum.FAILED));
    }

    protected virtual void purchaseCancelled(string error)
    {
        OnInAppPurchase(new InAppPurchaseDesc(null, InAppPurchaseStateEnum.CANCELED));
    }

    protected virtual void purchaseSuccessful(string productID, string transactionReceipt)
    {
        // Only the success path carries a product id and a receipt.
        OnInAppPurchase(new InAppPurchaseDesc(productID, InAppPurchaseStateEnum.SUCCESFULL, transactionReceipt));
    }

    protected virtual void purchaseNotAuthorized(string error)
    {
        // The error text is compared by exact, case-sensitive string equality with the names of
        // the RECEIPT_VALIDATION_BAEVENT values. Any other string, null included, falls through to
        // NOT_AUTHORIZED_RECEIPT; for example RECEIPT_VALIDATION_ERROR becomes
        // NOT_AUTHORIZED_SERVER_VALIDATION_ERROR, while an unknown error becomes
        // NOT_AUTHORIZED_RECEIPT.
        if (error == BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_NOT_VALID_LOCAL.ToString())
        {
            OnInAppPurchase(new InAppPurchaseDesc(null, InAppPurchaseStateEnum.NOT_AUTHORIZED_LOCAL));
        }
        else if (error == BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_NOT_VALID.ToString())
        {
            OnInAppPurchase(new InAppPurchaseDesc(null, InAppPurchaseStateEnum.NOT_AUTHORIZED_SERWER));
        }
        else if (error == BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_TRANSCATION_ERROR.ToString())
        {
            OnInAppPurchase(new InAppPurchaseDesc(null, InAppPurchaseStateEnum.NOT_AUTHORIZED_TRANSACTION));
        }
        else if (error == BIManager.RECEIPT_VALIDATION_BAEVENT.RECEIPT_VALIDATION_ERROR.ToString())
        {
            OnInAppPurchase(new InAppPurchaseDesc(null, InAppPurchaseStateEnum.NOT_AUTHORIZED_SERVER_VALIDATION_ERROR));
        }
        else
        {
            OnInAppPurchase(new InAppPurchaseDesc(null, InAppPurchaseStateEnum.NOT_AUTHORIZED_RECEIPT));
        }
    }

    //restore 
    protected virtual void restoreTransactionsFailed(string error)
    {
        // The error text is dropped; listeners receive only false.
        OnInAppRestore(false);
    }

    //restore 
    protected virtual void restoreTransactionsFinished()
    {
        OnInAppRestore(true);
    }

    public virtual bool HasAnUnfinishedTransactionForProduct(string productIdentifier)
    {
        // Default reports no pending transaction, so
        // InAppManager.HasAnUnfinishedTransactionForProduct returns false unless a subclass
        // overrides this.
        return false;
    }

    public virtual void CancelUnfinishedTransactionForProduct(string productIdentifier)
    { }

    public class InAppPurchaseDesc
    {
        /// <summary>
        /// The receipt is optional and stays null for every state except the success built in
        /// purchaseSuccessful.
        /// </summary>
        public InAppPurchaseDesc(string UID, InAppPurchaseStateEnum state, string receipt = null)
        {
            InAppPurchaseID = UID;
            InAppPurchaseState = state;
            Base64EncodedTransactionReceipt = receipt;
        }

        public string InAppPurchaseID { get; private set; }
        public string Base64EncodedTransactionReceipt { get; private set; }
        public InAppPurchaseStateEnum InAppPurchaseState { get;private set; }
    }

    /// <summary>
    /// Values are numbered by position, so reordering or inserting members changes any stored or
    /// compared numeric value.
    /// </summary>
    public enum InAppPurchaseStateEnum
    { 
        FAILED,
        CANCELED,
        SUCCESFULL,
        NOT_AUTHORIZED_SERWER,
        NOT_AUTHORIZED_LOCAL,
        NOT_AUTHORIZED_RECEIPT,
        NOT_AUTHORIZED_TRANSACTION,
        NOT_AUTHORIZED_SERVER_VALIDATION_ERROR
    }
    
    //InAppPurchase handler definition
    public delegate void InAppPurchaseHandler(InAppPurchaseDesc inAppPurchaseDesc);
    
    //InAppRestore handler definition
    public delegate void InAppRestoreHandler(bool result);
    public delegate void RequestProductDataFailedHandler(string result);

    public virtual bool IsIAPModuleInstalled()
    {
        // Default reports the module as absent; subclasses override this.
        return false;
    }

    public virtual void TryToInstallIAPModule() 
    { }
}
