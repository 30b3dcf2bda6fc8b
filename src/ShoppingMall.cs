/*
 * Handles every purchase of a PriceBonusData item, either through the platform store for real
 * money or by spending ruby, gold or mana through ResourceManager. Store purchases go
 * IDecideToBuyThisPreciousInApp, BuyInAppInternal, TryToBuyInApp, then
 * IDecideToBuyThisPreciousGemsInternal. That path shows a blocking curtain, registers a one-shot
 * handler on InAppManager.OnInAppPurchase, and starts the store purchase only after a server
 * health check succeeds. The store answer reaches HandleStoreKitResponse, which credits the goods,
 * logs them and raises OnBuyOperationComplete. Currency purchases run synchronously in
 * IDecideToBuyThisPreciousPriceBonusData: check funds, deduct the price, credit the value, raise
 * the event, then track and log. Returns refund a fraction of the price.
 */
using Prime31;
using UnityEngine;

public class ShoppingMall
{
// Delegates  
    public delegate void BuyOperationCompleteDelegate(bool success, string inAppUID);
// Events 
    public event BuyOperationCompleteDelegate OnBuyOperationComplete = delegate {};
// Variables 
    private bool _isBuyOperationInProgress = false;    
	public bool DidYouBuySomethingFromInnAppTab = false;
// Statics 
    static ServerRequestError _errorHandlingDelegate;
    static BuyOperationCompleteDelegate _buyOperationCompleteCallback;
    
    
    /// <summary>
    /// Pairs the item being bought with the kind of store product, and type selects the branch
    /// taken both when the purchase starts and when the goods are redeemed.
    /// </summary>
    private class InAppParameter
    {
        public enum InAppType
        {
            GEMS,
        }
        
        public PriceBonusData   priceBonusData;
        public InAppType        type;        
    }

//buyThisPreciousGems.. 
    public void IDecideToBuyThisPreciousInApp(PriceBonusData inAppPBD)
    {
        InAppParameter param = new InAppParameter();
        param.priceBonusData = inAppPBD;
        param.type = InAppParameter.InAppType.GEMS;
        // The call goes through the Singleton.ShoppingMall instance rather than this, so the
        // in-progress flag that is checked belongs to that shared instance.
        Singleton.ShoppingMall.BuyInAppInternal(param);        
    }
    
    private void IDecideToBuyThisPreciousGemsInternal(PriceBonusData inAppPBD)
    {
        // An empty product id or disabled payments stops here, before any server request is made.
        if(string.IsNullOrEmpty(inAppPBD.InAppID)) return;
        if(!Singleton.InAppManager.PurchaseInterface.canMakePayments()) return;
                
        // The store purchase of one unit starts only once the health check completes, and its
        // outcome comes back later through the OnInAppPurchase handler registered in
        // TryToBuyInApp.
        ServerRequestComplete onRequestComplete = (ServerRequest srequest) => 
        {
            Singleton.InAppManager.PurchaseInterface.purchaseProduct(inAppPBD.InAppID,1);       
        };
        // A failed health check only logs a warning, and the store purchase is never started.
        ServerRequestError onRequestError = (ErrorDataJSON errorData) => 
        {
            DebugUtils.LogWarning("InApp Purchase: server health check error");
        };
        
        Usefull.Request.GetServerHealthCheck(onRequestComplete,onRequestError);
    }//---------------------------------------------------
        
    /// <summary>
    /// The flag is cleared before the event is raised, so a subscriber that starts another store
    /// purchase from its handler is not rejected by the guard in BuyInAppInternal.
    /// </summary>
    private void CallOnBuyOperationComplete(bool result, InAppParameter parameter)
    {
        _isBuyOperationInProgress = false;
        OnBuyOperationComplete(result,parameter.priceBonusData.UID);
    }    
    
    private void BuyInAppInternal(InAppParameter parameter)
    {
        // Re-entry guard: a second request while one store purchase is pending returns at once and
        // raises no event.
        if(_isBuyOperationInProgress) return;
        _isBuyOperationInProgress = true;
                
        TryToBuyInApp(parameter);
    }
    
    private void TryToBuyInApp(InAppParameter parameter)
    {
        // The curtain blocks input while the store flow runs, and the handler below hides it when
        // the store answers.
        Usefull.ShortCalls.ShowCurtain(BlockCurtain.ECurtainType.SHOPPING_MALL_TRY_TO_BUY_IN_APP);
        if(Singleton.InAppManager.PurchaseInterface.canMakePayments())
        {
            // Register handler to storeKitInterface            
            InAppPurchaseInterface.InAppPurchaseHandler OnInAppPurchaseEnd = null;
            // The handler variable is declared null first so the lambda can refer to itself and
            // unsubscribe on its first call, which makes each subscription handle exactly one
            // store response.
            OnInAppPurchaseEnd = (InAppPurchaseInterface.InAppPurchaseDesc inAppPurchaseDesc) => 
            {
                // Remove handler from storeKitInterface
                Singleton.InAppManager.OnInAppPurchase -= OnInAppPurchaseEnd;
                
                // Block close after return from shops, because we need to get response from store
                Usefull.ShortCalls.HideCurtain(BlockCurtain.ECurtainType.SHOPPING_MALL_TRY_TO_BUY_IN_APP);
                
                // Handle response
	            HandleStoreKitResponse(parameter,inAppPurchaseDesc);
            };
            // The handler is subscribed before the purchase starts so that a store response
            // arriving quickly cannot be missed.
            Singleton.InAppManager.OnInAppPurchase += OnInAppPurchaseEnd;
            
            switch(parameter.type)
            {
            case InAppParameter.InAppType.GEMS:
                IDecideToBuyThisPreciousGemsInternal( parameter.priceBonusData );
                break;
            }
        }
        else
        {
            HandleDisabledPayments(parameter);
        }        
    }    
    //---------------------------------------------------
    private void HandleDisabledPayments(InAppParameter parameter)
    {
        // Failure is reported first, which clears the in-progress flag, and only then does the
        // scene change. A missing IAP module leads to the restart scene, while an installed module
        // has its store reinitialised and the player sent to the main scene.
        CallOnBuyOperationComplete(false,parameter);
        
        if(!Singleton.InAppManager.PurchaseInterface.IsIAPModuleInstalled())
        {
            Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_RESTART);
        }
        else
        {
            Singleton.InAppManager.PurchaseInterface.InitializeStore();
            Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN);
        }
    }
    
    /// <summary>
    /// Dispatches on the store's purchase state. Success credits the goods, and each failure kind
    /// picks its own message popup before reporting false through CallOnBuyOperationComplete.
    /// </summary>
    private void HandleStoreKitResponse(InAppParameter parameter, InAppPurchaseInterface.InAppPurchaseDesc inAppPurchaseDesc)
    {
        if(inAppPurchaseDesc.InAppPurchaseState == InAppPurchaseInterface.InAppPurchaseStateEnum.SUCCESFULL)
        {
            // The goods are credited before the price lookup and logging, so a missing store
            // product never prevents the player from receiving the goods.
            RedeemThisItemBecauseWeChargedUser(parameter);
            
            // Looks up the store product by InAppID so the price and currency code can be written
            // into Desc, which LogPurchase then reports as PRICE for gem purchases. For example,
            // an unformatted price of 4.99 with code USD gives 4.99USD. When no product matches,
            // Desc keeps its previous value.
            IAPProduct iAPProduct = Singleton.InAppManager.PurchaseInterface.Products.Find(x => x.productId == parameter.priceBonusData.InAppID);
            if(iAPProduct != null)
            {                
                parameter.priceBonusData.Desc = iAPProduct.unformattedPrice + iAPProduct.currencyCode;
            }
            
            LogPurchase(parameter.priceBonusData);
            CallOnBuyOperationComplete(true,parameter);
        }
        else if(inAppPurchaseDesc.InAppPurchaseState == InAppPurchaseInterface.InAppPurchaseStateEnum.FAILED)
        {
            
            // The failure popup is shown only when a popup manager exists, but failure is reported
            // on either branch.
            if(Singleton.GuiManager.Popups != null)
            {
                Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.MESSAGE_POPUP,new MessagePopup.MessageParams(
                    MessagePopup.EMenuMassage.MESSAGE_IN_APP_PURCHASE_FAILED, MessagePopup.EMessegeType.__MESSAGE_TYPE_COUNT
                    ,string.Empty,string.Empty,0.2f),false);
                CallOnBuyOperationComplete(false,parameter);
            }
            else 
            {
                CallOnBuyOperationComplete(false,parameter);
            }
        }
        else if(inAppPurchaseDesc.InAppPurchaseState == InAppPurchaseInterface.InAppPurchaseStateEnum.NOT_AUTHORIZED_SERWER)
        {
            // The server, local, transaction and receipt authorisation failures each show their
            // own message text and then report failure.
            Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.MESSAGE_POPUP,new MessagePopup.MessageParams(
                    MessagePopup.EMenuMassage.MESSAGE_STORE_AUTORIZE_ERROR, MessagePopup.EMessegeType.__MESSAGE_TYPE_COUNT
                    ,string.Empty,string.Empty,0.2f),false);
            CallOnBuyOperationComplete(false,parameter);
        }
		else if(inAppPurchaseDesc.InAppPurchaseState == InAppPurchaseInterface.InAppPurchaseStateEnum.NOT_AUTHORIZED_LOCAL)
        {
            Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.MESSAGE_POPUP,new MessagePopup.MessageParams(
                    MessagePopup.EMenuMassage.MESSAGE_STORE_AUTORIZE_ERROR_LOCAL, MessagePopup.EMessegeType.__MESSAGE_TYPE_COUNT
                    ,string.Empty,string.Empty,0.2f),false);
            CallOnBuyOperationComplete(false,parameter);
        }
        else if(inAppPurchaseDesc.InAppPurchaseState == InAppPurchaseInterface.InAppPurchaseStateEnum.NOT_AUTHORIZED_TRANSACTION)
        {
            Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.MESSAGE_POPUP,new MessagePopup.MessageParams(
                    MessagePopup.EMenuMassage.MESSAGE_STORE_AUTORIZE_ERROR_TRANSACTION, MessagePopup.EMessegeType.__MESSAGE_TYPE_COUNT
                    ,string.Empty,string.Empty,0.2f),false);
            CallOnBuyOperationComplete(false,parameter);
        }
        else if(inAppPurchaseDesc.InAppPurchaseState == InAppPurchaseInterface.InAppPurchaseStateEnum.NOT_AUTHORIZED_RECEIPT)
        {
            Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.MESSAGE_POPUP,new MessagePopup.MessageParams(
                    MessagePopup.EMenuMassage.MESSAGE_STORE_AUTORIZE_ERROR_RECEIPT, MessagePopup.EMessegeType.__MESSAGE_TYPE_COUNT
                    ,string.Empty,string.Empty,0.2f),false);
            CallOnBuyOperationComplete(false,parameter);
        }
		else if(inAppPurchaseDesc.InAppPurchaseState == InAppPurchaseInterface.InAppPurchaseStateEnum.CANCELED)
        {
            // A cancelled purchase reports failure without any popup.
            CallOnBuyOperationComplete(false,parameter);
        }
		else if(inAppPurchaseDesc.InAppPurchaseState == InAppPurchaseInterface.InAppPurchaseStateEnum.NOT_AUTHORIZED_SERVER_VALIDATION_ERROR)
		{
			// A server validation error asks the player whether to retry when popups are
			// available.
			if(Singleton.GuiManager.Popups != null)
			{
	            Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.MESSAGE_POPUP,new MessagePopup.MessageParams(
	                MessagePopup.EMenuMassage.MESSAGE_RETRY_INAPP_PURCHASE_QUESTION, MessagePopup.EMessegeType.__MESSAGE_TYPE_COUNT
	                    ,string.Empty,string.Empty,0.2f),false);
			}
			else
			{
				CallOnBuyOperationComplete(false,parameter);
			}
		}

    }
    
    /// <summary>
    /// Credits what was paid for in the store; GEMS is the only type, and it redeems the item's
    /// Value through RedeemThisPreciousStuff.
    /// </summary>
    private void RedeemThisItemBecauseWeChargedUser(InAppParameter param)
    {
        switch(param.type)
        {
        case InAppParameter.InAppType.GEMS:
            RedeemThisPreciousStuff(param.priceBonusData);
            break;
        }
    }
    //---------------------------------------------------   
// Public Methods 
    public void Initialize()
    {
    }
    
    /// <summary>
    /// Compares the player's holdings with Price in ResourceTypeOfPrice. When showCantor is true
    /// and funds are short, it also shows a hint. Null items, and price types other than RUBY, GOLD
    /// and MANA, return false with no UI.
    /// </summary>
    public bool DoIHaveEnoughMoneyToBuyThisPreciousStuff(PriceBonusData purchaseWhichIWant, bool showCantor=true)
    {
        if(purchaseWhichIWant != null)
        {
            switch(purchaseWhichIWant.ResourceTypeOfPrice)
            {
            case PriceBonusData.ResourceType.RUBY:
                // Ruby is read from the profile viewer's hard currency value, not from
                // ResourceManager like gold and mana.
                if(Singleton.DataManager.ProfileManager.Viewer.GetHard() < purchaseWhichIWant.Price)
                {
                    if(showCantor)
                    {
                        Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MORERUBIES"),Color.red);
                    }
                    return false;
                }
                else return true;
            
            case PriceBonusData.ResourceType.GOLD:
                if(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.GOLD) < purchaseWhichIWant.Price)
                {   
                    if(showCantor)
                    {
                        // An exchange is offered only if storage could hold the full price,
                        // because otherwise buying the missing amount would still not make the
                        // item affordable.
                        if(Singleton.ShoppingMall.AreStoragesCapableOfHold(purchaseWhichIWant))
                        {
                            // The float shortfall is truncated to int. For example, a price of 500
                            // gold with 320 held gives 180, and the popup then proposes buying 180
                            // gold for the gem cost EconomyData returns for 180.
                            int goldToBuy = (int)Singleton.ShoppingMall.HowMuchMoreResourcesINeed(purchaseWhichIWant);
                            PriceBonusData sugestionPrice = new PriceBonusData(
                                            Singleton.DataViewer.EconomyData.GetExchangeRescourcesGemsCost(goldToBuy),
                                            "Buy Rersources",goldToBuy, PriceBonusData.ResourceType.GOLD);
                            Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.CANTOR_POPUP,new CantorPopup.CantorPopupParams(
                                    CantorPopup.CantorPopupMode.EXCHANGE,
                                    sugestionPrice, 0.2f),false);
                        }
                        else
                        {
                            Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MORESTORAGE"),Color.red);
                        }
                    }
                    return false;
                }
                else return true;
                
            case PriceBonusData.ResourceType.MANA:
                if(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.MANA) < purchaseWhichIWant.Price)
                {
                    if(showCantor)
                    {
                        if(Singleton.ShoppingMall.AreStoragesCapableOfHold(purchaseWhichIWant))
                        {
                            // Same exchange offer as the gold branch, with the shortfall measured
                            // in mana.
                            int manaToBuy = (int)Singleton.ShoppingMall.HowMuchMoreResourcesINeed(purchaseWhichIWant);
                            PriceBonusData sugestionPrice = new PriceBonusData(
                                            Singleton.DataViewer.EconomyData.GetExchangeRescourcesGemsCost(manaToBuy),
                                            "Buy Rersources",manaToBuy,PriceBonusData.ResourceType.MANA);
                            Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.CANTOR_POPUP,new CantorPopup.CantorPopupParams(
                                    CantorPopup.CantorPopupMode.EXCHANGE,
                                    sugestionPrice, 0.2f),false);
                        }
                        else
                        {
                            Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MORESTORAGE"),Color.red);
                        }
                    }
                    return false;
                }
                else return true;
            
            
            default:
                return false;
            }
        }
        return false;
    }
    
    
    
    /// <summary>
    /// Returns how much of the price resource is still missing, and 0 when there is already enough.
    /// For example, a price of 500 mana with 120 held returns 380. Ruby prices, other types and
    /// null items all return 0.
    /// </summary>
    public float HowMuchMoreResourcesINeed(PriceBonusData purchaseWhichIWant)
    {
        if(purchaseWhichIWant != null)
        {
            switch(purchaseWhichIWant.ResourceTypeOfPrice)
            {
            case PriceBonusData.ResourceType.GOLD:
                if(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.GOLD) < purchaseWhichIWant.Price)
                {   
                    return (purchaseWhichIWant.Price - Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.GOLD));
                }
                break;
                
            case PriceBonusData.ResourceType.MANA:
                if(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.MANA) < purchaseWhichIWant.Price)
                {
                    return (purchaseWhichIWant.Price - Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.MANA));
                }
                break;
            default:
                return 0;
            }
        }
        return 0;
    }
    
    /// <summary>
    /// Checks storage capacity against the whole price, not the shortfall. For example, a capacity
    /// of 1000 gold against a price of 1200 returns false, because even full storage could not pay.
    /// Ruby has no capacity check and always passes.
    /// </summary>
    public bool AreStoragesCapableOfHold(PriceBonusData purchaseWhichIWant)
    {
        if(purchaseWhichIWant != null)
        {
            switch(purchaseWhichIWant.ResourceTypeOfPrice)
            {
            case PriceBonusData.ResourceType.GOLD:
                if(Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.GOLD) >= purchaseWhichIWant.Price)
                {   
                    return true;
                }
                break;
                
            case PriceBonusData.ResourceType.MANA:
                if(Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.MANA) >= purchaseWhichIWant.Price)
                {
                    return true;
                }
                break;
                
            case PriceBonusData.ResourceType.RUBY:
                return true;
                
            default:
                return false;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Items with an InAppID go to the store flow and return true at once; that true only means the
    /// purchase was started, and the real outcome arrives later through OnBuyOperationComplete.
    /// Other items return false when null or unaffordable, with the affordability check showing its
    /// hints. Otherwise the price is deducted before the value is credited, and only then are the
    /// event, the transaction tracking and the log run.
    /// </summary>
    public bool IDecideToBuyThisPreciousPriceBonusData(PriceBonusData purchaseWhichIWant)
    {
        if(purchaseWhichIWant != null && !string.IsNullOrEmpty(purchaseWhichIWant.InAppID))
        {
            IDecideToBuyThisPreciousInApp(purchaseWhichIWant);
            return true;
        }
        if(purchaseWhichIWant == null)
            return false;
        if(!DoIHaveEnoughMoneyToBuyThisPreciousStuff(purchaseWhichIWant))
            return false;
        
        BuyThisPreciousStuff(purchaseWhichIWant);
        RedeemThisPreciousStuff(purchaseWhichIWant);    
           
        OnBuyOperationComplete(true,purchaseWhichIWant.UID);
        
        Singleton.BIManager.TransactionTracker.ShoppingMallTraceTransaction(purchaseWhichIWant, 0, TransactionTracker.ETransactionType.IN_APP_PURCHASE);
		LogPurchase(purchaseWhichIWant);
        
        return true;        
    }
    
    /// <summary>
    /// Store items are never refunded, and null items are ignored; only currency purchases reach
    /// the refund.
    /// </summary>
    public void IDecideToReturnThisPreciousPriceBonusData(PriceBonusData purchaseWhichIReturn, float returnedPricePercentage=1.0f)
    {
        if(purchaseWhichIReturn != null && !string.IsNullOrEmpty(purchaseWhichIReturn.InAppID))
        {            
            return;
        }
        
        if(purchaseWhichIReturn == null)
            return;
        
        ReturnThisPreciousStuff(purchaseWhichIReturn, returnedPricePercentage);
    }
    
    
    
    
// Private/Protected Methods 
    private void BuyThisPreciousStuff(PriceBonusData purchaseWhichIWant)
    {
        // Removes Price in the price currency. Ruby goes through AddHardCurrency with a negated
        // amount, and price types outside these three remove nothing.
        switch(purchaseWhichIWant.ResourceTypeOfPrice)
        {
        case PriceBonusData.ResourceType.RUBY:
            Singleton.ResourceManager.AddHardCurrency(-purchaseWhichIWant.Price);
            break;
        case PriceBonusData.ResourceType.GOLD:
            Singleton.ResourceManager.RemoveResourceQuantity(ResourceManager.ResourceType.GOLD, purchaseWhichIWant.Price);
            break;
        case PriceBonusData.ResourceType.MANA:
                Singleton.ResourceManager.RemoveResourceQuantity(ResourceManager.ResourceType.MANA, purchaseWhichIWant.Price);
            break;
        }
    }

    private void RedeemThisPreciousStuff(PriceBonusData purchaseWhichIBought)
    {
        // Credits Value in ResourceTypeOfValue, which can differ from the price type, as when gems
        // are exchanged for gold. OTHER credits nothing here.
        switch(purchaseWhichIBought.ResourceTypeOfValue)
        {
        case PriceBonusData.ResourceType.RUBY:
            Singleton.ResourceManager.AddHardCurrency(purchaseWhichIBought.Value);
            break;
        case PriceBonusData.ResourceType.GOLD:
            Singleton.ResourceManager.AddResourceToStorage(ResourceManager.ResourceType.GOLD, purchaseWhichIBought.Value);
            break;
        case PriceBonusData.ResourceType.MANA:
                Singleton.ResourceManager.AddResourceToStorage(ResourceManager.ResourceType.MANA, purchaseWhichIBought.Value);
            break;
        case PriceBonusData.ResourceType.OTHER:
            break;
        }
    }
    
    private void ReturnThisPreciousStuff(PriceBonusData purchaseWhichIReturn, float priceReturnedPercentage)
    {
        // Scales the price and rounds to a whole amount before crediting it back. For example, a
        // price of 75 with a percentage of 0.6 refunds 45, and the default of 1.0 refunds the full
        // price.
        int price = Mathf.RoundToInt(purchaseWhichIReturn.Price * priceReturnedPercentage);
        switch(purchaseWhichIReturn.ResourceTypeOfPrice)
        {
        case PriceBonusData.ResourceType.RUBY:
            Singleton.ResourceManager.AddHardCurrency(price);
            break;
        case PriceBonusData.ResourceType.GOLD:
            Singleton.ResourceManager.AddResourceToStorage(ResourceManager.ResourceType.GOLD, price);
            break;
        case PriceBonusData.ResourceType.MANA:
                Singleton.ResourceManager.AddResourceToStorage(ResourceManager.ResourceType.MANA, price);
            break;
        }
    }

    private void LogPurchase(PriceBonusData pbd)
    {
        // Sends one analytics event per PriceBonusDataType, mostly keyed by the item's UID. Types
        // not listed only produce an error log.
        switch (pbd.PriceBonusDataType)
        {
	        case PriceBonusData.PBDType.PBD_BOOST:
				Singleton.BIManager.LogEvent<BIManager.TRANSACTION_BAEVENT>( BIManager.TRANSACTION_BAEVENT.PRODUCTION_BOOST, "ROOM_TYPE_BOOSTED", pbd.UID);
	            break;
	
	        case PriceBonusData.PBDType.PBD_CLOUD:
				Singleton.BIManager.LogEvent<BIManager.TRANSACTION_BAEVENT>( BIManager.TRANSACTION_BAEVENT.CLOUD_REVEAL, "CLOUD_ID", pbd.UID);
	            break;
	
	        case PriceBonusData.PBDType.PBD_SEARCH_PLAYER:
				Singleton.BIManager.LogEvent<BIManager.TRANSACTION_BAEVENT>( BIManager.TRANSACTION_BAEVENT.SEARCH_PLAYER, "SLOT_ID", pbd.UID);
	            break;
	
	        case PriceBonusData.PBDType.PBD_EXCHANGE_GEMS_TO_GOLD:
	            Singleton.BIManager.LogEvent<BIManager.TRANSACTION_BAEVENT>(BIManager.TRANSACTION_BAEVENT.SHOP_ITEM_EXCHANGE, "EXCHANGE_TYPE", "GEMS_TO_GOLD");
	            break;
	
	        case PriceBonusData.PBDType.PBD_EXCHANGE_GEMS_TO_MANA:
				Singleton.BIManager.LogEvent<BIManager.TRANSACTION_BAEVENT>( BIManager.TRANSACTION_BAEVENT.SHOP_ITEM_EXCHANGE, "EXCHANGE_TYPE", "GEMS_TO_MANA");
	            break;
	
	        case PriceBonusData.PBDType.PBD_GEMS:
                Singleton.BIManager.LogEvent<BIManager.TRANSACTION_BAEVENT>( BIManager.TRANSACTION_BAEVENT.SHOP_ITEM_INAPP, "GEMS_AMOUNT", pbd.Value.ToString(), "PRICE", pbd.Desc);
	            break;
	
	        case PriceBonusData.PBDType.PBD_IMMEDIATE_FINISH_PRODUCTION:
	                // Instant finishes of production and upgrades are not logged while the
	                // tutorial is in progress; research finishes are logged either way.
	                if (!Singleton.DataManager.ProfileManager.Viewer.IsTutorialInProgress())
	                    Singleton.BIManager.LogEvent<BIManager.TRANSACTION_BAEVENT>(BIManager.TRANSACTION_BAEVENT.INSTANT_FINISH_PRODUCTION, "GEMS_COST", pbd.Price.ToString());
	            break;

	        case PriceBonusData.PBDType.PBD_IMMEDIATE_FINISH_UPGRADE:
                if (!Singleton.DataManager.ProfileManager.Viewer.IsTutorialInProgress())
                    Singleton.BIManager.LogEvent<BIManager.TRANSACTION_BAEVENT>(BIManager.TRANSACTION_BAEVENT.INSTANT_FINISH_UPGRADE, "ROOM_TYPE", pbd.UID, "GEMS_COST", pbd.Price.ToString());
	            break;
	
	        case PriceBonusData.PBDType.PBD_IMMEDIATE_FINISH_RESEARCH:
                Singleton.BIManager.LogEvent<BIManager.TRANSACTION_BAEVENT>(BIManager.TRANSACTION_BAEVENT.INSTANT_FINISH_RESEARCH, "AMMO_TYPE", pbd.UID, "GEMS_COST", pbd.Price.ToString());
	            break;
	
	        case PriceBonusData.PBDType.PBD_PROJECTILE:
				Singleton.BIManager.LogEvent<BIManager.TRANSACTION_BAEVENT>( BIManager.TRANSACTION_BAEVENT.AMMO_PRODUCTION, "AMMO_TYPE", pbd.UID);
	            break;
	
	        case PriceBonusData.PBDType.PBD_RESEARCH:
				Singleton.BIManager.LogEvent<BIManager.TRANSACTION_BAEVENT>( BIManager.TRANSACTION_BAEVENT.AMMO_RESEARCH, "AMMO_TYPE", pbd.UID);
	            break;
	
	        case PriceBonusData.PBDType.PBD_ROOM:
				Singleton.BIManager.LogEvent<BIManager.TRANSACTION_BAEVENT>( BIManager.TRANSACTION_BAEVENT.SHOP_ITEM_ROOM, "ROOM_TYPE", pbd.UID);
	            break;

	        case PriceBonusData.PBDType.PBD_ROOM_UPGRADE:
				Singleton.BIManager.LogEvent<BIManager.TRANSACTION_BAEVENT>( BIManager.TRANSACTION_BAEVENT.ROOM_UPGRADE, "ROOM_TYPE", pbd.UID, "ROOM_LEVEL", pbd.Desc);
	            break;
	
	        default:
	            DebugUtils.LogError("Undefined purchase type to log!");
	            break;
		}
    }
}
