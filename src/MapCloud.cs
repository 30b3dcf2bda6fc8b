/*
 * A cloud covering a map slot that the player can buy with gold. InitCloud sets its state: bought
 * clouds are deactivated, clouds within radar range get a price control and full colour, and the
 * rest are tinted, disabled and may show the radar level they need. A click either shows that
 * level requirement or tries to buy. If the purchase fails while the exchange popup is open, the
 * cloud waits for the exchange to finish and tries once more. A successful buy records the cloud,
 * posts an uncover request, tells any EnemyCastleOnMap child and hides the cloud.
 */
using System;
using UnityEngine;

public class MapCloud : BaseButton
{
	public GameObject cloudLabel;

	private Color activeCloudColor = Color.white;

	private Color inactiveCloudColor = new Color(0.9411765f, 0.9647059f, 1f, 1f);

	private GameObject _priceControl;

	public int iCloudID = -1;

	/// <summary>
	/// The radar room level this slot needs, read from balance data in InitCloud;
	/// onButtonClickAction compares the explorer room level against it.
	/// </summary>
	private int _iRequiredRadarRoomLvl = -1;

	protected override void Start()
	{
		base.Start();
	}

	public void InitCloud()
	{
		this._iRequiredRadarRoomLvl = Singleton.DataManager.BalconomyManager.Viewer.GetExplorerLevelRequireForSlot(this.iCloudID);
		if (this.IsCloudBought())
		{
			this.Activate(false);
		}
		else if (this.iCloudID <= Singleton.DataManager.BalconomyManager.Viewer.GetRadarCloudRange())
		{
			this._priceControl = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/GUI/Controls/PriceControlMapCloud")) as GameObject);
			this._priceControl.transform.parent = base.transform;
			this._priceControl.transform.localPosition = new Vector3(0f, 0f, 0f);
			this._priceControl.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
			BaseControlContainer.StaticAddControlToParent(this._priceControl.GetComponent<BaseControl>());
			this._priceControl.GetComponent<BaseControl>().InitControl(false);
			this._priceControl.GetComponent<PriceControl>().SetPrice(Singleton.DataViewer.EconomyData.GetCloudPrice(this.iCloudID), ResourceManager.ResourceType.GOLD, PriceControl.PriceType.CLOUD);
			this.cloudLabel.GetComponent<BaseControl>().Activate(false);
			base.GetChildByName("cloudSprite").GetComponent<BaseGraphicControl>().SetColor(this.activeCloudColor, true, true, false);
		}
		else
		{
			// The requirement label shows only when the next radar room level unlocks this cloud;
			// with the room at level 2, only clouds that need level 3 show it.
			if (this._iRequiredRadarRoomLvl == Singleton.DataManager.ProfileManager.Viewer.GetExplorerRoomLevel() + 1)
			{
				this.cloudLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("RADAR_LVL_REQ_PRE") + this._iRequiredRadarRoomLvl + Singleton.TextManager.GetText("RADAR_LVL_REQ_POST"), true, false, false, false);
			}
			else
			{
				this.cloudLabel.GetComponent<BaseControl>().Activate(false);
			}
			base.GetChildByName("cloudSprite").GetComponent<BaseGraphicControl>().SetColor(this.inactiveCloudColor, true, true, false);
			this.Enable(false);
		}
	}

	protected override void EnableInternal(bool bEnable)
	{
		base.EnableInternal(bEnable);
	}

	protected override void OnDestroy()
	{
		// The exchange popup is loaded on its first use, and the Singleton may be gone at shutdown.
		if (Singleton.IsValid && Singleton.GuiManager.Popups.CantorPopup != null)
		{
			Singleton.GuiManager.Popups.CantorPopup.OnExchangeComplete -= this.CantorPopup_OnExchangeComplete;
		}
		base.OnDestroy();
	}

	protected override void Update()
	{
		base.Update();
	}

	private void BuyCloud()
	{
		// The shopping mall call decides whether the purchase goes ahead; the cloud is recorded
		// locally and sent by request only on success.
		if (Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(new PriceBonusData(this.iCloudID, Singleton.DataViewer.EconomyData.GetCloudPrice(this.iCloudID), PriceBonusData.PBDType.PBD_CLOUD)))
		{
			Singleton.DataManager.ProfileManager.Writer.UncoverCloud(this.iCloudID);
			Usefull.Request.PostUncoverCloud(this.iCloudID, Singleton.DataViewer.EconomyData.GetCloudPrice(this.iCloudID), null, null);
			if (base.GetComponentInChildren<EnemyCastleOnMap>() != null)
			{
				base.GetComponentInChildren<EnemyCastleOnMap>().CloudBought();
			}
			SoundManager.PlaySFX("fxGameCloud", false, false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
			this.Hide(0.2f);
		}
		else if (Singleton.GuiManager.Popups.CantorPopup.IsShowOrShowInProgress())
		{
			Singleton.GuiManager.Popups.CantorPopup.OnExchangeComplete += this.CantorPopup_OnExchangeComplete;
		}
		// The story check runs after every attempt, bought or not.
		Singleton.StoryManager.InitialCloudsBoughtCheck();
	}

	private void CantorPopup_OnExchangeComplete(bool success)
	{
		// Unsubscribes first, so each exchange triggers at most one retry whatever its success
		// flag.
		Singleton.GuiManager.Popups.CantorPopup.OnExchangeComplete -= this.CantorPopup_OnExchangeComplete;
		if (Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(new PriceBonusData(this.iCloudID, Singleton.DataViewer.EconomyData.GetCloudPrice(this.iCloudID), PriceBonusData.PBDType.PBD_CLOUD)))
		{
			Singleton.DataManager.ProfileManager.Writer.UncoverCloud(this.iCloudID);
			Usefull.Request.PostUncoverCloud(this.iCloudID, Singleton.DataViewer.EconomyData.GetCloudPrice(this.iCloudID), null, null);
			if (base.GetComponentInChildren<EnemyCastleOnMap>() != null)
			{
				base.GetComponentInChildren<EnemyCastleOnMap>().CloudBought();
			}
			this.Hide(0.2f);
		}
		Singleton.StoryManager.InitialCloudsBoughtCheck();
	}

	private bool IsCloudBought()
	{
		return this.iCloudID == 0 || Singleton.DataManager.ProfileManager.Viewer.IsCloudUncovered(this.iCloudID);
	}

	protected virtual void onButtonClickAction(GameObject go)
	{
		// Below the required radar level, a click only reveals the requirement label; at or above
		// it, the purchase is attempted.
		if (Singleton.DataManager.ProfileManager.Viewer.GetExplorerRoomLevel() < this._iRequiredRadarRoomLvl)
		{
			this.cloudLabel.GetComponent<BaseControl>().Activate(true);
			this.cloudLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("RADAR_LVL_REQ_PRE") + this._iRequiredRadarRoomLvl + Singleton.TextManager.GetText("RADAR_LVL_REQ_POST"), true, false, false, false);
		}
		else
		{
			this.BuyCloud();
		}
	}

	public void TutorialDisableCloud()
	{
		this.cloudLabel.GetComponent<BaseControl>().Activate(false);
		base.GetChildByName("cloudSprite").GetComponent<BaseGraphicControl>().SetColor(this.inactiveCloudColor, true, true, false);
		this.Enable(false);
		if (this._priceControl != null)
		{
			this._priceControl.GetComponent<BaseControl>().Activate(false);
		}
	}
}
