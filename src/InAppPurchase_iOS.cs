/*
 * Declares the iOS purchase type, adding nothing to InAppPurchaseInterface.
 */
using UnityEngine;

public class InAppPurchase_iOS : InAppPurchaseInterface {

	public InAppPurchase_iOS():base()
	{
	}
}
