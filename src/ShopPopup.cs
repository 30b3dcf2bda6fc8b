/*
 * Runs a shop window with category tabs, a back button, gold, mana and gem counters, and tab
 * content that slides sideways. ShowWindow reads ShopPpopupParams and passes through
 * ShowWindowInternal and InitPopup to SwitchTab. SwitchTab picks the tab, the title and the back
 * button and works out that tab's slide range. Slide gestures over slideArea and resource changes
 * are handled only between show and hide. Slide turns a screen-pixel drag into local units and
 * clamps the tab between the bounds SwitchTab set.
 */
using UnityEngine;
using static Gestures;

public class ShopPopup : BasePopup
{
	/// <summary>
	/// Each value is matched against ShopCategoryExtension.shopCategory on the objects in shopTabs.
	/// </summary>
	public enum EShopCategory
	{
		SHOP_MAIN = 0,
		SHOP_TREASURES,
		SHOP_RESOURCES,
		SHOP_DEFENCE,
		SHOP_ATACK,
		SHOP_FORTIFICATIONS,
	};
	
	public class ShopPpopupParams : BasePopup.PopupParams
	{
		public EShopCategory	InitTab;
		/// <summary>
		/// Added to the tab's x position before it is clamped into the slide range.
		/// </summary>
		public int				iInitSlideOffet;
		public bool				bCanChangeCategory = true;
	
		public ShopPpopupParams( EShopCategory initTab = EShopCategory.SHOP_MAIN, int iSlideOffset = 0, bool canChangeCategory = true, float fadeTime = 0.2f) : base (fadeTime)
		{
			InitTab = initTab;
			iInitSlideOffet = iSlideOffset;
			bCanChangeCategory = canChangeCategory;
		}
	};
	
	
	public GameObject[] shopTabs;
	public GameObject	backButton;
	
	public GameObject 	goldContainer;
	public GameObject 	gemsContainer;
	public GameObject 	manaContainer;
	
	public GameObject	slideArea;
	
	/// <summary>
	/// The tab that Slide moves.
	/// </summary>
	EShopCategory	currentTab = EShopCategory.SHOP_MAIN;
	
	/// <summary>
	/// Clamp range for the current tab's x position; both stay 0 for a tab without an EndSlideNode
	/// child.
	/// </summary>
	float fMinSlidePosition = 0.0f;
	float fMaxSlidePosition = 0.0f;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
	}
	
	protected override void OnDestroy()
	{
		if(Singleton.IsValid)
		{
			Singleton.InputHandler.SlideGesture.OnGestureSlide -= OnGestureSlide;
			Singleton.ResourceManager.OnResourceCountChanged -= OnResourceCountChanged;
		}
		
		base.OnDestroy();
	}
	
	public override void ShowWindow( BasePopup.PopupParams showParams )
	{
		base.ShowWindow(showParams);
		
		ShowWindowInternal(((ShopPpopupParams)showParams).InitTab, ((ShopPpopupParams)showParams).iInitSlideOffet, ((ShopPpopupParams)showParams).bCanChangeCategory, ((ShopPpopupParams)showParams).fFadingTime);
	}
	
	/// <summary>
	/// Handlers are added on every show and removed again on hide.
	/// </summary>
	protected void ShowWindowInternal( EShopCategory initTab, int iSlideOffset, bool bCanChangeCategory, float fFadeTime )
	{
		base.ShowWindowInternal(fFadeTime);
		
		InitPopup(initTab, iSlideOffset, bCanChangeCategory);
		
		Singleton.InputHandler.SlideGesture.OnGestureSlide += OnGestureSlide;
		Singleton.ResourceManager.OnResourceCountChanged += OnResourceCountChanged;
	}
	
	
	void InitPopup( EShopCategory initTab = EShopCategory.SHOP_MAIN, int iSlideOffset = 0, bool bCanChangeCategory = true )
	{
		SwitchTab(initTab, iSlideOffset);
			
		RefreshResourceLabels();
		
		// Runs after SwitchTab, which shows the back button for any tab but the main one.
		if(!bCanChangeCategory)
			backButton.GetComponent<BaseControl>().Activate(false);
	}
	
	void RefreshResourceLabels()
	{
		// Nothing is refreshed unless all three containers are set; gems are shown with capacity
		// 0.
		if(goldContainer != null && manaContainer != null && gemsContainer != null)
		{
			goldContainer.GetComponent<ResourceControl>().SetResourceButton (Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.GOLD),
																				 Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.GOLD), false);
			
			manaContainer.GetComponent<ResourceControl>().SetResourceButton (Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.MANA),
																				 Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.MANA), false);
			
			gemsContainer.GetComponent<ResourceControl>().SetResourceButton (Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.RUBY),0, false);
			
			goldContainer.transform.parent.GetComponent<BaseControlContainer>().AlignControls();
		}
	}
	
	void SwitchTab( EShopCategory categoryTab, int iSlideOffset = 0 )
	{
		currentTab = categoryTab;
		
		string labelToTranslate = string.Empty;
		
		switch(currentTab)
		{
			case EShopCategory.SHOP_MAIN:
				labelToTranslate = "MAINBTNSHOP";
				break;
			
			case EShopCategory.SHOP_TREASURES:
				labelToTranslate = "SHOPPOPUPCATEGORIES_1";
				break;
			
			case EShopCategory.SHOP_RESOURCES:
				labelToTranslate = "SHOPPOPUPCATEGORIES_5";
				break;
			
			case EShopCategory.SHOP_DEFENCE:
				labelToTranslate = "SHOPPOPUPCATEGORIES_3";
				break;
			
			case EShopCategory.SHOP_ATACK:
				labelToTranslate = "SHOPPOPUPCATEGORIES_2";
				break;
			
			case EShopCategory.SHOP_FORTIFICATIONS:
				labelToTranslate = "SHOPPOPUPCATEGORIES_4";
				break;
		}
		// The title key goes on the label of the PopupBaseControl on popupBaseControls.
		popupBaseControls.GetComponent<PopupBaseControl>().popupLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(labelToTranslate, true, false, false, false);
		
		// Every tab is hidden first, then only the chosen one is shown.
		for(int i = 0; i < shopTabs.Length; ++i)
		{
			shopTabs[i].GetComponent<BaseControl>().Activate(false);
		}
		
		backButton.GetComponent<BaseControl>().Activate(!(categoryTab == EShopCategory.SHOP_MAIN));
		
		GetCategoryTab(categoryTab).GetComponent<BaseControl>().Activate(true);
			
		if(GetCategoryTab(categoryTab).GetComponent<BaseControlContainer>().GetChildByName("EndSlideNode") != null)
		{
			// The layout is reset before any position is read for the range.
			GetCategoryTab(categoryTab).GetComponent<ControlLayoutExtension>().ResetLayout();
			
			// The tab's current x becomes the right bound. A tab at x 100 with EndSlideNode at
			// 1500 gives a max of 100 and a min of 100 - (1500 + 200) = -1600.
			fMaxSlidePosition = GetCategoryTab(categoryTab).transform.localPosition.x;
			fMinSlidePosition = fMaxSlidePosition - (GetCategoryTab(categoryTab).GetComponent<BaseControlContainer>().GetChildByName("EndSlideNode").transform.localPosition.x + 2.0f * fMaxSlidePosition);
			
			// The requested offset is applied, then Slide(0) clamps the result into the range.
			Usefull.MoveLocalPosition(GetCategoryTab(categoryTab), (float)iSlideOffset, 0.0f);
			
			Slide(0.0f);
		}
		else
		{
			fMinSlidePosition = 0.0f;
			fMaxSlidePosition = 0.0f;
		}
	}
	
	protected override void HideInternal(float fadingTime)
	{
		// Removing the handlers before the base hide stops slides and resource updates from
		// reaching a hidden shop.
		Singleton.InputHandler.SlideGesture.OnGestureSlide -= OnGestureSlide;
		Singleton.ResourceManager.OnResourceCountChanged -= OnResourceCountChanged;
		
		base.HideInternal(fadingTime);
	}
	
	void OnGestureSlide(ref Gestures.Slide.GestureSlideDesc slideDescription)
	{
		// Only moving slides whose selected object is slideArea count, and only their horizontal
		// delta is used.
		if(slideDescription.selectedObject != slideArea)
			return;
		
		if(slideDescription.slidePhase == Gestures.Slide.SlidePhase.SLIDE_MOVED)
		{
			Slide(slideDescription.screenPositionDelta.x);
		}
	}
	
	void OnResourceCountChanged()
	{
		RefreshResourceLabels();
	}
	
	void Slide( float fSlideX )
	{
		// Converts pixels to local units: the drag is scaled by scene width over screen width,
		// then divided by the device scale multiplier. A 2048 wide scene on a 1024 pixel screen
		// with multiplier 1 turns 10 pixels into 20 units.
		float fWorldX = fSlideX * Usefull.Sprite.GetSceneSize().x / Screen.width / GetCurrentDeviceGlobalScaleMultiplier();
		
		float fShopCategoryPosition = GetCategoryTab(currentTab).transform.localPosition.x + fWorldX;
		// When both bounds are 0, the tab is held at x 0.
		fShopCategoryPosition = Mathf.Clamp(fShopCategoryPosition, fMinSlidePosition, fMaxSlidePosition);
		
		Usefull.SetLocalPosition(GetCategoryTab(currentTab), new Vector3(fShopCategoryPosition,GetCategoryTab(currentTab).transform.localPosition.y, 0.0f));
	}
	
	/// <summary>
	/// Returns the first tab whose category matches, or null when none does.
	/// </summary>
	GameObject GetCategoryTab( EShopCategory category )
	{
		for(int i = 0; i < shopTabs.Length; ++i)
		{
			if(shopTabs[i].GetComponent<ShopCategoryExtension>().shopCategory == category)
				return shopTabs[i];
		}
		
		return null;
	}

	protected override void OnWindowButtonClick( GameObject button )
	{
		base.OnWindowButtonClick (button);
		
		// Any button carrying ShopCategoryExtension opens its category at offset 0; the back
		// button returns to the main tab.
		if(button.GetComponent<ShopCategoryExtension>() != null)
		{
			SwitchTab(button.GetComponent<ShopCategoryExtension>().shopCategory, 0);
			
			return;
		}
		
		switch(button.name)
		{
			case "_backButton":
			{
				SwitchTab(EShopCategory.SHOP_MAIN, 0);
				break;
			}
		}
	}
};
