/*
 * Offers gold or mana for gems. Each time the button is shown, ShowInternal works out the amount
 * from storage free space and capacity and greys the button when that amount can't be taken. It
 * then prices the amount in gems, colours the price red when rubies are short and stores the offer
 * in _pbd. A click hands _pbd to ShoppingMall; if accepted, the exchange is posted, a sound plays
 * and the shop closes. A greyed-out click only plays a button sound.
 */
using UnityEngine;

/// <summary>
/// Attach this script to gameObject and set it up in inspector as needed
/// </summary>
public class ShopExchangeButton : BaseButton
{
	/// <summary>
	/// Share of the storage capacity this button provides (only if FillCompletely == false)
	/// </summary>
	public float FillRate = 0f;
    /// <summary>
    /// When true, the offer is exactly the current free space instead of a share of capacity.
    /// </summary>
    public bool FillCompletely = false;
	
	// set to button's children
	public GameObject priceLabel;
	public PriceBonusData.ResourceType resourceType = PriceBonusData.ResourceType.GOLD;
	public TextFieldExtension resourceAmountLabel;
	
	public Color redTextColor = new Color ((float)233 / 255f, (float)39 / 255f, (float)68 / 255f);
	
	private PriceBonusData _pbd;
	
	protected override void Start()
    {
		base.Start();

        // Handlers are attached here to the first BaseButton on this object and detached from it
        // in OnDestroy.
        this.GetComponent<BaseButton>().OnClickAction += OnShopButtonClick;
		this.GetComponent<BaseButton>().OnGreyedOutClickAction += OnShopGreyedOutButtonClick;
	}
	
	protected override void ShowInternal(float fadingTime)
    {
		base.ShowInternal(fadingTime);
		
		int buyCapacity, storageCap;
        string resName;
		
		switch (resourceType){
			case PriceBonusData.ResourceType.GOLD:
				buyCapacity = Singleton.ResourceManager.GetFreeSpaceOfResourceOfType(ResourceManager.ResourceType.GOLD);
				storageCap = Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.GOLD);
                resName = Singleton.TextManager.GetText("RESOURCENAMEGOLD");
				break;
			case PriceBonusData.ResourceType.MANA:
				buyCapacity = Singleton.ResourceManager.GetFreeSpaceOfResourceOfType(ResourceManager.ResourceType.MANA);
				storageCap = Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.MANA);
                resName = Singleton.TextManager.GetText("RESOURCENAMEMANA");
				break;
			default:
				DebugUtils.LogWarning("ExchangeButton setup is wrong!");
				return;
		}
		
		float itAllowedToBuyAmount = 0f;
		
        if (FillCompletely == false)
		{
			// Partial fill example: capacity 1000 with 300 free gives 0.3. FillRate 0.5 then
			// offers 500 and greys the button, while FillRate 0.25 offers 250 and leaves it
			// active. The price is computed and shown either way.
			float maxBuyRegardToStorage = (float)buyCapacity / (float)storageCap;
			
			itAllowedToBuyAmount = (float)storageCap * FillRate;
			if (FillRate > maxBuyRegardToStorage) {
				//currently not allowed or have no resource free to buy so grayed out
				SetGrayedOut(true);
			}else {
				SetGrayedOut(false);
			}
		}
		else
		{
			itAllowedToBuyAmount = (float)buyCapacity;

            // With FillCompletely, a full storage gives an amount of 0 and a greyed button.
            if (itAllowedToBuyAmount == 0f)
            {
                SetGrayedOut(true);
            }
            else
            {
                SetGrayedOut(false);
            }
		}
		
		int gemsPrice = Singleton.DataViewer.EconomyData.GetExchangeRescourcesGemsCost(itAllowedToBuyAmount);
		 // The amount is truncated to an int for the offer, e.g. 250.25 becomes 250.
		 _pbd = new PriceBonusData(gemsPrice, "exchangeGemsForResource", (int)itAllowedToBuyAmount, resourceType);
			

        // The price turns red when it exceeds the rubies owned, and white otherwise.
        if (gemsPrice > Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.RUBY))
        {
            priceLabel.GetComponent<BaseGraphicControl>().SetColor(redTextColor, true);
        }
        else
        {
            priceLabel.GetComponent<BaseGraphicControl>().SetColor(Color.white, true);
        }
			
		priceLabel.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth(gemsPrice.ToString(), 5f, priceLabel);
		priceLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls(false);

		resourceAmountLabel.SetTextOnLabel(itAllowedToBuyAmount.ToString() + " " + resName, true);
	}
	
	protected override void OnDestroy()
    {
		base.OnDestroy();
		
        this.GetComponent<BaseButton>().OnClickAction -= OnShopButtonClick;
		this.GetComponent<BaseButton>().OnGreyedOutClickAction -= OnShopGreyedOutButtonClick;
	}
	
	protected override void Update()
    {
		base.Update();
	}
	
	private void OnShopButtonClick(GameObject button)
    {
        // Only when ShoppingMall accepts the offer is the stored gem price, resource type name and
        // amount sent, with no callbacks.
        if (Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(_pbd))
        {
            Usefull.Request.PostExchangeResources(_pbd.Price, _pbd.ResourceTypeOfValue.ToString(), _pbd.Value, null, null);

            SoundManager.PlaySFX("fxGuiShopRoomBuy");

            Usefull.ShortCalls.HidePopup(PopupManager.EPopupType.SHOP_POPUP, 0.2f);
        }
	}
	
	private void OnShopGreyedOutButtonClick(GameObject button)
    {
		SoundManager.PlaySFX("fxGuiButton");
	}
}
