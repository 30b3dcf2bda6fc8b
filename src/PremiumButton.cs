/*
 * Configures one price button according to the inspector-set ButtonState. The SetPremiumButton
 * overloads and SetTimeLeft fill the caption, price text and price icon inside PriceContainer, and
 * store the PriceBonusData that ShowPopup later passes to the currency popup. Each setter acts
 * only for the states it supports and logs a warning otherwise. Most paths then realign
 * PriceContainer so its controls fit their new widths. Awake must run first, since it resolves the
 * price label and icon by child name.
 */
using UnityEngine;

/// <summary>
/// Helper class for ImmediateFinish button
/// </summary>
public class PremiumButton : BaseButton
{
    public enum EPremiumButtonState
    {
        BOOST_PRODUCTION,
        ALREADY_BOOSTED,
        FINISH_IMMEDIATLY_BUILDING_UPGRADE,
        FINISH_IMMEDIATLY_PRODUCTION
    }
    public EPremiumButtonState ButtonState = EPremiumButtonState.BOOST_PRODUCTION;
    public GameObject PriceContainer;
    public TextFieldExtension ButtonLabel;
    private PriceBonusData _priceBonusData = null;

    private TextFieldExtension _priceTextLabel;
    private GameObject _priceSpriteObject;

    protected override void Awake()
    {
        base.Awake();

        // PriceContainer must be assigned in the inspector and hold children with these exact
        // names; every setter relies on the two references found here.
        _priceTextLabel = PriceContainer.GetComponent<BaseControlContainer>().GetChildByName("premiumButtonTextLabel").GetComponent<TextFieldExtension>();
        _priceSpriteObject = PriceContainer.GetComponent<BaseControlContainer>().GetChildByName("premiumButtonResourcesSprite");
    }
    /// <summary>
    /// Shows the finish caption with the icon and hides the price text. It neither sets nor clears
    /// _priceBonusData, so ShowPopup keeps whatever an earlier call stored.
    /// </summary>
    public void SetPremiumButton()
    {
        _priceSpriteObject.GetComponent<BaseControl>().Activate(true);
        ButtonLabel.SetTextOnLabel(Singleton.TextManager.GetText("MAINBTNFINISH"), true);
        _priceTextLabel.GetComponent<BaseControl>().Activate(false);
        PriceContainer.GetComponent<BaseControlContainer>().AlignControls();
    }

    public void SetPremiumButton(PriceBonusData pdb)
    {
        _priceBonusData = pdb;
        // Only BOOST_PRODUCTION is handled. In any other state the data is still stored and the
        // container realigned, but the labels stay as they were.
        switch (ButtonState)
        {
            case EPremiumButtonState.BOOST_PRODUCTION:
                _priceSpriteObject.GetComponent<BaseControl>().Activate(true);
                ButtonLabel.SetTextOnLabel(Singleton.TextManager.GetText("MAINBTNSPEED"), true);
                _priceTextLabel.SetTextAndUpdateControlWidth(_priceBonusData.Price.ToString(), 10f, _priceTextLabel.gameObject);
                break;
            default:
                DebugUtils.LogWarning("Wrong premium button state!");
                break;
        }

        PriceContainer.GetComponent<BaseControlContainer>().AlignControls();
    }

    public void SetPremiumButton(float timeLeft, string uid)
    {
        
        // The gem cost is derived from the remaining time through the economy data. During the
        // tutorial it is replaced by 0.
        int price = Singleton.DataViewer.EconomyData.GetImmediateFinishGemsConst(timeLeft);

        if (Singleton.DataManager.ProfileManager.Viewer.IsTutorialInProgress() == true)
        {
            price = 0;//during tutorial this becomes 0 for speed
        }

        switch (ButtonState)
        {
            case EPremiumButtonState.FINISH_IMMEDIATLY_PRODUCTION:
                _priceBonusData = new PriceBonusData(price, uid, PriceBonusData.PBDType.PBD_IMMEDIATE_FINISH_PRODUCTION);
                break;
            case EPremiumButtonState.FINISH_IMMEDIATLY_BUILDING_UPGRADE:
                _priceBonusData = new PriceBonusData(price, uid, PriceBonusData.PBDType.PBD_IMMEDIATE_FINISH_UPGRADE);
                break;
            // Unlike the other setters, an unsupported state returns before touching any control
            // or realigning, and leaves the previous _priceBonusData in place.
            default:
                DebugUtils.LogWarning("Wrong premium button state!");
                return;
        }

        _priceSpriteObject.GetComponent<BaseControl>().Activate(true);
        ButtonLabel.SetTextOnLabel(Singleton.TextManager.GetText("MAINBTNFINISH"), true);
        _priceTextLabel.SetTextAndUpdateControlWidth(_priceBonusData.Price.ToString(), 10f, _priceTextLabel.gameObject);
        
        PriceContainer.GetComponent<BaseControlContainer>().AlignControls();
    }

    public void SetTimeLeft(System.TimeSpan boostTimeLeft)
    {
        switch (ButtonState)
        {
            case EPremiumButtonState.ALREADY_BOOSTED:
                _priceSpriteObject.GetComponent<BaseControl>().Activate(false);
                ButtonLabel.SetTextOnLabel(Singleton.TextManager.GetText("MAINBTNBOOSTED"), true);

                // Shows at most the two largest units, and drops the second when it is zero in the
                // days and hours branches. For example, 1 day 5 hours gives "1d 5h ", 1 day 0
                // hours gives "1d ", 3 hours 15 minutes gives "3h 15m ", and 0 hours 0 minutes 45
                // seconds gives "0m 45s".
                string timeLeftText = string.Empty;
                if (boostTimeLeft.Days != 0)
                {
                    timeLeftText = boostTimeLeft.Days.ToString() + "d ";
                    if (boostTimeLeft.Hours != 0)
                    {
                        timeLeftText += boostTimeLeft.Hours.ToString() + "h ";
                    }
                }
                else 
                {
                    if (boostTimeLeft.Hours != 0)
                    {
                        timeLeftText += boostTimeLeft.Hours.ToString() + "h ";
                        if (boostTimeLeft.Minutes != 0)
                        {
                            timeLeftText += boostTimeLeft.Minutes.ToString() + "m ";
                        }
                    }
                    else
                    {
                        timeLeftText += boostTimeLeft.Minutes.ToString() + "m ";
                        if (boostTimeLeft.Seconds != 0)
                        {
                            timeLeftText += boostTimeLeft.Seconds.ToString() + "s";
                        }
                    }
                }
                _priceTextLabel.SetTextOnLabel(timeLeftText, true);
                break;
            default:
                DebugUtils.LogWarning("Wrong premium button state!");
                break;
        }

        PriceContainer.GetComponent<BaseControlContainer>().AlignControls();
    }

    /// <summary>
    /// Opens the currency popup in the mode matching ButtonState, passing the data stored by the
    /// last setter. ALREADY_BOOSTED opens nothing.
    /// </summary>
    public void ShowPopup()
    {
        switch (ButtonState)
        {
            case EPremiumButtonState.BOOST_PRODUCTION:
                Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.CANTOR_POPUP, new CantorPopup.CantorPopupParams(CantorPopup.CantorPopupMode.BOOST, _priceBonusData, 0.2f));
                break;
            case EPremiumButtonState.FINISH_IMMEDIATLY_BUILDING_UPGRADE:
                Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.CANTOR_POPUP, new CantorPopup.CantorPopupParams(CantorPopup.CantorPopupMode.IMMEDIATLY_FINISH_BUILDING, _priceBonusData, 0.2f));
                break;
            case EPremiumButtonState.FINISH_IMMEDIATLY_PRODUCTION:
                Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.CANTOR_POPUP, new CantorPopup.CantorPopupParams(CantorPopup.CantorPopupMode.IMMEDIATLY_FINISH_PRODUCTION, _priceBonusData, 0.2f));
                break;
            case EPremiumButtonState.ALREADY_BOOSTED:
            break;
        }
    }
}
