/*
 * Sends game events and transaction records to the DeltaDNA SDK. StartSession turns on the shared
 * isEnabled flag, subscribes to the TransactionTracker's in-app and internal completion events,
 * turns off background upload and starts the SDK with the stored credential Id. Completed
 * transactions then become events named "transaction", carrying the spent and received products.
 * Uploads then run only through StartFlushData, which schedules the SDK's Upload repeatedly until
 * StopFlushData cancels it.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using DeltaDNA;
using static DataManager;

public class DeltaDNABIWrapper : BIWrapper
{
	/// <summary>
	/// Static, so StartSession on any instance enables all of them; the methods that check it do
	/// nothing before that.
	/// </summary>
	private static bool isEnabled = false;

	public DeltaDNABIWrapper()
	{

	}
	
	/// <summary>
	/// Singleton.BIManager must already exist, since its TransactionTracker is subscribed to before
	/// the SDK starts.
	/// </summary>
	public void StartSession(string apiKey)
	{
		isEnabled = true;

		if(isEnabled == false)
		{
			return;
		}
		
		Singleton.BIManager.TransactionTracker.OnTransactionInAppComplete += OnTransactionInAppComplete;
		Singleton.BIManager.TransactionTracker.OnTransactionInternalComplete += OnTransactionInternalComplete;
		
		
		DDNA.Instance.Settings.BackgroundEventUpload = false;
		DDNA.Instance.StartSDK(apiKey,
                      "http://collect-placeholder.deltadna.net/collect/api",
                      "http://engage-placeholder.deltadna.net", Singleton.DataManager.Credentials.Id);
		
	}
	
	/// <summary>
	/// Null transactions are dropped, so raising either event with null has no effect.
	/// </summary>
	void OnTransactionInAppComplete(TransactionTracker.TransactionInApp newTransaction)
	{
		if(newTransaction != null)
		{
			LogIAPTransaction (newTransaction);
		}
	}
	
	void OnTransactionInternalComplete(TransactionTracker.TransactionInternal newTransaction)
	{
		if(newTransaction != null)
		{
			LogTransaction (newTransaction);
		}
		
	}
	
	public void LogIAPTransaction(TransactionTracker.TransactionInApp transaction)
	{
		if(isEnabled == false)
		{
			return;
		}
		
		GameEvent event_transaction = new GameEvent("transaction")
			.AddParam("transactionName", transaction.TransactionName)
				.AddParam("transactionID", transaction.TransactionId)
				.AddParam("productID", transaction.ProductId)
				.AddParam("transactionServer", transaction.TransactionServer)
				.AddParam("transactionReceipt", transaction.TransactionReceipt)
				.AddParam("transactionType", transaction.TransactionType)
				.AddParam("userLevel", transaction.UserLevel);
		
		// The int cast truncates toward zero; for example, an amount of 1.25 becomes 125.
		Product product_spent = new Product()
				.SetRealCurrency(transaction.RealCurrency.Type, (int)(transaction.RealCurrency.Amount*100)); // our amount is real currency * 100

		event_transaction.AddParam("productsSpent", product_spent);
		
		// Only the single ItemTransaction is added, and when it is null an empty received product
		// is still attached.
		if(transaction.ProductsReceived != null)
		{
			Product product_received = new Product();

				if(transaction.ProductsReceived.ItemTransaction != null)
				{
					product_received.AddItem(transaction.ProductsReceived.ItemTransaction.ItemName, 
				                                transaction.ProductsReceived.ItemTransaction.ItemType.ToString(), 
				                                transaction.ProductsReceived.ItemTransaction.ItemAmount);
				}
			
			event_transaction.AddParam("productsReceived", product_received);
		}

		DDNA.Instance.RecordEvent(event_transaction);
	}

	public void LogTransaction(TransactionTracker.TransactionInternal transaction)
	{
		if(isEnabled == false)
		{
			return;
		}

		GameEvent event_transaction = new GameEvent("transaction")
			.AddParam("transactionName", transaction.TransactionName)
				.AddParam("productID", transaction.ProductId)
				.AddParam("transactionType", transaction.TransactionType)
				.AddParam("userLevel", transaction.UserLevel);

		if(transaction.ProductsSpend != null)
		{
			Product product_spend = new Product();

			event_transaction.AddParam("productsSpent", product_spend);
		}
		
		if(transaction.ProductsReceived != null)
		{

			Product product_received = new Product();
			if(transaction.ProductsReceived.ItemTransaction != null)
				product_received.AddItem(transaction.ProductsReceived.ItemTransaction.ItemName, 
		                                 transaction.ProductsReceived.ItemTransaction.ItemType.ToString(), 
		                                 transaction.ProductsReceived.ItemTransaction.ItemAmount);

			event_transaction.AddParam("productsReceived", product_received);
		}

		DDNA.Instance.RecordEvent(event_transaction);
	}

	public override void LogEvent(string eventName)
	{
		DDNA.Instance.RecordEvent(eventName);
	}
	
	public override void LogEvent(string eventName, Dictionary<string,string> parameters)
	{
		// The values are copied into an object-valued dictionary for RecordEvent, and the caller's
		// dictionary is left unchanged.
		DDNA.Instance.RecordEvent(eventName, parameters.ToDictionary(k => k.Key, k => (object)k.Value));
	}
	
	/// <summary>
	/// Parameters come as name, value pairs: ("a","1","b","2") adds a=1 and b=2. An odd last
	/// element is ignored because Length / 2 rounds down.
	/// </summary>
	public void LogEvent(string eventName, params string[] parameters)
	{
		if(isEnabled == false)
		{
			return;
		}
		
		GameEvent generalEvent = new GameEvent(eventName);
		
		for (int i = 0; i < parameters.Length / 2; i++)
		{
			generalEvent.AddParam(parameters[2 * i], parameters[2 * i + 1]);
		}
		
		DDNA.Instance.RecordEvent(generalEvent);
	}
	
	public void StartFlushData()
	{
		if(isEnabled == false)
		{
			return;
		}
		
		// The IsInvoking check keeps repeated calls from stacking several upload schedules; the
		// start delay and repeat rate come from the SDK settings.
		if(DDNA.Instance.IsInvoking("Upload") == false)
		{
			DDNA.Instance.InvokeRepeating("Upload", DDNA.Instance.Settings.BackgroundEventUploadStartDelaySeconds,
			                              DDNA.Instance.Settings.BackgroundEventUploadRepeatRateSeconds);
		}
	}
	
	public void StopFlushData()
	{
		if(isEnabled == false)
		{
			return;
		}
		// Cancels every pending Upload invoke on the SDK instance.
		DDNA.Instance.CancelInvoke("Upload");
	}
	
	
}
