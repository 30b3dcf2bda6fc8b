/*
 * Sells a store in-app product whose inAppID is set in the inspector. On each show it looks up the
 * product's PriceBonusData and fills the price, name and ruby amount labels. A click hands the
 * data to ShoppingMall; if accepted, it waits for the purchase result and closes the shop on
 * success.
 */
using UnityEngine;

/// <summary>
/// Attach this script to gameObject and set it up in inspector as needed
/// This button handles ShopPopup purchase
/// </summary>
public class ShopInAppButton : BaseButton
{
    /// <summary>
    /// can be access via editor
    /// </summary>
    public GameObject priceLabel;
    public TextFieldExtension amountLabel;

    public string inAppID = string.Empty;
    private PriceBonusData _pbd;
	protected override void Start()
    {
		base.Start();
		this.GetComponent<BaseButton>().OnClickAction += OnRoomButtonClick;
	}
	
	protected override void ShowInternal(float fadingTime)
    {
		base.ShowInternal(fadingTime);

        _pbd = Singleton.DataManager.BalconomyManager.Viewer.GetPriceBonusDataByInAppID(inAppID);
        // Without a match the labels keep their earlier text, and _pbd stays null for the next
        // click.
        if (_pbd == null)
        {
            DebugUtils.LogWarning("ShopInAppButton couldn't be initialized! inAppId wasn't found in balconomy!");
            return;
        }

        // The price text comes from InAppManager rather than from the stored price value.
        string formattedPrice = Singleton.InAppManager.GetInAppFormattedPrice(_pbd);

        priceLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(formattedPrice, true);

        GameObject inAppLabel = GetChildByName("inAppLabel");
        inAppLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(_pbd.Name, true);

        amountLabel.SetTextOnLabel(_pbd.Value + " " + Singleton.TextManager.GetText("RESOURCENAMERUBIES"), true);
	}
	
	protected override void OnDestroy()
    {
		base.OnDestroy();
		this.GetComponent<BaseButton>().OnClickAction -= OnRoomButtonClick;
	}
	
	protected override void Update()
    {
		base.Update();
	}

    private void OnRoomButtonClick(GameObject button)
    {
        if (Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(_pbd))
        {
            SoundManager.PlaySFX("fxGuiShopRoomBuy");

            // The result handler is attached only after an accepted click, and it removes itself
            // on the first result it receives.
            Singleton.ShoppingMall.OnBuyOperationComplete += OnBuyComplete;
        }
    }

    private void OnBuyComplete(bool success, string inAppUID)
    {
        Singleton.ShoppingMall.OnBuyOperationComplete -= OnBuyComplete;
        
        if (success == true)
        {
            Usefull.ShortCalls.HidePopup(PopupManager.EPopupType.SHOP_POPUP, 0.2f);
        }
    }
}
