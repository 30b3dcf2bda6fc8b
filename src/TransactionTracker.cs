/*
 * Turns purchases into transaction records and raises an event for each; Initialize subscribes the
 * GameAnalytics loggers to those events. Google Play purchases become TransactionInApp, with the
 * price converted to integer minor units and the goods received looked up in the balance data.
 * Shop purchases paid in game currency become TransactionInternal, which also records the currency
 * spent. InAppTraceTransaction and ShoppingMallTraceTransaction raise the events. Until Initialize
 * runs, the events reach only their empty default handlers, so nothing is logged.
 */
using System.Collections.Generic;
using Prime31;
using GameAnalyticsSDK;

public class TransactionTracker
{
  /// <summary>
  /// Transactions keep this type as its ToString() text, e.g. "IN_APP_PURCHASE".
  /// </summary>
  public enum ETransactionType
  {
    SALE,
    IN_APP_PURCHASE,
    IN_GAME_PURCHASE,
    TRADE,
    BONUS,

    /// <summary>
    /// Its numeric value, 5, equals the number of members declared before it.
    /// </summary>
    __TRANSACTION_TYPE_COUNT
  };

  public class VirtualCurrency
  {
    public enum EVirtualCurrencyType
    {
      CURRENCY_GOLD,
      CURRENCY_MANA,
      CURRENCY_GEMS,
    };

    public EVirtualCurrencyType Type;
    public int Amount;
    public string Name;

    /// <summary>
    /// Name is set from the type. Each defined member has a case, but a value cast from an
    /// undefined number leaves Name null.
    /// </summary>
    public VirtualCurrency(EVirtualCurrencyType type, int amount)
    {
      Amount = amount;
      Type = type;

      switch (type)
      {
        case EVirtualCurrencyType.CURRENCY_GOLD:
          {
            Name = "Gold";
            break;
          }

        case EVirtualCurrencyType.CURRENCY_MANA:
          {
            Name = "Mana";
            break;
          }

        case EVirtualCurrencyType.CURRENCY_GEMS:
          {
            Name = "Gems";
            break;
          }
      }
    }
  }

  public class RealCurrency
  {
    public int Amount;
    public string Type;

    private static Dictionary<string, int> _divisorPerCurrencyType;

    /// <summary>
    /// Converts a major-unit price into integer minor units using the currency's decimal places.
    /// Zero-decimal codes multiply by 1, three-decimal codes by 1000, CLF by 10000 and any other
    /// code by 100. For example, 2.5 EUR becomes 250 and 1.25 KWD becomes 1250.
    /// </summary>
    public RealCurrency(float amount, string currencyType)
    {
      float divisor = 0.0f;
      switch (currencyType)
      {
        case "BIF":
        case "BYR":
        case "CLP":
        case "CVE":
        case "DJF":
        case "GNF":
        case "ISK":
        case "JPY":
        case "KMF":
        case "KRW":
        case "PYG":
        case "RWF":
        case "UGX":
        case "UYI":
        case "VND":
        case "VUV":
        case "XAF":
          divisor = 1.0f;
          break;
        case "BHD":
        case "IQD":
        case "JOD":
        case "KWD":
        case "LYD":
        case "OMR":
        case "TND":
          divisor = 1000.0f;
          break;
        case "CLF":
          divisor = 10000.0f;
          break;
        default:
          divisor = 100.0f;
          break;
      }
      // The int cast truncates toward zero, so any fraction of a minor unit is dropped.
      Amount = (int)(amount * divisor);
      Type = currencyType;
    }
  }

  public class Item
  {
    public PriceBonusData.PBDType ItemType;
    public int ItemAmount;
    public string ItemName;

    public Item(PriceBonusData.PBDType type, int amount, string name)
    {
      ItemType = type;
      ItemAmount = amount;
      ItemName = name;
    }
  }

  /// <summary>
  /// Each field stays null unless that kind of good is part of the transaction. The builders in
  /// this class set at most one of them.
  /// </summary>
  public class Products
  {
    public Item ItemTransaction;
    public VirtualCurrency GoldCurrency;
    public VirtualCurrency ManaCurrency;
    public VirtualCurrency GemsCurrency;

    public Products()
    {
      ItemTransaction = null;
      GoldCurrency = null;
      ManaCurrency = null;
      GemsCurrency = null;
    }
  }

  /// <summary>
  /// The setters are protected, so the values are fixed by the subclass constructors.
  /// </summary>
  public abstract class BaseTransaction
  {
    //Product received
    public Products ProductsReceived { get; protected set; }

    public string ProductId { get; protected set; }
    public string TransactionName { get; protected set; }
    public string TransactionType { get; protected set; }
    public int UserLevel { get; protected set; }
  }

  public class TransactionInApp : BaseTransaction
  {
    public RealCurrency RealCurrency { get; private set; }
    public string TransactionServer { get; private set; }
    public string TransactionReceipt { get; private set; }
    public string ProductDesc { get; private set; }
    public string ProductTitle { get; private set; }
    public string TransactionId { get; private set; }
    public string Payload { get; private set; }

    public TransactionInApp(GooglePurchase purchase, GoogleSkuInfo product)
    {
      TransactionName = product.title;
      TransactionId = purchase.orderId;
      ProductId = purchase.productId;
      ProductDesc = product.description;
      ProductTitle = product.title;
      Payload = purchase.originalJson;

      // The signature and the original JSON are kept so they can be handed on to
      // NewBusinessEventGooglePlay as receipt and payload.
      TransactionReceipt = purchase.signature;
      TransactionServer = "GOOGLE";
      TransactionType = ETransactionType.IN_APP_PURCHASE.ToString();

      // priceAmountMicros counts millionths of the price unit. For example, 2,500,000 gives 2.5,
      // and RealCurrency turns 2.5 EUR into 250.
      float amount = (product.priceAmountMicros / 1000000.0f);
      RealCurrency = new RealCurrency(amount, product.priceCurrencyCode);

      // ResolveProductsFromPBD reads PriceBonusDataType straight from this result, so a null
      // lookup result throws NullReferenceException here.
      PriceBonusData preciousStuff = Singleton.DataManager.BalconomyManager.Viewer.GetPriceBonusDataByInAppID(product.productId);
      ProductsReceived = ResolveProductsFromPBD(preciousStuff);
    }
  }

  public class TransactionInternal : BaseTransaction
  {
    public Products ProductsSpend { get; private set; }

    /// <summary>
    /// ProductsReceived comes from the item's balance data. ProductsSpend gets exactly one
    /// currency, matching ResourceTypeOfPrice, with Price as its amount.
    /// </summary>
    public TransactionInternal(PriceBonusData purchasedItem, float discount, ETransactionType transactionType)
    {
      ProductId = purchasedItem.UID;
      ProductsReceived = ResolveProductsFromPBD(purchasedItem);
      ProductsSpend = new Products();

      ProductId = purchasedItem.UID;
      TransactionName = purchasedItem.UID;
      TransactionType = transactionType.ToString();

      switch (purchasedItem.ResourceTypeOfPrice)
      {
        case PriceBonusData.ResourceType.GOLD:
          ProductsSpend.GoldCurrency = new VirtualCurrency(VirtualCurrency.EVirtualCurrencyType.CURRENCY_GOLD, purchasedItem.Price);
          break;

        case PriceBonusData.ResourceType.MANA:
          ProductsSpend.ManaCurrency = new VirtualCurrency(VirtualCurrency.EVirtualCurrencyType.CURRENCY_MANA, purchasedItem.Price);
          break;

        // RUBY prices are recorded as gems.
        case PriceBonusData.ResourceType.RUBY:
          ProductsSpend.GemsCurrency = new VirtualCurrency(VirtualCurrency.EVirtualCurrencyType.CURRENCY_GEMS, purchasedItem.Price);
          break;

        // Any other price resource leaves ProductsSpend empty, and the logger then reports an
        // empty currency with amount 0.
        default:
          break;
      }
    }
  }

  /// <summary>
  /// Maps balance data to received goods. Exchange types and PBD_GEMS give a currency with Value as
  /// its amount; the listed item types give an Item with count 1 and the data's Name.
  /// </summary>
  public static Products ResolveProductsFromPBD(PriceBonusData preciousStuff)
  {
    Products finalProduct = new Products();

    switch (preciousStuff.PriceBonusDataType)
    {
      case PriceBonusData.PBDType.PBD_EXCHANGE_GEMS_TO_GOLD:
        finalProduct.GoldCurrency = new VirtualCurrency(VirtualCurrency.EVirtualCurrencyType.CURRENCY_GOLD, preciousStuff.Value);
        break;

      case PriceBonusData.PBDType.PBD_EXCHANGE_GEMS_TO_MANA:
        finalProduct.ManaCurrency = new VirtualCurrency(VirtualCurrency.EVirtualCurrencyType.CURRENCY_MANA, preciousStuff.Value);
        break;

      case PriceBonusData.PBDType.PBD_GEMS:
        finalProduct.GemsCurrency = new VirtualCurrency(VirtualCurrency.EVirtualCurrencyType.CURRENCY_GEMS, preciousStuff.Value);
        break;

      case PriceBonusData.PBDType.PBD_PROJECTILE:
      case PriceBonusData.PBDType.PBD_RESEARCH:
      case PriceBonusData.PBDType.PBD_ROOM:
      case PriceBonusData.PBDType.PBD_ROOM_UPGRADE:
      case PriceBonusData.PBDType.PBD_BOOST:
      case PriceBonusData.PBDType.PBD_CATAPULT_RESEARCH:
      case PriceBonusData.PBDType.PBD_IMMEDIATE_FINISH_UPGRADE:
      case PriceBonusData.PBDType.PBD_IMMEDIATE_FINISH_PRODUCTION:
      case PriceBonusData.PBDType.PBD_IMMEDIATE_FINISH_RESEARCH:
      case PriceBonusData.PBDType.PBD_CLOUD:
      case PriceBonusData.PBDType.PBD_SEARCH_PLAYER:
        finalProduct.ItemTransaction = new Item(preciousStuff.PriceBonusDataType, 1, preciousStuff.Name);
        break;
    }
    
    // A type not listed above returns a Products with every field null.
    return finalProduct;
  }

  public delegate void TransactionInAppCompleteDelegate(TransactionInApp transactionInfo);
  public delegate void TransactionInternalCompleteDelegate(TransactionInternal transactionInfo);

  /// <summary>
  /// Starting each event with an empty delegate means raising it with no subscribers does not
  /// throw.
  /// </summary>
  public event TransactionInAppCompleteDelegate OnTransactionInAppComplete = delegate { };
  public event TransactionInternalCompleteDelegate OnTransactionInternalComplete = delegate { };

  public TransactionTracker()
  {
  }
  
  //Internal logic
  public void GameAnaliticsInAppLogTransaction(TransactionInApp transaction)
  {
    // The item type comes from the first non-null received good, checked in the order gems, gold,
    // mana, item. It stays empty if none is set.
    string itemType = string.Empty;
    
    if (transaction.ProductsReceived.GemsCurrency != null)
    {
      itemType = "GEMS";
    }
    else if (transaction.ProductsReceived.GoldCurrency != null)
    {
      itemType = "GOLD";
    }
    else if (transaction.ProductsReceived.ManaCurrency != null)
    {
      itemType = "MANA";
    }
    else if (transaction.ProductsReceived.ItemTransaction != null)
    {
      itemType = transaction.ProductsReceived.ItemTransaction.ItemType.ToString();
    }

    // The amount is the integer minor-unit price and ProductId is the item id. TransactionType
    // ("IN_APP_PURCHASE") goes in as the cart type.
    GameAnalytics.NewBusinessEventGooglePlay(transaction.RealCurrency.Type, transaction.RealCurrency.Amount, itemType, transaction.ProductId, transaction.TransactionType, transaction.Payload, transaction.TransactionReceipt);
  }
  
  /// <summary>
  /// Logs an internal purchase as a sink resource event, meaning currency the player spent. The
  /// spent currency is picked in the order gems, gold, mana; if none is set, the type is empty and
  /// the amount is 0.
  /// </summary>
  public void GameAnaliticsInternalLogTransaction(TransactionInternal transaction)
  {
    string currencyType = string.Empty;
    float amount = 0.0f;
    
    if (transaction.ProductsSpend.GemsCurrency != null)
    {
      currencyType = "GEMS";
      amount = transaction.ProductsSpend.GemsCurrency.Amount;
    }
    else if (transaction.ProductsSpend.GoldCurrency != null)
    {
      currencyType = "GOLD";
      amount = transaction.ProductsSpend.GoldCurrency.Amount;
    }
    else if (transaction.ProductsSpend.ManaCurrency != null)
    {
      currencyType = "MANA";
      amount = transaction.ProductsSpend.ManaCurrency.Amount;
    }

    // Received currency is reported as "CURRENCY" with its name as the id. A received item is
    // reported as "ITEM" with its PBDType name as the id.
    string itemType = string.Empty;
    string itemId = string.Empty;

    if (transaction.ProductsReceived.GemsCurrency != null)
    {
      itemId = "GEMS";
      itemType = "CURRENCY";
    }
    else if (transaction.ProductsReceived.GoldCurrency != null)
    {
      itemId = "GOLD";
      itemType = "CURRENCY";
    }
    else if (transaction.ProductsReceived.ManaCurrency != null)
    {
      itemId = "MANA";
      itemType = "CURRENCY";
    }
    else if (transaction.ProductsReceived.ItemTransaction != null)
    {
      itemId = transaction.ProductsReceived.ItemTransaction.ItemType.ToString();
      itemType = "ITEM";
    }
    GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, currencyType, amount, itemType, itemId);
  }

  /// <summary>
  /// Calling this twice subscribes each logger twice, so every transaction would then be logged
  /// twice.
  /// </summary>
  public void Initialize()
  {
    OnTransactionInAppComplete += GameAnaliticsInAppLogTransaction;
    OnTransactionInternalComplete += GameAnaliticsInternalLogTransaction;
  }

  /// <summary>
  /// These private helpers are the only places in this class that raise the events.
  /// </summary>
  void CallOnTransactionInAppComplete(TransactionInApp newTransaction)
  {
    OnTransactionInAppComplete(newTransaction);
  }

  void CallOnTransactionInternalComplete(TransactionInternal newTransaction)
  {
    OnTransactionInternalComplete(newTransaction);
  }
  
  //Trace when in app transaction succeeded
  public void InAppTraceTransaction(TransactionInApp newTransaction)
  {
    // Nothing is raised while Singleton.InAppManager.Restoring is true. A null transaction is also
    // dropped.
    if (Singleton.InAppManager.Restoring)
    {
      return;
    }

    if (newTransaction != null)
    {
      CallOnTransactionInAppComplete(newTransaction);
    }
  }

  /// <summary>
  /// Builds the record and raises its event without any restore check. A null purchasedItem throws
  /// inside the TransactionInternal constructor.
  /// </summary>
  public void ShoppingMallTraceTransaction(PriceBonusData purchasedItem, float discount, ETransactionType transType)
  {
    TransactionInternal newTransaction = new TransactionInternal(purchasedItem, discount, transType);

    CallOnTransactionInternalComplete(newTransaction);
  }
}
