/*
 * Frames a popup window. It sizes a sliced background sprite and lays out the title bar, split
 * line, label, top and bottom decor and close button around it. It also fits four side colliders
 * to cover the scene outside the window. InitWindowBaseControls does the layout, and the
 * SetBackground methods rerun it for a new size. ShowInternal turns the colliders and their press
 * handlers on, and OnHideCompleted and OnDestroy turn them off, with _bCollidersEnable keeping the
 * two in step. The close button, a release on a side collider and the Escape key raise
 * OnUserClosePopupEvent, but only while the control is enabled.
 */
using UnityEngine;

public class PopupBaseControl : BaseControlContainer
{
	public delegate void UserClosePopupHendler();
	
	/// <summary>
	/// Starts with an empty handler, so raising it with no subscribers does not throw.
	/// </summary>
	public event UserClosePopupHendler OnUserClosePopupEvent = delegate { };
	
	
	/// <summary>
	/// When set, InitWindowBaseControls replaces windowSize with the scene size before sizing the
	/// background.
	/// </summary>
	public bool autoFitToScreen = false;
	
	public Vector2 windowSize = new Vector2(1600f, 1000f);
	public GameObject popupBackground;

	public GameObject topWindowBackground;
	public GameObject topWindowSplitLine;
	public GameObject popupLabel;
	public Vector2 popupLabelOffset = Vector2.zero;
	
	/// <summary>
	/// Added to the bottom decor's position at the background's lower edge.
	/// </summary>
	public Vector2 bottmDecorOffset = Vector2.zero;

	public GameObject popupTopDecor; 
	public GameObject popupBottomDecor;
	
	public GameObject popupCloseButton;
	
	/// <summary>
	/// Each assigned side collider needs a GUIWidgetInput; InitWindowBaseControls sizes its
	/// BoxCollider2D to cover the scene outside the window on its side.
	/// </summary>
	public GameObject colliderLeft; 
	public GameObject colliderRight;
	public GameObject colliderTop;
	public GameObject colliderBottom;
	
	/// <summary>
	/// Lets ToggleInternalColliders skip repeat calls, so each press handler is attached at most
	/// once.
	/// </summary>
	private bool _bCollidersEnable = false;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	/// <summary>
	/// Only checks setup. It logs a warning for the popup and for each assigned side collider whose
	/// GUIWidgetInput has blockGestures off, and changes nothing.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		if(GetComponent<GUIWidgetInput>() != null && !GetComponent<GUIWidgetInput>().blockGestures)
		{
			Debug.LogWarning("============== GUI WIDGET INPUT wrong param =============");
		}
		
		if(colliderLeft != null && !colliderLeft.GetComponent<GUIWidgetInput>().blockGestures)
		{
			Debug.LogWarning("============== GUI WIDGET INPUT wrong param =============");
		}
		
		if(colliderRight != null && !colliderRight.GetComponent<GUIWidgetInput>().blockGestures)
		{
			Debug.LogWarning("============== GUI WIDGET INPUT wrong param =============");
		}
		
		if(colliderTop != null && !colliderTop.GetComponent<GUIWidgetInput>().blockGestures)
		{
			Debug.LogWarning("============== GUI WIDGET INPUT wrong param =============");
		}
		
		if(colliderBottom != null && !colliderBottom.GetComponent<GUIWidgetInput>().blockGestures)
		{
			Debug.LogWarning("============== GUI WIDGET INPUT wrong param =============");
		}
	}
	
	/// <summary>
	/// Later steps read positions and sizes set by earlier ones, so the order of the blocks
	/// matters.
	/// </summary>
	public void InitWindowBaseControls()
	{
		if(popupBackground != null)
		{
			if(autoFitToScreen)
			{
				windowSize = Usefull.Sprite.GetSceneSize();	
			}
			
			popupBackground.GetComponent<tk2dSlicedSprite>().dimensions = windowSize;
			
			if(topWindowBackground != null)
			{
				// The title bar is 60 units narrower than the window.
				Usefull.Sprite.ChangeSlicedSpriteWidth(topWindowBackground, windowSize.x - 60f);
				
				// Puts the bar's top flush with the window's top edge and then moves it 35 units
				// lower. With a window 1000 high and a bar 120 high, the bar's centre sits (1000 -
				// 120) / 2 - 35 = 405 above the background's centre.
				Vector3 vTopWindowPosition = popupBackground.transform.localPosition;
				vTopWindowPosition += new Vector3(0.0f, (windowSize.y - topWindowBackground.GetComponent<tk2dSlicedSprite>().dimensions.y) * 0.5f, 0.0f );
				vTopWindowPosition.y -= 35;
				vTopWindowPosition.z = 0.0f;
				Usefull.SetLocalPosition(topWindowBackground, vTopWindowPosition);
			}
			
			if(topWindowSplitLine != null)
			{
				Usefull.Sprite.ChangeSlicedSpriteWidth(topWindowSplitLine, windowSize.x - 60f);
				
				// Placed below the title bar, half of each sprite's height under the bar's centre
				// and then 15 units lower.
				Vector3 vwindowSplitLinePosition = topWindowBackground.transform.localPosition;
				vwindowSplitLinePosition += new Vector3(0.0f, -(topWindowBackground.GetComponent<tk2dSlicedSprite>().dimensions.y + topWindowSplitLine.GetComponent<tk2dSlicedSprite>().dimensions.y) * 0.5f, 0.0f);
				vwindowSplitLinePosition.y -= 15;
				vwindowSplitLinePosition.z = 0.0f;
				Usefull.SetLocalPosition(topWindowSplitLine, vwindowSplitLinePosition);
			}
			
			if(popupLabel != null && topWindowBackground != null)
			{
				Vector3 vPopupLabelPos = (topWindowBackground).transform.localPosition;
				vPopupLabelPos.z = 0.0f;
				vPopupLabelPos.x += popupLabelOffset.x;
				vPopupLabelPos.y += popupLabelOffset.y;
				Usefull.SetLocalPosition(popupLabel, vPopupLabelPos);
				
				// Label text is limited to the window width less 50, e.g. 1550 for a 1600 wide
				// window.
				popupLabel.GetComponent<TextFieldExtension>().maxWidth = (int)(windowSize.x - 50f);
			}
			
			// Read back from the sprite so the remaining steps use the size just applied.
			Vector2 popupBackgroundSize = popupBackground.GetComponent<tk2dSlicedSprite>().dimensions;
			
			if(popupTopDecor != null)
			{
				Usefull.SetLocalPosition(popupTopDecor.gameObject,0.0f, popupBackgroundSize.y * 0.5f);
			}
			if(popupBottomDecor != null)
			{
				Vector3 vBottomDecorPos = new Vector3(0.0f, -popupBackgroundSize.y * 0.5f, 0.0f);
				vBottomDecorPos.z = 0.0f;
				vBottomDecorPos.x += bottmDecorOffset.x;
				vBottomDecorPos.y += bottmDecorOffset.y;
				Usefull.SetLocalPosition(popupBottomDecor.gameObject, vBottomDecorPos);
			}
			
			if(popupCloseButton != null)
			{
				// The scale is read before it is replaced below, so the 75 unit corner inset uses
				// the old scale. A 1600 by 1000 background at scale 1 puts the button at (725,
				// 425).
				float fCloseButtonScale = popupCloseButton.transform.localScale.x;
				Usefull.SetLocalPosition(popupCloseButton.gameObject, popupBackgroundSize * 0.5f - new Vector2(75.0f * fCloseButtonScale, 75.0f * fCloseButtonScale));
				float fButtonScale = popupCloseButton.GetComponent<BaseButton>().GetCurrentDeviceGlobalScaleMultiplier();
				// The scale becomes the inverse of the button's device multiplier, e.g. 0.5 for a
				// multiplier of 2.
				popupCloseButton.transform.localScale = new Vector3(1.0f / fButtonScale, 1.0f / fButtonScale, 1.0f);
				popupCloseButton.GetComponent<GUIWidgetInput>().onClick += OnCloseButtonClick;
			}
			
			
			Vector2 vSceneSize = Usefull.Sprite.GetSceneSize();
			
			
			Vector2 vSceneColliderSize = vSceneSize;
			if(GetComponent<BoxCollider2D>() != null)
			{
				GetComponent<BoxCollider2D>().size = new Vector3(popupBackgroundSize.x, popupBackgroundSize.y);
			}
			
			if(colliderLeft != null)
			{
				
				// Each side collider spans from the window edge to the scene edge at full scene
				// height. With a 2048 wide scene and a 1600 wide window, the left one is 1024 -
				// 800 = 224 wide and centred at -800 - 112 = -912.
				float fColliderLeftWidth = vSceneColliderSize.x / 2.0f - popupBackgroundSize.x / 2.0f;
				if(colliderLeft.GetComponent<BoxCollider2D>() != null)
				{
					colliderLeft.GetComponent<BoxCollider2D>().offset = new Vector2(-popupBackgroundSize.x/2.0f - fColliderLeftWidth / 2.0f, 0.0f);
					colliderLeft.GetComponent<BoxCollider2D>().size = new Vector3(fColliderLeftWidth, vSceneColliderSize.y);
					
				}
			}
			
			if(colliderRight != null)
			{
				
				float fColliderRightWidth = vSceneColliderSize.x / 2.0f - popupBackgroundSize.x / 2.0f;
				if(colliderRight.GetComponent<BoxCollider2D>() != null)
				{
					colliderRight.GetComponent<BoxCollider2D>().offset = new Vector2(popupBackgroundSize.x/2.0f + fColliderRightWidth / 2.0f, 0.0f);
					colliderRight.GetComponent<BoxCollider2D>().size = new Vector3(fColliderRightWidth, vSceneColliderSize.y);
				}
			}
			
			if(colliderTop != null)
			{
				
				// Top and bottom colliders span the full scene width. A 1536 high scene and a 1000
				// high window make each 768 - 500 = 268 high, centred 500 + 134 = 634 from the
				// middle.
				float fColliderTopHeight = vSceneColliderSize.y / 2.0f - popupBackgroundSize.y / 2.0f;
				if(colliderTop.GetComponent<BoxCollider2D>() != null)
				{
					colliderTop.GetComponent<BoxCollider2D>().offset = new Vector2(0.0f, popupBackgroundSize.y/2.0f + fColliderTopHeight / 2.0f);
					colliderTop.GetComponent<BoxCollider2D>().size = new Vector3(vSceneColliderSize.x, fColliderTopHeight);
				}
			}
			
			if(colliderBottom != null)
			{
				
				float fColliderBottomHeight = vSceneColliderSize.y / 2.0f - popupBackgroundSize.y / 2.0f;
				if(colliderBottom.GetComponent<BoxCollider2D>() != null)
				{
					colliderBottom.GetComponent<BoxCollider2D>().offset = new Vector2(0.0f, -popupBackgroundSize.y/2.0f - fColliderBottomHeight / 2.0f);
					colliderBottom.GetComponent<BoxCollider2D>().size = new Vector3(vSceneColliderSize.x, fColliderBottomHeight);
				}
			}
			
		}

		else if(GetComponent<BoxCollider2D>() != null)
		{
			// Without a background, the popup's own collider covers the whole scene.
			Vector2 vSceneColliderSize = Usefull.Sprite.GetSceneSize();
			GetComponent<BoxCollider2D>().size = new Vector3(vSceneColliderSize.x, vSceneColliderSize.y);
		}
		
		// The collider flag is left to ToggleInternalColliders, which turns the colliders and
		// their handlers on when the popup is shown.
	}
	
	public void RefreshCloseButton()
	{
		if(popupCloseButton != null)
		{
			
		}
	}
	
	protected override void ShowInternal(float fadingTime)
	{
		base.ShowInternal(fadingTime);
		// Colliders and their press handlers follow visibility: they are on from here and off once
		// hiding completes.
		ToggleInternalColliders(true);
	}
	
	protected override void OnHideCompleted()
	{
		ToggleInternalColliders(false);
		
		base.OnHideCompleted();
	}
	
	protected override void OnDestroy()
	{
		if(popupCloseButton != null)
		{
			GUIWidgetInput gii = popupCloseButton.GetComponent<GUIWidgetInput>();
			if(gii != null)
				gii.onClick -= OnCloseButtonClick;
		}
		
		ToggleInternalColliders(false);
	}
	
	
	/// <summary>
	/// Only raises OnUserClosePopupEvent; this control does not hide itself.
	/// </summary>
	protected virtual void OnCloseButtonClick( GameObject button )
	{
		if(!IsEnabled())
			return;
		
		OnUserClosePopupEvent();
	}
	
	
	protected virtual void OnColliderPress(GUIWidgetInput.PressDesc pressDesc)
	{
		if(!IsEnabled())
			return;
		
		// Only a release closes, so a touch outside the window does nothing until it is lifted.
		if(pressDesc.pressState == GUIWidgetInput.PressDesc.PressState.RELEASE)
		{
			OnUserClosePopupEvent();
		}
	}

	protected override void Update()
	{
		base.Update();
		
		// Escape closes only an enabled popup that has a top collider. When the popup has an
		// owner, that owner must also be the current popup, so popups beneath it ignore the key.
		if (Input.GetKeyUp(KeyCode.Escape))
		{ 
			if(!IsEnabled())
				return;
			
			if(colliderTop == null)
				return;
			
			if(owner != null && owner.gameObject != Singleton.GuiManager.Popups.currentPopup.gameObject)
				return;
			
			OnUserClosePopupEvent();
		}
		
		
	}
	
	protected void  ToggleInternalColliders(bool bEnable)
	{
		// Returns early when the state is unchanged, so each += stays matched by a single -=.
		if(bEnable ==  _bCollidersEnable)
		{
			return;
		}
			
		if(GetComponent<BoxCollider2D>() != null)
		{
			GetComponent<BoxCollider2D>().enabled = bEnable;
		}
		
		if(colliderLeft != null)
		{
			if(GetComponent<BoxCollider2D>() != null)
			{
				colliderLeft.GetComponent<BoxCollider2D>().enabled = bEnable;
			}
			
			if(bEnable)
				colliderLeft.GetComponent<GUIWidgetInput>().onPress += OnColliderPress;
			else
				colliderLeft.GetComponent<GUIWidgetInput>().onPress -= OnColliderPress;
		}
		
		if(colliderRight != null)
		{
			if(GetComponent<BoxCollider2D>() != null)
			{
				colliderRight.GetComponent<BoxCollider2D>().enabled = bEnable;
			}
			
			if(bEnable)
				colliderRight.GetComponent<GUIWidgetInput>().onPress += OnColliderPress;
			else
				colliderRight.GetComponent<GUIWidgetInput>().onPress -= OnColliderPress;
		}
		
		if(colliderTop != null)
		{ 
			if(GetComponent<BoxCollider2D>() != null)
			{
				colliderTop.GetComponent<BoxCollider2D>().enabled = bEnable;
			}
			
			if(bEnable)
				colliderTop.GetComponent<GUIWidgetInput>().onPress += OnColliderPress;
			else
				colliderTop.GetComponent<GUIWidgetInput>().onPress -= OnColliderPress;
		}
		
		if(colliderBottom != null)
		{
			if(GetComponent<BoxCollider2D>() != null)
			{
				colliderBottom.GetComponent<BoxCollider2D>().enabled = bEnable;
			}
			
			if(bEnable)
				colliderBottom.GetComponent<GUIWidgetInput>().onPress += OnColliderPress;
			else
				colliderBottom.GetComponent<GUIWidgetInput>().onPress -= OnColliderPress;
		}
		
		_bCollidersEnable = bEnable;
	}
	
	/// <summary>
	/// Sets the sprite and windowSize, then reruns the whole layout. With autoFitToScreen on, the
	/// layout replaces the size with the scene size.
	/// </summary>
	public void SetBackgroundSize( Vector2 v2Dimensions )
	{
		if(popupBackground != null)
		{
			popupBackground.GetComponent<tk2dSlicedSprite>().dimensions = v2Dimensions;
			windowSize = v2Dimensions;
		}
		
		InitWindowBaseControls();
	}
	
	/// <summary>
	/// Keeps the current height and goes through SetBackgroundSize; it does nothing without a
	/// background.
	/// </summary>
	public void SetBackgroundWidth( float fWidth )
	{
		if(popupBackground != null)
		{
			Vector2 vDimensions = popupBackground.GetComponent<tk2dSlicedSprite>().dimensions;
			vDimensions.x = fWidth;
			SetBackgroundSize(vDimensions);
		}
	}
	
	public void SetBackgroundHeight( float fHeight )
	{
		if(popupBackground != null)
		{
			Vector2 vDimensions = popupBackground.GetComponent<tk2dSlicedSprite>().dimensions;
			vDimensions.y = fHeight;
			SetBackgroundSize(vDimensions);
		}
	}
};
