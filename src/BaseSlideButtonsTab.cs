/*
 * Runs a horizontally scrolling row with a fixed number of button objects, reused as a cycled
 * list: a button pushed past either end jumps to the other end and gets a new item ID from its
 * position. Drag gestures move the row and leave a speed that keeps it gliding after release,
 * while SlideToItem eases the row toward one item. The scroll offset stays between zero and a
 * maximum set by SetButtonsCount or OnFoundResult. Reaching that maximum calls CallForMoreItems,
 * which subclasses override. Init lays out the buttons and the wrap bounds that sliding relies on.
 */
using UnityEngine;

public class BaseSlideButtonsTab : BaseControlContainer
{
	public bool blockSlide { get; set; }
	
	public GameObject ownerPopup;
	public GameObject buttonInstance;
	public GameObject[] slideButtons;
	
	public int iButtonsCount = 6;
	
	protected Vector2 buttonAnchor = new Vector2( 0, 0 );
	protected Vector2 v2SwitchLevelButtonBounds = new Vector2( 0, 0 );
	
	protected float buttonWidth = 380.0f;
	/// <summary>
	/// Extra distance added to each computed maximum scroll position; it is not assigned in this
	/// class.
	/// </summary>
	protected float maxPositionOffeset;
	
	/// <summary>
	/// Current scroll offset of the row; SlideButtons keeps it between 0 and _fMaxPosition, and it
	/// grows as the buttons move left.
	/// </summary>
	protected float _fButtonsHorizontalPosition;
	
	protected float _fMaxPosition;
	protected float _fSlideSpeed;
	protected float _fSlideDistance;
	
	protected bool _bAutoSlide;
	protected bool _bWaitForMoreItems = true;
	protected bool _bLastItemWasDownloaded = true;
	
	/// <summary>
	/// Target item for SlideToItem, where 0 means no target.
	/// </summary>
	protected int _iSlideToItem;
	/// <summary>
	/// Slot 0 reuses buttonInstance itself, so only the slots from this index on are cloned and
	/// later destroyed.
	/// </summary>
	protected int _iFirstInstanceIndex = 1;
	
	protected override void Awake()
	{
		base.Awake();
		
		slideButtons = new GameObject[iButtonsCount];
		
		if( _iFirstInstanceIndex > 0 )
		{
			slideButtons[ 0 ] = buttonInstance;
		}
		for( int a = _iFirstInstanceIndex; a < slideButtons.Length; a++ )
		{
			// Each clone is parented to this object and registered as a child control of this
			// container.
			GameObject newButton = Instantiate( buttonInstance );
			newButton.transform.parent = gameObject.transform;
			newButton.transform.localScale = buttonInstance.transform.localScale;
			newButton.name = "slideButton_" + a;
			
			slideButtons[ a ] = newButton;
			
			BaseControl newButtonControl = newButton.GetComponent <BaseControl>();
			AddControlToParent( newButtonControl );
			newButtonControl.InitControl( false );
		}
	}
	
	protected override void Start()
	{
		base.Start();
		
		for( int a = _iFirstInstanceIndex; a < slideButtons.Length; a++ )
		{
			// Clones copied the template's scale in Awake; here they are reset to unit scale,
			// while slot 0 keeps its own.
			slideButtons[a].transform.localScale = Vector3.one;
		}
	}
	
	protected override void OnDestroy ()
	{
		for( int a = _iFirstInstanceIndex; a < slideButtons.Length; a++ )
		{
			// Only the clones are destroyed; the template in slot 0 is left alone.
			Destroy( slideButtons[ a ] );
		}
		
		base.OnDestroy();
	}
	
	public virtual void Init( Vector2 v2ViewportAnchor )
	{
		// Example: with viewport anchor -1000 and width 380, the first button centre is at -790;
		// for six buttons the wrap bounds are +1140 and -1140, half the row span.
		buttonAnchor = new Vector2( v2ViewportAnchor.x + buttonWidth / 2 + 20, 0 );
		v2SwitchLevelButtonBounds = new Vector2( slideButtons.Length * buttonWidth / 2, -slideButtons.Length * buttonWidth / 2 );
		
		_fButtonsHorizontalPosition = 0.0f;
		_fSlideSpeed = 0.0f;
		_bAutoSlide = false;
		_bWaitForMoreItems = false;
		_bLastItemWasDownloaded = false;
		
		// Buttons are placed one width apart from the anchor, which is the layout the ID formula
		// in SlideButtons assumes; their IDs stay -10 until results arrive.
		for( int a = 0; a < slideButtons.Length; a++ )
		{
			float zDepth = slideButtons[a].transform.localPosition.z;
			slideButtons[a].transform.localPosition = new Vector3( buttonAnchor.x + buttonWidth * a, buttonAnchor.y, zDepth );
			slideButtons[a].GetComponent<BaseSlideButton>().ID = -10;
		}
		
		CallForMoreItems();
	}
	
	public virtual void DeInit()
	{
	}
	
	protected override void ShowInternal (float fadingTime)
	{
		base.ShowInternal( fadingTime );
	}
	
	protected override void HideInternal (float fadingTime)
	{
		// Subclass cleanup in DeInit runs before the base hide.
		DeInit();
		
		base.HideInternal( fadingTime );
	}
	
	public void SetButtonsCount( int iCount )
	{
		// Example: 6 items, width 380 and no offset give 760; four or fewer items give 0, so the
		// row cannot scroll.
		_fMaxPosition = buttonWidth * (iCount - 4) + maxPositionOffeset;
		if( _fMaxPosition < 0.0f )
		{
			_fMaxPosition = 0.0f;
		}
	}
	
	public void SlideToItem( int iItemID )
	{
		_iSlideToItem = iItemID;
		_bAutoSlide = true;
	}
	
	protected virtual void ButtonsStoped()
	{
	}
	
	protected override void Update()
	{
		base.Update();
		
		// A nonzero _iSlideToItem selects eased sliding toward that item; otherwise _bAutoSlide
		// means gliding on the remaining drag speed.
		if( _iSlideToItem != 0 )
		{
			if( _bAutoSlide )
			{
				float fTargetPosition = (_iSlideToItem - 1) * buttonWidth + buttonAnchor.x;
				
				if( _fButtonsHorizontalPosition < fTargetPosition ) //- prevete sliding after position i reached
				{
					// Each frame covers 5% of the remaining distance, so the row slows near the
					// target; it stops once a step falls below one unit or the target is reached
					// or passed.
					float fMove = (fTargetPosition - _fButtonsHorizontalPosition) * 0.05f;
					SlideButtons( -fMove );
					
					if( Mathf.Abs( fMove ) < 1.0f  )
					{
						_bAutoSlide = false;
						_iSlideToItem = 0;
						
						ButtonsStoped();
					}
				}
				else
				{
					_bAutoSlide = false;
					_iSlideToItem = 0;
					
					ButtonsStoped();
				}
			}
		}
		else if( _bAutoSlide )
		{
			if( Mathf.Abs( _fSlideSpeed ) < 1.0f )
			{
				_bAutoSlide = false;
				
				_fSlideSpeed = 0.0f;
			
				ButtonsStoped();
			}
			else
			{
				// The speed decays by 3% per frame; a starting speed of 10 falls below 1 after
				// about 76 frames.
				_fSlideSpeed *= 0.97f;
			
				SlideButtons( _fSlideSpeed );
			}
		}
	}
	
	protected void OnFoundResult( bool bSuccess, int availableResults, int totalResults, int iFirstLoadedItem )
	{
		if( bSuccess )
		{
			// Example: 10 results, width 380, anchor -790 and no offset give 9*380 - 1580 = 1840.
			_fMaxPosition = (availableResults - 1) * buttonWidth + buttonAnchor.x * 2 + maxPositionOffeset;
			if( _fMaxPosition < 0.0f )
			{
				_fMaxPosition = 0.0f;
			}
			
			_bAutoSlide = true;
			
			// The end counts as reached when the first loaded index equals the total count.
			_bLastItemWasDownloaded = (iFirstLoadedItem == totalResults);
			
			// Near the start the buttons still sit in their Init order, so each ID is simply its
			// slot index.
			if( _fButtonsHorizontalPosition < 100 ) //- first siteboard loaded
			{
				for( int a = 0; a < slideButtons.Length; a++ )
				{
					slideButtons[a].GetComponent<BaseSlideButton>().ID = -1;
					slideButtons[a].GetComponent<BaseSlideButton>().ID = a;
				}
			}
			else
			{
				int iMostLeftSlide = -1;
				float minDist = 100000f;

				// Otherwise IDs continue from iFirstLoadedItem, starting at the leftmost button
				// right of this threshold. Wrapping keeps the slots in cyclic order, so walking
				// from that slot to the end and then from slot 0 visits the buttons left to right.
				float buttonPartialVisible = -buttonAnchor.x + buttonWidth/2;
				for( int n = 0; n < slideButtons.Length; n++ )
				{
					if( slideButtons[n].transform.localPosition.x > buttonPartialVisible )
					{
						if( slideButtons[n].transform.localPosition.x < minDist )
						{
							minDist = slideButtons[n].transform.localPosition.x;
							iMostLeftSlide = n;
						}
					}
				}
				
				if( iMostLeftSlide != -1 )
				{
					int iD = iFirstLoadedItem;
					for( int n = iMostLeftSlide; n < slideButtons.Length; n++ )
					{
						if( slideButtons[n].transform.localPosition.x > buttonPartialVisible )
						{
							slideButtons[n].GetComponent<BaseSlideButton>().ID = iD;
							++iD;
						}
					}
					
					for( int n = 0; n < iMostLeftSlide; n++ )
					{
						if( slideButtons[n].transform.localPosition.x > buttonPartialVisible )
						{
							slideButtons[n].GetComponent<BaseSlideButton>().ID = iD;
							++iD;
						}
					}
				}
			}
		}
		
		// This flag is cleared whether or not the request succeeded.
		_bWaitForMoreItems = false;
	}
	
	protected virtual void OnSlideGesture( ref Gestures.Slide.GestureSlideDesc slideDescription )
	{
		if( blockSlide )
		{
			return;
		}
		
		// Gestures are ignored unless the owning popup is the one the GUI manager currently shows.
		if( Singleton.GuiManager.Popups.currentPopup != ownerPopup.GetComponent<BasePopup>() )
		{
			return;
		}
		
		if( slideDescription.slidePhase == Gestures.Slide.SlidePhase.SLIDE_BEGAN )
		{
			_bAutoSlide = false;
			_fSlideDistance = 0.0f;
			
			
			// A touch that lands while the row still glides faster than 5 units per frame only
			// stops the glide, so the buttons ignore the next release.
			bool isGlideStop = Mathf.Abs( _fSlideSpeed ) > 5.0f;

			for( int n = 0; n < slideButtons.Length; n++ )
			{
				slideButtons[n].GetComponent<BaseSlideButton>().ignoreNexReleaseButtonEvent = isGlideStop;
			}
		}
		else if( slideDescription.slidePhase == Gestures.Slide.SlidePhase.SLIDE_MOVED )
		{
			_bAutoSlide = false;
			
			// Converts the touch delta from screen pixels to scene units, divides it by the device
			// scale multiplier, and keeps it as the speed for the glide after release.
			_fSlideSpeed = slideDescription.screenPositionDelta.x * Usefull.Sprite.GetSceneSize().x / Screen.width / GetCurrentDeviceGlobalScaleMultiplier();
			_fSlideDistance += Mathf.Abs( _fSlideSpeed );
			
			SlideButtons( _fSlideSpeed );
			// After 25 units of dragging, a release no longer counts as a button press; setting
			// the distance to 1000000 latches this, so the loop runs once per drag.
			if( _fSlideDistance > 25.0f && _fSlideDistance < 1000000.0f )
			{
				for( int n = 0; n < slideButtons.Length; n++ )
				{
					slideButtons[n].GetComponent<BaseSlideButton>().ignoreNexReleaseButtonEvent = true;
				}
				
				_fSlideDistance = 1000000.0f;
			}
		}
		else if( slideDescription.slidePhase == Gestures.Slide.SlidePhase.SLIDE_ENDED )
		{
			// Release hands the last drag speed to the glide in Update.
			_bAutoSlide = true;
		
			if( _fSlideDistance > 25.0f )
			{
				for( int n = 0; n < slideButtons.Length; n++ )
				{
					slideButtons[n].GetComponent<BaseSlideButton>().ignoreNexReleaseButtonEvent = false;
				}
			}
		}
	}
	
	protected virtual float SlideButtons( float fMoveX )
	{
		// Moves this small are dropped and return 0.
		if( Mathf.Abs( fMoveX ) < 0.01f )
		{
			return 0.0f;
		}
		
		// A positive fMoveX moves the buttons right and lowers the offset. At either limit the
		// move is cut to what remains, and reaching the maximum also stops all sliding and asks
		// for more items.
		if( _fButtonsHorizontalPosition - fMoveX < 0 )
		{
			fMoveX = _fButtonsHorizontalPosition;
			_fButtonsHorizontalPosition = 0;
		}
		else if( _fButtonsHorizontalPosition - fMoveX > _fMaxPosition )
		{
			fMoveX = _fButtonsHorizontalPosition - _fMaxPosition;
			_fButtonsHorizontalPosition = _fMaxPosition;
			
			_bAutoSlide = false;
			_fSlideSpeed = 0.0f;
			_iSlideToItem = 0;

			CallForMoreItems();
		}
		else
		{
			_fButtonsHorizontalPosition -= fMoveX;
		}
		
		for( int a = 0; a < slideButtons.Length; a++ )
		{
			slideButtons[a].transform.localPosition += new Vector3( fMoveX, 0, 0 );
			
			// switch position of button, to create cycled list
			if( slideButtons[a].transform.localPosition.x > v2SwitchLevelButtonBounds.x )
			{
				slideButtons[a].transform.localPosition -= new Vector3( buttonWidth * slideButtons.Length, 0, 0 );
				
				// The new ID comes from the button's absolute position: floor((offset + x -
				// anchor.x + width/2) / width), with anything below 0 shown as -1. Example: offset
				// 1000, x 1130, anchor -790 and width 380 give floor(3110/380) = 8.
				float curPos = _fButtonsHorizontalPosition + slideButtons[a].transform.localPosition.x;
				float newPos = curPos - buttonAnchor.x + buttonWidth * 0.5f;
				float newVal = newPos / buttonWidth;
				
				int newID = (int)Mathf.Floor( newVal );
				if( newID < 0 )
				{
					newID = -1;
				}
				
				slideButtons[a].GetComponent<BaseSlideButton>().ID = newID;
			}
			else if( slideButtons[a].transform.localPosition.x < v2SwitchLevelButtonBounds.y )
			{
				slideButtons[a].transform.localPosition += new Vector3( buttonWidth * slideButtons.Length, 0, 0 );
				
				float curPos = _fButtonsHorizontalPosition + slideButtons[a].transform.localPosition.x;
				float newPos = curPos - buttonAnchor.x + buttonWidth * 0.5f;
				float newVal = newPos / buttonWidth;
				
				int newID = (int)Mathf.Floor( newVal );
				if( newID < 0 )
				{
					newID = -1;
				}
				
				slideButtons[a].GetComponent<BaseSlideButton>().ID = newID;
			}
		}
		
		// Returns the move actually applied after clamping.
		return fMoveX;
	}
	
	protected virtual void CallForMoreItems()
	{
		
	}
	
	public virtual int GetItemsListCount()
	{
		return 0;
	}
}
