/*
 * Keeps the castle scene's room objects in step with the castle data. It loads rooms from the
 * player profile, a downloaded enemy castle or a replay, and in the main scene it lets the player
 * select, drag, buy, upgrade, boost and collect from rooms. Committed changes go through
 * Singleton.DataManager.CastleManager.Writer, are posted with Usefull.Request, are pushed with
 * PushImmediatelyProfileData and are announced through OnCastleRoomEvent. A RoomGridData occupancy
 * grid, rebuilt from myCastle.Rooms after each committed move or purchase, decides whether a
 * dragged room overlaps another. Initialize must run first; OnSceneLoad then finds the castle, and
 * its PROGRESS phase loads the rooms and builds the grid through InitializeCastle.
 */
using UnityEngine;

using System.Collections.Generic;
using System;
using System.Globalization;

using static DataManager;
using RoomData = DataManager.CastleDataManager.CastleData.RoomData;
using ProductionRoomData = DataManager.CastleDataManager.CastleData.ProductionRoomData;
using RoomType = DataManager.CastleDataManager.CastleData.RoomType;

/// <summary>
/// A plain class with no Unity base type, so its Update only runs when something calls it each
/// frame. It reaches every other system through Singleton.
/// </summary>
public class CastleManager{

	#region Public enums

	/// <summary>
	/// Picks which data LoadCastleFromSource reads: the player's profile castle, the enemy castle
	/// viewer filled by a download, or the replay data.
	/// </summary>
	public enum CastleSource {
		CASTLE_FROM_PROFILE,
		CASTLE_FROM_CLOUD,
		CASTLE_FROM_REPLAY
	}

	/// <summary>
	/// Sent with the affected room object through OnCastleRoomEvent. ROOM_MOVED_TO_* and
	/// ROOM_PUT_DOWN are raised only while a new, unbought room is being placed, and ROOM_PLACED is
	/// raised when a move or a purchase is committed.
	/// </summary>
	public enum RoomEventType {
		ROOM_CREATED,
		ROOM_PLACED,
		ROOM_CANCELED,
		ROOM_MOVED_TO_VALID_POSITION,
		ROOM_MOVED_TO_INVALID_POSITION,
		ROOM_SELECTED,
		ROOM_DESELECTED,
		ROOM_CONSTRUCTION_FINISHED,
		ROOM_UPGRADED,
		ROOM_BOOSTED,
		ROOM_REMOVED,
		ROOM_PUT_DOWN
	}
	
	/// <summary>
	/// Raised through SiEventManager after a load has finished creating and setting up the room
	/// objects.
	/// </summary>
	public enum CastleLoaded{
		DONE
	}
	#endregion
	
	#region Events
	/// <summary>
	/// Starts with an empty delegate, so it can be raised without a null check even when nothing
	/// has subscribed.
	/// </summary>
	public event CastleRoomEvent OnCastleRoomEvent = delegate {};
	#endregion
	
	/// <summary>
	/// Room object that is highlighted now, or null when nothing is selected. RoomSelectHandler is
	/// the main place that switches it and keeps the highlight colour in step.
	/// </summary>
	private GameObject _currentlySelectedRoom;
	/// <summary>
	/// Room created by InstantiateNewRoom that has not been bought yet. It is cleared when
	/// ConfirmNewRoomPlacement or the exchange callback buys it, or when AbortInsertingNewRoom
	/// destroys it.
	/// </summary>
	private GameObject _insertedRoom;
	
	/// <summary>
	/// Position of the selected room when its drag started; an invalid drop sends an existing room
	/// back here.
	/// </summary>
	private Vector3 _vPreviousValidRoomPosition;
	
	/// <summary>
	/// True from InstantiateNewRoom until the pending room is bought or aborted. While it is set,
	/// drops only raise events and persist nothing, and the drop and reinforcement paths skip
	/// rebuilding the grid, so the pending room's tiles stay out of _gridData.
	/// </summary>
	private bool _NewRoomSituationOccured;	
	/// <summary>
	/// Set by RoomDragStartHandler for the selected room and cleared on drop; other code reads it
	/// through IsRoomDragInProgress.
	/// </summary>
	private bool _bRoomDragInProgress;
	
	/// <summary>
	/// Factor applied to productionRate for the part of the elapsed time that falls before
	/// BoostFinishTime.
	/// </summary>
	private const int BOOST_MULTIPLIER = 2;
	
	/// <summary>
	/// Rooms whose construction timer EditUpdate checks every frame. It is filled from the data
	/// viewer when edit mode starts and appended to whenever a build or an upgrade starts.
	/// </summary>
	private List<RoomData> _inConstructionRoomsList = new List<RoomData>();
	/// <summary>
	/// Production rooms whose stored amount EditUpdate refreshes and
	/// CollectResourcesFromProductionRoom searches by name; reloaded from the viewer after each
	/// purchase.
	/// </summary>
	private List<ProductionRoomData> _productionRoomsList = new List<ProductionRoomData>();
	
	/// <summary>
	/// True once a load has finished; OnSceneLoad resets it at the start of every scene.
	/// </summary>
	private bool _bInitialized = false;
	
	/// <summary>
	/// Castle component of the scene object named "castle", found again on each scene load. Its
	/// Rooms list is the source for the grid and for every room lookup by name.
	/// </summary>
	public Castle myCastle;
	public DestroyCache destroyCache;
	
	/// <summary>
	/// Cell geometry used to snap room positions and to map world positions to grid indexes. It is
	/// created in Initialize and anchored at the castle position on each scene load.
	/// </summary>
	public GridLayout gridLayout;

	/// <summary>
	/// Occupancy grid for the current castle. InitializeCastle replaces it, and it is rebuilt after
	/// each committed move or purchase.
	/// </summary>
	private RoomGridData _gridData;
	
	#region Delegates
	
	public delegate void CastleRoomEvent(RoomEventType roomEventState,GameObject roomRef);
	#endregion
	
	public class CastleData
	{
		public List<PlayerJSONProfile.CastleData.RoomData> Rooms = new List<PlayerJSONProfile.CastleData.RoomData>();
		
		public void Clear() {
			Rooms = null;
		}
	}

	/// <summary>
	/// Maps each grid cell to the tile object that covers it. RoomsGrid is indexed [horizontal,
	/// vertical], so x comes first, and a null cell is free. Apart from RemoveRoomFromTilesGrid at
	/// drag start, callers refresh it by clearing it and rebuilding it from myCastle.Rooms.
	/// </summary>
	public class RoomGridData
	{
		public GameObject[,] RoomsGrid;
		public int GridHeight;
		public int GridWidth;

		public void ClearGridData() {
			RoomsGrid = null;
		}

		/// <summary>
		/// Sizes the grid from the shared gridLayout and stamps every non-null tile of every room
		/// into its cell. When two tiles land in the same cell, the later room overwrites the
		/// earlier one. Tiles that map outside the grid are logged and left out.
		/// </summary>
		public void CreateRoomTilesGrid(List<GameObject> roomsList) {
			GridHeight = Singleton.CastleManager.gridLayout.gridIndexVerticalCount;
			GridWidth = Singleton.CastleManager.gridLayout.gridIndexHorizontalCount;
			RoomsGrid = new GameObject[GridWidth, GridHeight];

			// The 0.1 world-unit shift is applied before every position-to-index lookup in this
			// file, so a tile resolves to the same cell here, in RemoveRoomFromTilesGrid and in
			// CheckRoomCompability.
			float castleOffset = 0.1f;
			foreach (var room in roomsList) {
				BaseRoom roomRef = room.GetComponent<BaseRoom>();

				for (int i=0; i<roomRef.RoomGrid.Length; i++) {
					GameObject tile = roomRef.RoomGrid[i];
					if (tile == null) continue;
					int gridIndexHorizontal = Singleton.CastleManager.gridLayout.GetGridIndexHorizontal(tile.transform.position.x - castleOffset);
					int gridIndexVertical = Singleton.CastleManager.gridLayout.GetGridIndexVertical(tile.transform.position.y - castleOffset);
					if (gridIndexHorizontal < 0 || gridIndexHorizontal >= GridWidth ||
					    gridIndexVertical < 0 || gridIndexVertical >= GridHeight) {
						DebugUtils.LogError("RoomTile was found out of grid!!");
						continue;
					}

					RoomsGrid[gridIndexHorizontal, gridIndexVertical] = tile;
				}
			}
		}

		/// <summary>
		/// Clears the cells under the room's tiles at their current positions, so it must run
		/// before the room moves. RoomDragStartHandler calls it so that a dragged room does not
		/// collide with its own cells.
		/// </summary>
		public void RemoveRoomFromTilesGrid(BaseRoom roomRef) {
			float castleOffset = 0.1f;

			for (int i=0; i<roomRef.RoomGrid.Length; i++) {
				GameObject tile = roomRef.RoomGrid[i];
				if (tile == null) continue;
				int gridIndexHorizontal = Singleton.CastleManager.gridLayout.GetGridIndexHorizontal(tile.transform.position.x - castleOffset);
				int gridIndexVertical = Singleton.CastleManager.gridLayout.GetGridIndexVertical(tile.transform.position.y - castleOffset);
				// As in CreateRoomTilesGrid, a tile outside the grid is logged and skipped.
				if (gridIndexHorizontal < 0 || gridIndexHorizontal >= GridWidth ||
				    gridIndexVertical < 0 || gridIndexVertical >= GridHeight) {
					DebugUtils.LogError("RoomTile was found out of grid!!");
					continue;
				}

				RoomsGrid[gridIndexHorizontal, gridIndexVertical] = null;
			}
		}
			
		/// <summary>
		/// Checks a roomWidth by roomHeight block centred on the given cell, starting half the
		/// width to the left and half the height below. For width 3 and height 2 at (5,4), it scans
		/// x 4 to 6 and y 3 to 4. Bounds are not checked here, so the indexes must already be
		/// inside the grid, as ClampRoomPositionIndexes arranges.
		/// </summary>
		public bool CheckIfSpotIsFree(int positionX, int positionY, int roomHeight, int roomWidth) {
			int roomHeightHalved = roomHeight/2;
			int roomWidthHalved = roomWidth/2;

			for (int i=0; i<roomHeight; i++) {
				for (int j=0; j<roomWidth; j++) {
					if (RoomsGrid[positionX - roomWidthHalved + j, positionY - roomHeightHalved + i] != null) {
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Turns on physics for each tile with nothing to rest on below it: either the cell
		/// underneath is empty, or the north/south flags of the pair forbid joining. The loop
		/// starts at row 1, so row 0 tiles are never switched here. For example, a tile at (3,2)
		/// with (3,1) empty gets physics.
		/// </summary>
		public void TurnPhysicsForSelectedTiles() {
			for (int j=1; j<GridHeight; j++) {
				for (int i=0; i<GridWidth; i++) {
					if (RoomsGrid[i,j] != null) {
						if (RoomsGrid[i, j-1] == null || RoomsGrid[i, j-1].GetComponent<BaseRoomTile>().CanHaveNeighbourToNorth == false ||
						    RoomsGrid[i, j].GetComponent<BaseRoomTile>().CanHaveNeighbourToSouth == false) {
							RoomsGrid[i, j].GetComponent<BaseRoomTile>().TurnOnPhysics();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Takes the under-construction and production room lists from the data viewer, for EditUpdate
	/// to walk every frame.
	/// </summary>
	public void InitializeCastleForEdit()
	{
		_inConstructionRoomsList = Singleton.DataManager.CastleManager.Viewer.GetUnderConstructionRoomsList();
		_productionRoomsList = Singleton.DataManager.CastleManager.Viewer.GetProductionRoomsList();
	}
	
	
	/// <summary>
	/// Per-frame main-scene work. F11 runs DebugUpgradeAllRooms, finished constructions are
	/// completed, and each room's countdown and stored production are passed to its edit component.
	/// </summary>
	private void EditUpdate() {
		if(Input.GetKeyDown(KeyCode.F11))
		{
			DebugUpgradeAllRooms();
		}
		
		for (int i=0; i<_inConstructionRoomsList.Count; i++)
		{
			TimeSpan remainingTime = GetRemainingRoomConstructionTime(_inConstructionRoomsList[i]);
			
			//Checks if room construction has finish
			if ((remainingTime.TotalSeconds) <= 0){
				// CompleteRoomConstruction removes this entry from the list, so the entry that
				// slides into index i is skipped until the next frame.
				CompleteRoomConstruction(_inConstructionRoomsList[i]);
			} else {
				GameObject roomGO = GetRoomObjectFromRoomDataRef(_inConstructionRoomsList[i]);
				if(roomGO != null)
				{
					roomGO.GetComponent<BaseRoomEdit>().UpdateConstuctionTime(remainingTime);
				}
			}
		}
		
		for(int i=0; i<_productionRoomsList.Count; i++)
		{
			// Rooms with no object in myCastle.Rooms are skipped. For the rest, the shown amount
			// is the stored quantity plus production since the last collect, capped at capacity
			// and recomputed every frame.
			GameObject roomGO = GetRoomObjectFromRoomDataRef(_productionRoomsList[i]);

			if(roomGO == null) {
				continue;
			}

			roomGO.GetComponent<BaseResourceProductionRoomEdit>().UpdateProduction(GetProductionRoomResourceQuantity(_productionRoomsList[i]));
		}		
	}


	/// <summary>
	/// Handles a tap. Tapping the selected room again deselects it, tapping another room moves the
	/// highlight to it, and null clears any selection. Selecting plays a sound and deselecting does
	/// not. The LootCartNotificationControl event is raised on every call, whichever branch runs.
	/// </summary>
	public void RoomSelectHandler(GameObject roomSelected)
	{
		if (roomSelected != null)
		{
			if (_currentlySelectedRoom !=null) //there was a selected room before, deselect it
			{

				if (_currentlySelectedRoom == roomSelected)
				{
					_currentlySelectedRoom.GetComponent<BaseRoomHelper>().ChangeColorAndOffsetToDeselect();
					_currentlySelectedRoom = null;
					
					OnCastleRoomEvent(RoomEventType.ROOM_DESELECTED,roomSelected);
				}else{
					_currentlySelectedRoom.GetComponent<BaseRoomHelper>().ChangeColorAndOffsetToDeselect();
					_currentlySelectedRoom = roomSelected;
					_currentlySelectedRoom.GetComponent<BaseRoomHelper>().ChangeColorAndOffsetToSelect();
					
					OnCastleRoomEvent(RoomEventType.ROOM_SELECTED,roomSelected);
					SoundManager.PlaySFX(SoundManager.Load("fxGuiRoomSelect"),false,false,0,float.MaxValue,float.MaxValue,Vector3.zero);
				}
			}else{
				_currentlySelectedRoom = roomSelected;
				_currentlySelectedRoom.GetComponent<BaseRoomHelper>().ChangeColorAndOffsetToSelect();
				OnCastleRoomEvent(RoomEventType.ROOM_SELECTED,roomSelected);
				SoundManager.PlaySFX(SoundManager.Load("fxGuiRoomSelect"),false,false,0,float.MaxValue,float.MaxValue,Vector3.zero);
			}
		}
		else
		{
			if (_currentlySelectedRoom != null) //there was a selected room before, deselect it
			{
				_currentlySelectedRoom.GetComponent<BaseRoomHelper>().ChangeColorAndOffsetToDeselect();
				_currentlySelectedRoom = null;
			}

			// _currentlySelectedRoom is already null here, so in this branch listeners get
			// ROOM_DESELECTED with a null room.
			OnCastleRoomEvent(RoomEventType.ROOM_DESELECTED,_currentlySelectedRoom);

		}
		Singleton.SiEventManager.RaiseSiEvent(new LootCartNotificationControl.OnRoomDeselectedEvent());
	}
	
	public bool IsThisGOisSelectedRoom(GameObject room)
	{
		if (_currentlySelectedRoom==null) return false;
		if (room == _currentlySelectedRoom) return true;
		else return false;
	}
	
	public bool IsNewRoomOnScene()
	{
		return _NewRoomSituationOccured;
	}
	
	/// <summary>
	/// Dragging a room that is not selected does not move it. Instead, the current selection is
	/// passed back to RoomSelectHandler, which deselects it, or only raises ROOM_DESELECTED when
	/// nothing was selected.
	/// </summary>
	public void RoomDragStartHandler(GameObject roomDragged)
	{
		if (_currentlySelectedRoom != roomDragged){
			RoomSelectHandler(_currentlySelectedRoom);
		}else{
			// Saved so that an invalid drop can send the room back here.
			_vPreviousValidRoomPosition = roomDragged.transform.position;
			_bRoomDragInProgress = true;

			// An existing room lifts its tiles out of the grid so that CheckRoomCompability
			// ignores the room's own cells. A pending new room is skipped, because its tiles are
			// kept out of the grid while it is pending.
			if (!Singleton.CastleManager.IsNewRoomOnScene()) {
				_gridData.RemoveRoomFromTilesGrid(roomDragged.GetComponent<BaseRoom>());	//mark the room for drag preview sake
			}
		}
	}
	
	/// <summary>
	/// Only the selected room follows the pointer. The position is snapped by the room's bounding
	/// box, and the drag sound plays only when the snapped position differs from where the room
	/// was. The sound therefore plays once per cell change, not every frame.
	/// </summary>
	public void RoomDragHandler(GameObject roomDragged, Vector3 position)
	{	
		if (_currentlySelectedRoom == roomDragged){
			Vector3 positionAligned = new Vector3(position.x, position.y, position.z);
			gridLayout.Aligner.AlignObjectPositionToGridByOBB(roomDragged, ref positionAligned);
			if (positionAligned!=roomDragged.transform.position)
				SoundManager.PlaySFX(SoundManager.Load("fxGuiRoomDrag"),false,false,0,float.MaxValue, float.MaxValue, Vector3.zero);
			Usefull.SetWorldPosition(roomDragged,positionAligned);
			
			// Red marks a spot that is out of the grid or overlaps another room; otherwise the
			// normal selected look is restored.
			if (CheckRoomCompability(roomDragged) == false){
				roomDragged.GetComponent<BaseRoomHelper>().MarkRoomRed();
			}else{
				roomDragged.GetComponent<BaseRoomHelper>().ChangeColorAndOffsetToSelect();
			}

		}
	}
	
	/// <summary>
	/// Snaps the room to the drop point and resolves the drag. An existing room on an invalid spot
	/// is sent back and deselected. On a valid spot its position is posted, written to the castle
	/// data and pushed to the profile. A pending new room only raises ROOM_MOVED_TO_* events;
	/// buying it is left to ConfirmNewRoomPlacement.
	/// </summary>
	public void RoomDropHandler(GameObject roomDragged, Vector3 newPosition)
	{
		Vector3 positionAligned = new Vector3(newPosition.x, newPosition.y, newPosition.z);
		gridLayout.Aligner.AlignObjectPositionToGridByOBB(roomDragged, ref positionAligned);
		Usefull.SetWorldPosition(roomDragged, positionAligned );
		_bRoomDragInProgress = false;
		if (CheckRoomCompability(roomDragged) == false){
			if ((!_NewRoomSituationOccured)){
				// Restoring the old position and then rebuilding the grid puts back the tiles that
				// RoomDragStartHandler removed.
				Usefull.SetWorldPosition(roomDragged, _vPreviousValidRoomPosition );

				SoundManager.PlaySFX(SoundManager.Load("ui_error"),false,false,0,float.MaxValue,float.MaxValue,Vector3.zero);
				RoomSelectHandler(null);

				_gridData.ClearGridData();
				_gridData.CreateRoomTilesGrid(myCastle.Rooms);

			} else {
				OnCastleRoomEvent(RoomEventType.ROOM_MOVED_TO_INVALID_POSITION,roomDragged);
			}
		}else{
			
			if(!_NewRoomSituationOccured)
			{
				// The data entry is found by the name the room object was initialized with.
				// localPosition is stored, so the saved value is relative to the castle.
				RoomData roomRef = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(roomDragged.GetComponent<BaseRoom>().GetRoomName());

				Usefull.Request.PostSetRoomPosition(roomRef.Name, roomDragged.transform.localPosition);

				Singleton.DataManager.CastleManager.Writer.ChangeRoomPosition(roomRef.RoomLayoutID, roomDragged.transform.localPosition);
				Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
				SoundManager.PlaySFX(SoundManager.Load("fxGuiRoomDrop"),false,false,0,float.MaxValue,float.MaxValue,Vector3.zero);

				// Rebuilding from myCastle.Rooms stamps the room's tiles into their new cells.
				_gridData.ClearGridData();
				_gridData.CreateRoomTilesGrid(myCastle.Rooms);

				OnCastleRoomEvent(RoomEventType.ROOM_PLACED,roomDragged);
			}else{
				OnCastleRoomEvent(RoomEventType.ROOM_MOVED_TO_VALID_POSITION,roomDragged);
			}
			
			myCastle.GetComponent<Castle>().SetFlagInProperPosition();
		}

		// A new room is put down wherever it lands, valid or not; the tutorial listens for this.
		if (_NewRoomSituationOccured) {
			OnCastleRoomEvent(RoomEventType.ROOM_PUT_DOWN,roomDragged);
		}
	}

	/// <summary>
	/// Keeps a centred room inside the grid: x stays between half the width and count - 1 - half
	/// the width. With 10 columns and width 3 (half 1), x is clamped to 1..8, so the room reaches
	/// at most columns 7 to 9.
	/// </summary>
	void ClampRoomPositionIndexes(ref int positionX, ref int positionY, int roomWidthHalved, int roomHeightHalved) {
		positionX = Mathf.Clamp(positionX, roomWidthHalved, gridLayout.gridIndexHorizontalCount - 1 - roomWidthHalved);
		positionY = Mathf.Clamp(positionY, roomHeightHalved, gridLayout.gridIndexVerticalCount - 1 - roomHeightHalved);
	}
	
	/// <summary>
	/// Accepts the room only if every non-null tile maps inside the grid and onto a free cell, and
	/// stops at the first tile that fails. Because it reads _gridData, the room's own tiles must
	/// already be out of the grid. RoomDragStartHandler or the pending-room state arranges this.
	/// </summary>
	private bool CheckRoomCompability(GameObject roomDragged)
	{
		float castleOffset = 0.1f;

		BaseRoom roomRef = roomDragged.GetComponent<BaseRoom>();

		for (int i=0; i<roomRef.RoomGrid.Length; i++) {
			GameObject tile = roomRef.RoomGrid[i];
			if (tile == null) continue;

			int gridIndexHorizontal = gridLayout.GetGridIndexHorizontal(tile.transform.position.x - castleOffset);
			int gridIndexVertical = gridLayout.GetGridIndexVertical(tile.transform.position.y - castleOffset);
			if (gridIndexHorizontal < 0 || gridIndexHorizontal >= gridLayout.gridIndexHorizontalCount ||
			    gridIndexVertical < 0 || gridIndexVertical >= gridLayout.gridIndexVerticalCount) {
				return false;
			}

			if (_gridData.RoomsGrid[gridIndexHorizontal, gridIndexVertical] != null) {
				return false;
			}
		}

		return true;
	}
	
	/// <summary>
	/// Buys the pending new room if its spot is valid; on an invalid spot nothing happens and the
	/// room stays pending. If the ShoppingMall call returns false while the exchange popup is
	/// showing, the callback is attached so the purchase is retried after an exchange. The handler
	/// is removed before it is added, so repeated presses leave a single subscription.
	/// </summary>
	public void ConfirmNewRoomPlacement()
	{
		if (_insertedRoom != null)
		{
			if (CheckRoomCompability(_insertedRoom) == true)
			{
				PriceBonusData pbd = new PriceBonusData(_insertedRoom.GetComponent<BaseRoomEdit>().RoomType, PriceBonusData.PBDType.PBD_ROOM);
				if(Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(pbd))
				{
					// The purchase time is real UTC formatted with the invariant culture, so the
					// string sent does not depend on the device's locale.
					Usefull.Request.PostBuyRoom(_insertedRoom.GetComponent<BaseRoomEdit>().RoomType.ToString(), 
					                            pbd.ResourceTypeOfPrice.ToString(), 
					                            Singleton.TimeMachine.GetRealUtcTime().ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture), 
					                            pbd.Price, 
					                            _insertedRoom.transform.localPosition);
					SoundManager.PlaySFX("fxGuiShopRoomBuy", false, false, 0f, float.MaxValue, float.MaxValue);
					// The data entry is created at level 0 with the next layout id. Its generated
					// Name replaces the "tempRoom" name the object was given in
					// InstantiateNewRoom.
					var roomRef = Singleton.DataManager.CastleManager.Writer.AddNewRoom(_insertedRoom.GetComponent<BaseRoom>().RoomType, 0, Singleton.DataManager.CastleManager.Viewer.GetNextLayoutId());
					_insertedRoom.GetComponent<BaseRoomHelper>().ChangeColorAndOffsetToSelect();
					Singleton.DataManager.CastleManager.Writer.ChangeRoomPosition(roomRef.RoomLayoutID, _insertedRoom.transform.localPosition);
					Singleton.DataManager.CastleManager.Writer.StartRoomConstruction(roomRef.Name);					
					// Tracked here so that EditUpdate completes the build when its timer runs out.
					_inConstructionRoomsList.Add(roomRef);
					
					_insertedRoom.GetComponent<BaseRoom>().Initialize(roomRef.Name, roomRef.BalconomyId, roomRef.Type, roomRef.Level, roomRef.IsUnderConstruction);
					
					// From here on, drags and drops treat this room as an existing one.
					_NewRoomSituationOccured = false;
					
					Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
					
					SoundManager.PlaySFX("fxGameRoomBuildStart",false,false,0,float.MaxValue,float.MaxValue,Vector3.zero);
					
					OnCastleRoomEvent(RoomEventType.ROOM_PLACED,_insertedRoom);
					
					// The bought room becomes the selection directly, without RoomSelectHandler.
					// No select sound plays, and the highlight set above is kept.
					_currentlySelectedRoom = _insertedRoom;
					OnCastleRoomEvent(RoomEventType.ROOM_SELECTED,_currentlySelectedRoom);
					
					_insertedRoom = null;
				
					myCastle.GetComponent<Castle>().SetFlagInProperPosition();

					_gridData.ClearGridData();
					_gridData.CreateRoomTilesGrid(myCastle.Rooms);

					// Reloaded so that the production list matches the castle data after the
					// addition.
					_productionRoomsList = Singleton.DataManager.CastleManager.Viewer.GetProductionRoomsList();
				}
				else if(Singleton.GuiManager.Popups.CantorPopup.IsShowOrShowInProgress())
				{
					Singleton.GuiManager.Popups.CantorPopup.OnExchangeComplete -= CantorPopup_OnExchangeComplete;
					Singleton.GuiManager.Popups.CantorPopup.OnExchangeComplete += CantorPopup_OnExchangeComplete;
				}
			}
		}
	}
	
	/// <summary>
	/// Exchange popup callback attached by ConfirmNewRoomPlacement. It detaches itself first, so it
	/// runs at most once per attachment. If the exchange succeeded and a room is still pending, it
	/// repeats the purchase steps of ConfirmNewRoomPlacement.
	/// </summary>
	private void CantorPopup_OnExchangeComplete(bool success)
	{
		Singleton.GuiManager.Popups.CantorPopup.OnExchangeComplete -= CantorPopup_OnExchangeComplete;
		if(success && _insertedRoom != null)
		{
			PriceBonusData pbd = new PriceBonusData(_insertedRoom.GetComponent<BaseRoomEdit>().RoomType, PriceBonusData.PBDType.PBD_ROOM);
			if(Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(pbd))
			{
				Usefull.Request.PostBuyRoom(_insertedRoom.GetComponent<BaseRoomEdit>().RoomType.ToString(), 
				                            pbd.ResourceTypeOfPrice.ToString(), 
				                            Singleton.TimeMachine.GetRealUtcTime().ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture), 
				                            pbd.Price, 
				                            _insertedRoom.transform.localPosition);
				var roomRef = Singleton.DataManager.CastleManager.Writer.AddNewRoom(_insertedRoom.GetComponent<BaseRoom>().RoomType, 0, Singleton.DataManager.CastleManager.Viewer.GetNextLayoutId());
				_insertedRoom.GetComponent<BaseRoomHelper>().ChangeColorAndOffsetToSelect();
				Singleton.DataManager.CastleManager.Writer.ChangeRoomPosition(roomRef.RoomLayoutID, _insertedRoom.transform.localPosition);
				Singleton.DataManager.CastleManager.Writer.StartRoomConstruction(roomRef.Name);					
				_inConstructionRoomsList.Add(roomRef);
				
				_insertedRoom.GetComponent<BaseRoom>().Initialize(roomRef.Name, roomRef.BalconomyId, roomRef.Type, roomRef.Level, roomRef.IsUnderConstruction);
				
				_NewRoomSituationOccured = false;
				
				Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
				
				SoundManager.PlaySFX("fxGameRoomBuildStart",false,false,0,float.MaxValue,float.MaxValue,Vector3.zero);
				
				OnCastleRoomEvent(RoomEventType.ROOM_PLACED,_insertedRoom);
				
				_currentlySelectedRoom = _insertedRoom;
				OnCastleRoomEvent(RoomEventType.ROOM_SELECTED,_currentlySelectedRoom);
				
				_insertedRoom = null;

				_gridData.ClearGridData();
				_gridData.CreateRoomTilesGrid(myCastle.Rooms);

				myCastle.GetComponent<Castle>().SetFlagInProperPosition();

				_productionRoomsList = Singleton.DataManager.CastleManager.Viewer.GetProductionRoomsList();	
			}
		}
	}
	
	
	
	
	/// <summary>
	/// Cancels the pending new room. The room leaves myCastle.Rooms, and listeners get
	/// ROOM_CANCELED while the object still exists. The exchange callback is detached so that a
	/// later exchange cannot buy a room that is gone. Nothing was written to the castle data for
	/// this room, so nothing there is undone.
	/// </summary>
	public void AbortInsertingNewRoom()
	{
		if (_insertedRoom != null)
		{
			myCastle.Rooms.Remove(_insertedRoom);
			OnCastleRoomEvent(RoomEventType.ROOM_CANCELED,_insertedRoom);
			GameObject.DestroyObject(_insertedRoom);
			if (Singleton.GuiManager.Popups.CantorPopup != null)
				Singleton.GuiManager.Popups.CantorPopup.OnExchangeComplete -= CantorPopup_OnExchangeComplete;
			_insertedRoom = null;
			_NewRoomSituationOccured = false;
		}
	}
	
	/// <summary>
	/// Places a reinforcement room that already has a castle data entry. It snaps the room, stores
	/// its local position in the data and pushes the profile. It rebuilds the grid unless a new
	/// room is pending, then selects the room.
	/// </summary>
	public void FlippedReinforcementHandler(GameObject newRoom, Vector3 newPosition)
	{
		if (_currentlySelectedRoom != null)
		{
			RoomSelectHandler(null);
		}

		Vector3 positionAligned = new Vector3(newPosition.x, newPosition.y, newPosition.z);
		gridLayout.Aligner.AlignObjectPositionToGridByOBB(newRoom, ref positionAligned);
		Usefull.SetWorldPosition(newRoom, positionAligned );
		RoomData roomRef = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(newRoom.GetComponent<BaseRoom>().GetRoomName());
		Singleton.DataManager.CastleManager.Writer.ChangeRoomPosition(roomRef.RoomLayoutID, newRoom.transform.localPosition);
		Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
		SoundManager.PlaySFX(SoundManager.Load("fxGuiRoomDrop"),false,false,0,float.MaxValue,float.MaxValue,Vector3.zero);

		if(!Singleton.CastleManager.IsNewRoomOnScene()) {
			_gridData.ClearGridData();
			_gridData.CreateRoomTilesGrid(myCastle.Rooms);
		}

		// With the selection cleared first, RoomSelectHandler takes its nothing-selected branch
		// and selects newRoom instead of toggling a selection off.
		_currentlySelectedRoom = null; //little hack just for the selecting
		RoomSelectHandler(newRoom);
	}
	
	/// <summary>
	/// Deletes the selected room from the castle data and the scene. ROOM_REMOVED is raised after
	/// DestroyObject, which Unity carries out at the end of the frame, so listeners still receive
	/// the object reference.
	/// </summary>
	public void DebugRemoveSelectedRoom()
	{
		if (_currentlySelectedRoom != null)
		{
			Singleton.DataManager.CastleManager.Writer.RemoveRoom(Singleton.DataManager.CastleManager.Viewer.GetRoomByName(_currentlySelectedRoom.GetComponent<BaseRoom>().GetRoomName()));
			Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
			myCastle.Rooms.Remove(_currentlySelectedRoom);
			GameObject.DestroyObject(_currentlySelectedRoom);
			OnCastleRoomEvent(RoomEventType.ROOM_REMOVED, _currentlySelectedRoom);
			_currentlySelectedRoom = null;
		}
	}


	#region TUTORIAL methods
	
	/// <summary>
	/// Tutorial step: turns grid cells (gridX, gridY) and the pending room's size into a position.
	/// It does nothing when no new room is pending.
	/// </summary>
	public void TutorialMoveSelectedRoomToPosition(int gridX, int gridY)
	{
		if (_insertedRoom != null)
		{
			int roomHeight = _insertedRoom.GetComponent<BaseRoom>().RoomHeight;
			int roomWidth = _insertedRoom.GetComponent<BaseRoom>().RoomWidth;
			Vector2 gridPosition = gridLayout.GetObjectPositionFromGridIndexes(gridX, gridY, roomHeight, roomWidth);
			Usefull.SetWorldPosition(_currentlySelectedRoom, gridPosition);
			
			_insertedRoom.GetComponent<BaseRoomHelper>().ChangeColorAndOffsetToSelect();
			OnCastleRoomEvent(RoomEventType.ROOM_MOVED_TO_VALID_POSITION,_insertedRoom);
		}
	}
	
	/// <summary>
	/// Returns the first room in myCastle.Rooms of the given type, or null if there is none.
	/// </summary>
	public GameObject TutorialGetRoomToSelect(RoomType roomTypeToSelect) 
	{
		for (int i=0; i<myCastle.Rooms.Count; i++)
		{
			if (myCastle.Rooms[i].GetComponent<BaseRoom>().RoomType == roomTypeToSelect)
			{
				return myCastle.Rooms[i];
			}
		}
		
		return null;
	}
	#endregion
	
	
	/// <summary>
	/// Starts an upgrade. The room becomes the selection without a select event, and production
	/// rooms have their stored output collected first. The upgrade is then posted, construction is
	/// started in the data, and the room is tracked in _inConstructionRoomsList for EditUpdate.
	/// </summary>
	public void UpgradeRoom(GameObject room)
	{
		if (room != null)
		{
			RoomData roomRef = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(room.GetComponent<BaseRoom>().GetRoomName());
			
			if (_currentlySelectedRoom != null)
			{
				_currentlySelectedRoom.GetComponent<BaseRoomHelper>().ChangeColorAndOffsetToDeselect();
			}

			room.GetComponent<BaseRoomHelper>().ChangeColorAndOffsetToSelect();
			_currentlySelectedRoom = room;
			
			if (roomRef.Type == RoomType.ALCHEMICAL_WORKSHOP || roomRef.Type == RoomType.TAX_COLLECTOR)
			{
				CollectResourcesFromProductionRoom(roomRef.Name, room.GetComponent<BaseResourceProductionRoomEdit>());
				
				// Setting LastCollectTime to now plus the next level's build time makes production
				// count from when the upgrade is due to end. A 600-second upgrade started at 12:00
				// accrues production from 12:10 on.
				int upgradeTime = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelConstructionTime(roomRef.BalconomyId, roomRef.Level + 1);
				Singleton.DataManager.CastleManager.Writer.SetProductionRoomLastCollectTime((ProductionRoomData)roomRef, Singleton.TimeMachine.GetRealUtcTime().Add(TimeSpan.FromSeconds(upgradeTime)));
			}

			Usefull.Request.PostUpgradeRoom(roomRef.Name, Singleton.TimeMachine.GetRealUtcTime().ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture));

			Singleton.DataManager.CastleManager.Writer.StartRoomConstruction(roomRef.Name);
			_inConstructionRoomsList.Add(roomRef);
			room.GetComponent<BaseRoomEdit>().Initialize(roomRef.Name, roomRef.BalconomyId, 
				roomRef.Type, roomRef.Level, roomRef.IsUnderConstruction);
			
			SoundManager.PlaySFX("fxGameRoomBuildStart",false,false,0,float.MaxValue,float.MaxValue,Vector3.zero);
			Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
			OnCastleRoomEvent(RoomEventType.ROOM_UPGRADED,room);
		}		
	}
	
	public DataManager.CastleDataManager.CastleData.RoomData GetSelectedRoomData()
	{
		return Singleton.DataManager.CastleManager.Viewer.GetRoomByName(_currentlySelectedRoom.GetComponent<BaseRoom>().GetRoomName());
	}
	
	public BaseRoomEdit GetSelectedRoomInEdit()
	{
		if (_currentlySelectedRoom != null)
		{
			return _currentlySelectedRoom.GetComponent<BaseRoomEdit>();
		}
		return null;
	}
	
	public GameObject GetSelectedRoomGO()
	{
		return _currentlySelectedRoom;
	}


	
	public bool IsRoomDragInProgress()
	{
		return _bRoomDragInProgress;
	}
	
	/// <summary>
	/// Creates a room that is shown but not yet bought. It gets dummy data and the name "tempRoom",
	/// is added to myCastle.Rooms so lookups see it, and is placed at the grid-aligned screen
	/// centre. It is then run through select, drag and drop so that its colour and events match
	/// that spot. ROOM_CREATED is raised last, after those events.
	/// </summary>
	public void InstantiateNewRoom(RoomType room){
		GameObject go = Singleton.DataManager.PrefabLoader.InstiantiateRoomPrefabInCurrentThemeForMode(room.ToString());
		
		BaseRoom roomRef = go.GetComponent<BaseRoom>();
		go.transform.parent = myCastle.transform;
		
		//Initialize room with dummy name and id
		RoomData roomData = new RoomData(room, 0, -1);
		go.GetComponent<BaseFunctionalRoom>().Initialize("tempRoom", roomData.BalconomyId, roomData.Type, roomData.Level, false);

		//Some hacking due to initialization problems
		myCastle.Rooms.Add(go);
		
		// The screen centre becomes a world point. AlignPositionToGrid returns an offset that,
		// added to that point, snaps it to the grid for the room's width and height.
		Vector3 screenCenterWorldPos = (Vector3)Singleton.CameraManager.GameCamera.ScreenToWorldPosition(new Vector2(Screen.width/2f, Screen.height/2f));
		Vector3 offsetToAlignToGrid = (Vector3)gridLayout.AlignPositionToGrid(ref screenCenterWorldPos, 
		                                                                      new Vector2(roomRef.RoomWidth, roomRef.RoomHeight));
		
		//correct it to world position
		Vector3 worldPos = screenCenterWorldPos + offsetToAlignToGrid;
		
		// Same z as InstantiateReinforcementRoom uses for its rooms.
		worldPos.z = 0.2f;
		
		// Set before the simulated drag and drop, so RoomDropHandler takes the new-room branch and
		// persists nothing.
		_NewRoomSituationOccured = true;
		_insertedRoom = go;
		RoomSelectHandler(go);

		RoomDragHandler(go, worldPos);
		RoomDropHandler(go, worldPos);

		OnCastleRoomEvent(RoomEventType.ROOM_CREATED,go);
	}
	
	/// <summary>
	/// Adds a reinforcement room to the castle data at the given level and layout id, then creates
	/// and initializes its object from that entry. FlippedReinforcementHandler then snaps, saves
	/// and selects it at (x, y).
	/// </summary>
	public void InstantiateReinforcementRoom(RoomType room, int level, float x, float y, int layoutId)
	{		
		RoomData roomData = Singleton.DataManager.CastleManager.Writer.AddNewRoom(
			room, level, layoutId);
		
		GameObject go = Singleton.DataManager.PrefabLoader.InstiantiateRoomPrefabInCurrentThemeForMode(room.ToString());
		go.GetComponent<BaseRoom>().Initialize(roomData.Name, roomData.BalconomyId, roomData.Type, roomData.Level, roomData.IsUnderConstruction);
		
		go.transform.parent = myCastle.transform;
		
		myCastle.GetComponent<Castle>().Rooms.Add(go);

		Singleton.CastleManager.FlippedReinforcementHandler(go, new Vector3(x, y, 0.2f));
	}
	
	/// <summary>
	/// For production rooms, LastCollectTime is reset to now. Production then counts from the
	/// instant finish, not from the later end time that UpgradeRoom stored.
	/// </summary>
	public void ImmediatelyCompleteRoomConstruction(RoomData roomDataRef)
	{
		if(roomDataRef.Type == RoomType.TAX_COLLECTOR ||
		   roomDataRef.Type == RoomType.ALCHEMICAL_WORKSHOP){
			Singleton.DataManager.CastleManager.Writer.SetProductionRoomLastCollectTime((ProductionRoomData)roomDataRef, Singleton.TimeMachine.GetRealUtcTime());
		}

		CompleteRoomConstruction(roomDataRef);
	}
	
	/// <summary>
	/// Finishes a build or an upgrade. If the room has no object it returns, the entry stays in
	/// _inConstructionRoomsList, and EditUpdate tries again next frame. Otherwise the data is
	/// updated, posted and pushed before the object is re-initialized, so Initialize reads the
	/// entry after FinishRoomConstruction has run.
	/// </summary>
	public void CompleteRoomConstruction(RoomData roomDataRef)
	{
		GameObject roomGO = GetRoomObjectFromRoomDataRef(roomDataRef);
		
		if(roomGO == null){
			return;
		}
		
		BaseRoomEdit roomRef = roomGO.GetComponent<BaseRoomEdit>();
		
		_inConstructionRoomsList.Remove(roomDataRef);
		
		Singleton.DataManager.CastleManager.Writer.FinishRoomConstruction(roomDataRef.Name);

		Usefull.Request.PostFinishBuilding(roomDataRef.Name);

		Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
		
		roomRef.FinishConstruction();
		roomRef.Initialize(roomDataRef.Name, roomDataRef.BalconomyId, roomDataRef.Type, roomDataRef.Level, roomDataRef.IsUnderConstruction);
		
		//Report throne room level ups
		if (roomDataRef.Type == RoomType.THRONE)
		{
			// Throne upgrades also log their own analytics event and set the inventory's new-item
			// mark, which is saved at once in temporary data.
			Singleton.BIManager.LogEvent(BIManager.THRONE_ROOM_LEVEL_REACHED_BAEVENT.THRONE_ROOM_UPGRADE,"LEVEL",roomDataRef.Level.ToString());
			//Added these two directly in CompleteRoomConstruction in order to prevent duplicate marking: no need to be in a update loop, as this happens only once
			Singleton.DataManager.TemporaryManager.Writer.SetInventoryNewInventoryItemMarkToShow(true);
			Singleton.DataManager.TemporaryManager.SaveImmediatelyTemporaryData();
		}
		
		// Every finished room, throne included, logs the per-type upgrade event that
		// RoomUpgradeRoomResolver picks.
		Singleton.BIManager.LogEvent(RoomUpgradeRoomResolver(roomDataRef.Type), "LEVEL",roomDataRef.Level.ToString());
		
		SoundManager.PlaySFX("fxGameRoomBuildEnd",false,false,0,float.MaxValue,float.MaxValue,Vector3.zero);
		OnCastleRoomEvent(RoomEventType.ROOM_CONSTRUCTION_FINISHED,roomRef.gameObject);
	}
	
	/// <summary>
	/// Cancels a build or an upgrade. A level 0 room was never finished, so its object is removed
	/// and destroyed. A higher-level room keeps its object, and production rooms restart counting
	/// from now. The selection is then cleared, and the cancel is posted, written and pushed.
	/// </summary>
	public void CancelRoomConstruction(RoomData roomDataRef)
	{
		GameObject roomGO = GetRoomObjectFromRoomDataRef(roomDataRef);
		
		if(roomGO == null){
			return;
		}
		
		BaseRoomEdit roomRef = roomGO.GetComponent<BaseRoomEdit>();
		roomRef.FinishConstruction(false);
		_inConstructionRoomsList.Remove(roomDataRef);
		
		if(roomDataRef.Level == 0){
			myCastle.Rooms.Remove(roomRef.gameObject);
			GameObject.DestroyObject(roomRef.gameObject);
			OnCastleRoomEvent(RoomEventType.ROOM_REMOVED,roomRef.gameObject);
		}
		else{
			OnCastleRoomEvent(RoomEventType.ROOM_CANCELED,roomRef.gameObject);
			if(roomDataRef.Type == RoomType.ALCHEMICAL_WORKSHOP ||
			   roomDataRef.Type == RoomType.TAX_COLLECTOR){
				Singleton.DataManager.CastleManager.Writer.SetProductionRoomLastCollectTime((ProductionRoomData)roomDataRef, Singleton.TimeMachine.GetRealUtcTime());
			}
		}
		
		_currentlySelectedRoom.GetComponent<BaseRoomHelper>().ChangeColorAndOffsetToDeselect();
		_currentlySelectedRoom = null;
		
		Usefull.Request.PostCancelBuildingRoom(roomDataRef.Name);

		Singleton.DataManager.CastleManager.Writer.CancelRoomConstruction(roomDataRef.Name);
		Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
		
		myCastle.GetComponent<Castle>().SetFlagInProperPosition();
	}
	
	/// <summary>
	/// Moves a production room's output into storage. The amount due is the stored quantity plus
	/// production since the last collect, capped at capacity; if storage cannot take it all, only
	/// the free space is taken. For stored 30, produced 50 and capacity 60, 60 is due; with 40
	/// free, 40 are added and 20 remain. An unknown name returns silently.
	/// </summary>
	public void CollectResourcesFromProductionRoom(string roomId, BaseResourceProductionRoomEdit roomRef)
	{
		ProductionRoomData productionRoomData = null;
		
		for (int i=0; i<_productionRoomsList.Count; i++)
		{
			if(_productionRoomsList[i].Name == roomId){
				productionRoomData = _productionRoomsList[i];
				break;
			}
		}
		
		if (productionRoomData == null)
		{
			return;
		}
		
		int maxStorageCapacity = Singleton.DataManager.BalconomyManager.Viewer.GetRoomCapacity(
			productionRoomData.BalconomyId, productionRoomData.Level, productionRoomData.ResourceToCollect.ResourceType);
		
		int quantityProduced = GetQuantityProducedSinceLastCheck(productionRoomData);
		
		int qtyInRoom = productionRoomData.ResourceToCollect.Quantity;
		
		int qtyToCollect = Mathf.Clamp(qtyInRoom + quantityProduced, 0, maxStorageCapacity);
		
		// Nothing to collect: only the error sound plays, and no data changes.
		if( qtyToCollect == 0 )
		{
			SoundManager.PlaySFX("ui_error",false,false,0,float.MaxValue,float.MaxValue,Vector3.zero);
			return;
		}
		
		// The resource type is stored as a string; Enum.Parse throws if it names no
		// ResourceManager.ResourceType member.
		ResourceManager.ResourceType resType = (ResourceManager.ResourceType)Enum.Parse(typeof(ResourceManager.ResourceType), productionRoomData.ResourceToCollect.ResourceType);

		int freeSpaceInStorage = Singleton.ResourceManager.GetFreeSpaceOfResourceOfType(resType);

		// Full storage takes nothing and leaves the room's quantity as it was.
		if (freeSpaceInStorage <= 0)
		{
			Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("STORAGEFULL"), Color.red);
			SoundManager.PlaySFX("ui_error",false,false,0,float.MaxValue,float.MaxValue,Vector3.zero);
			return;
		}

		if (qtyToCollect <= freeSpaceInStorage)
		{
			Usefull.Request.PostCollectResourceFromCollectors(roomId, resType.ToString(), qtyToCollect, Usefull.Time.GetNixTimestampFromUTCTime(Singleton.TimeMachine.GetRealUtcTime()));

			Singleton.ResourceManager.AddResourceToStorage(resType, qtyToCollect);
			
			roomRef.SpawnFlyParticleText(qtyToCollect.ToString(), resType);
			
			Singleton.DataManager.CastleManager.Writer.SetProductionRoomResourceQuantity(productionRoomData, 0);
		}
		else{

			Usefull.Request.PostCollectResourceFromCollectors(roomId, resType.ToString(), freeSpaceInStorage, Usefull.Time.GetNixTimestampFromUTCTime(Singleton.TimeMachine.GetRealUtcTime()));

			Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("STORAGEFULL"), Color.red);
			Singleton.ResourceManager.AddResourceToStorage(resType, freeSpaceInStorage);
			
			roomRef.SpawnFlyParticleText(freeSpaceInStorage.ToString(), resType);
			
			Singleton.DataManager.CastleManager.Writer.SetProductionRoomResourceQuantity(productionRoomData, qtyToCollect - freeSpaceInStorage);
		}
		
		Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
		Singleton.ResourceManager.CallResourceRoomCollected(roomRef);
	}
	
	/// <summary>
	/// Sets the boost to end one day from now. Until then, GetQuantityProducedSinceLastCheck counts
	/// production at BOOST_MULTIPLIER times the normal rate.
	/// </summary>
	public void BoostProduction(RoomData roomDataRef)
	{
		ProductionRoomData productionRoomDataRef = (ProductionRoomData)roomDataRef;
		
		DateTime boostFinishTime = Singleton.TimeMachine.GetRealUtcTime().AddDays(1);
		
		if(productionRoomDataRef != null)
		{
			Singleton.DataManager.CastleManager.Writer.SetBoostFinishTime(productionRoomDataRef, boostFinishTime);
			
			OnCastleRoomEvent(RoomEventType.ROOM_BOOSTED, GetRoomObjectFromRoomDataRef(roomDataRef));
		}
	}
	
	/// <summary>
	/// Same amount as the collect calculation: stored quantity plus production since the last
	/// collect, clamped between 0 and the room's capacity. It changes no data, and EditUpdate calls
	/// it every frame for display.
	/// </summary>
	public int GetProductionRoomResourceQuantity(ProductionRoomData roomDataRef)
	{
		int gainedQuantity = this.GetQuantityProducedSinceLastCheck(roomDataRef);
		
		int maxQuantity = Singleton.DataManager.BalconomyManager.Viewer.GetRoomCapacity(
			roomDataRef.BalconomyId, roomDataRef.Level, roomDataRef.ResourceToCollect.ResourceType);
		return Mathf.Clamp(roomDataRef.ResourceToCollect.Quantity + gainedQuantity, 0, maxQuantity);
	}



	#region TUTORIAL methods
	public void TutorialDeselectRoom() 
	{
		RoomSelectHandler(null);
	}

	#endregion
	
	/// <summary>
	/// F11 cheat run from EditUpdate. Each room below its allowed level that has an object gets its
	/// construction finished in the data and its object re-initialized, and
	/// ROOM_CONSTRUCTION_FINISHED is raised for it.
	/// </summary>
	public void DebugUpgradeAllRooms()
	{
		List<RoomData> allRooms = Singleton.DataManager.CastleManager.Viewer.GetAllCastleDataForInit().RoomsList;
		for(int i=0; i<allRooms.Count; i++)
		{
			if(!CanRoomBeUpdated(allRooms[i]))
			{
				continue;
			}
			
			GameObject roomGO = GetRoomObjectFromRoomDataRef(allRooms[i]);
			
			if(roomGO == null)
			{
				continue;
			}
			
			Singleton.DataManager.CastleManager.Writer.FinishRoomConstruction(allRooms[i].Name);
			BaseRoomEdit roomRef = roomGO.GetComponent<BaseRoomEdit>();
			roomRef.Initialize(
				allRooms[i].Name, 
				allRooms[i].BalconomyId, 
				allRooms[i].Type, 
				allRooms[i].Level, 
				allRooms[i].IsUnderConstruction);
			OnCastleRoomEvent(RoomEventType.ROOM_CONSTRUCTION_FINISHED,roomRef.gameObject);
		}
	}
	
	/// <summary>
	/// True while the room's level is below the maximum allowed at the current throne room level.
	/// With a maximum of 5, a level 4 room can be upgraded and a level 5 room cannot.
	/// </summary>
	public bool CanRoomBeUpdated(RoomData roomData)
	{
		int maxLevel = Singleton.DataManager.BalconomyManager.Viewer.GetRoomMaxLevelForThroneAtLevel(
			roomData.BalconomyId, Singleton.DataManager.CastleManager.Viewer.GetThroneRoomLevel());
		
		return maxLevel > roomData.Level;
	}
	
	/// <summary>
	/// Boosted means BoostFinishTime is still in the future.
	/// </summary>
	public bool IsProductionRoomAlreadyBoosted(ProductionRoomData roomData)
	{
		return GetRemainingRoomBoostTime(roomData).TotalSeconds > 0;
	}
	
	/// <summary>
	/// Building level Level + 1 ends its configured duration after BuildingStartTimestamp, and the
	/// result is that end minus now, negative once overdue. A build started at 10:00 lasting 600
	/// seconds returns 3 minutes at 10:07 and minus 1 minute at 10:11.
	/// </summary>
	public TimeSpan GetRemainingRoomConstructionTime(RoomData roomData)
	{
		int duration = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelConstructionTime(roomData.BalconomyId, roomData.Level + 1);
		DateTime endingTime = roomData.BuildingStartTimestamp.AddSeconds(duration);
		
		return endingTime.Subtract(Singleton.TimeMachine.GetRealUtcTime());
	}
	
	/// <summary>
	/// Splits the time since LastCollectTime into a boosted part, before BoostFinishTime, and a
	/// normal part. It multiplies both by the level's productionRate, doubles the boosted part and
	/// floors the sum. Example: collect at T, boost end at T+100 s, now at T+300 s, rate 0.5/s
	/// gives 100×0.5×2 + 200×0.5 = 200. Rooms under construction yield 0. A LastCollectTime later
	/// than now gives a negative result, which callers clamp at 0 after adding the stored quantity.
	/// </summary>
	public int GetQuantityProducedSinceLastCheck(ProductionRoomData prodRoomData)
	{
		if (!prodRoomData.IsUnderConstruction)
		{
			DateTime now = Singleton.TimeMachine.GetRealUtcTime();
			
			TimeSpan normalProductionTime = new TimeSpan(0);
			TimeSpan boostProductionTime = new TimeSpan(0);
			
			// The last collect came after the boost ended, so all elapsed time counts as normal.
			if (prodRoomData.LastCollectTime >= prodRoomData.BoostFinishTime)
			{
				boostProductionTime = new TimeSpan(0);
				normalProductionTime = now.Subtract(prodRoomData.LastCollectTime);
			}
			else if (now <= prodRoomData.BoostFinishTime)
			{
				// The boost is still running, so all elapsed time counts as boosted.
				boostProductionTime = now.Subtract(prodRoomData.LastCollectTime);
				normalProductionTime = new TimeSpan(0);
			}
			else if (prodRoomData.LastCollectTime < prodRoomData.BoostFinishTime && now > prodRoomData.BoostFinishTime)
			{
				// The boost ended between the last collect and now: time up to BoostFinishTime is
				// boosted and the rest is normal.
				boostProductionTime = prodRoomData.BoostFinishTime.Subtract(prodRoomData.LastCollectTime);
				normalProductionTime = now.Subtract(prodRoomData.BoostFinishTime);
			}
			
			double normalTime = normalProductionTime.TotalSeconds;
			double boostTime = boostProductionTime.TotalSeconds;
			
			float normalResult = (float)normalTime * Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelData(
				prodRoomData.BalconomyId, prodRoomData.Level).productionRate;
			float boostResult = (float)boostTime * Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelData(
				prodRoomData.BalconomyId, prodRoomData.Level).productionRate * BOOST_MULTIPLIER;
			
			return Mathf.FloorToInt(normalResult + boostResult);
		}
		
		return 0;
	}
	
	/// <summary>
	/// Decided only by whether BuildingStartTimestamp differs from default(DateTime), not by the
	/// IsUnderConstruction flag.
	/// </summary>
	public bool IsRoomUnderConstruction(RoomData roomData)
	{
		if (roomData.BuildingStartTimestamp == default(DateTime))
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Negative once the boost has ended.
	/// </summary>
	public TimeSpan GetRemainingRoomBoostTime(ProductionRoomData roomData)
	{
		return roomData.BoostFinishTime.Subtract(Singleton.TimeMachine.GetRealUtcTime());
	}
	
	/// <summary>
	/// Returns the under-construction room with the latest BuildingStartTimestamp, which is the one
	/// with the least time passed, or null when none is under construction. Starting from
	/// float.MaxValue makes the first entry replace the initial pick.
	/// </summary>
	public RoomData GetMostAdvancedInConstructionRoomData()
	{
		float minimumTimePassed = float.MaxValue;
		List<RoomData> underConstList = Singleton.DataManager.CastleManager.Viewer.GetUnderConstructionRoomsList();
		if(underConstList.Count <= 0){
			return null;
		}
		
		RoomData returnValue = underConstList[0];
		
		for (int i=0; i < underConstList.Count; i++)
		{
			TimeSpan timePassed = Singleton.TimeMachine.GetRealUtcTime().Subtract(underConstList[i].BuildingStartTimestamp);
			if (timePassed.TotalSeconds < minimumTimePassed)
			{
				minimumTimePassed = (float) timePassed.TotalSeconds;
				returnValue = underConstList[i];
			}
		}
		
		return returnValue;
	}
	
	/// <summary>
	/// Reports, with a red message, whether another room of this type may not be added. Rooms are
	/// counted by GetRoomBalconomyId in myCastle.Rooms, so a pending new room counts too. A level
	/// limit of 0 means the type is unavailable at the current throne level. Reaching the global
	/// limit ends the check; reaching only the level limit looks for the throne level that raises
	/// it.
	/// </summary>
	public bool IsRoomTypeLimitReached(RoomType roomType)
	{
		string roomId = CastleDataManager.GetRoomId(roomType);
		int count = 0;
		
		foreach (var room in myCastle.Rooms)
		{
			if (room.GetComponent<BaseRoom>().GetRoomBalconomyId() == roomId)
			{
				count++;
			}
		}
		
		int levelLimit = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLimitForThroneAtLevel(roomId, Singleton.DataManager.CastleManager.Viewer.GetThroneRoomLevel());
		int globalLimit = Singleton.DataManager.BalconomyManager.Viewer.GetRoomMaxLimit(roomId);
		
		if (levelLimit == 0)
		{
			Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_8"), Color.red);
			return true;
		}
		
		// A count at or above the global limit is reported here, so the level check below only
		// runs while a higher throne level can still raise the limit.
		if (count >= globalLimit)
		{
			Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_3"), Color.red);
			return true;
		}
		
		if (count >= levelLimit)
		{
			// Walks up the throne levels until the limit differs from the current one, then names
			// that level in the message. If the limit is 2 at throne levels 3 and 4 and becomes 3
			// at level 5, the message shows 5.
			int limitToCheck = levelLimit;
			int throneRoomLevel = Singleton.DataManager.CastleManager.Viewer.GetThroneRoomLevel();
			
			while(limitToCheck == levelLimit) {
				throneRoomLevel++;
				limitToCheck = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLimitForThroneAtLevel(
					roomId, throneRoomLevel);
			}
			
			Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_25") + " " + throneRoomLevel, Color.red);
			return true;
		}
		
		
		
		return false;
	}
	
	/// <summary>
	/// A builder is free while fewer constructions run than there are builders. When none is free
	/// and showCantorIfNoBuilders is set, the exchange popup opens in FREE_BUILDER mode. Its price
	/// comes from GetImmediateFinishGemsConst, using the remaining time of the room picked by
	/// GetMostAdvancedInConstructionRoomData.
	/// </summary>
	public bool IsAnyBuilderFree(bool showCantorIfNoBuilders)
	{
		int buildersCount = Singleton.DataManager.CastleManager.Viewer.GetBuildersCount ();
		int constructionsCount = Singleton.DataManager.CastleManager.Viewer.GetConstructionsCount ();
		
		if (constructionsCount >= buildersCount)
		{
			if(showCantorIfNoBuilders)
			{
				int price = Singleton.DataViewer.EconomyData.GetImmediateFinishGemsConst(
					(float)GetRemainingRoomConstructionTime(GetMostAdvancedInConstructionRoomData()).TotalSeconds
					);
				PriceBonusData pbd = new PriceBonusData(price, "Finish construction to free builder", PriceBonusData.PBDType.PBD_IMMEDIATE_FINISH_UPGRADE);
				Usefull.ShortCalls.ShowPopup(
					PopupManager.EPopupType.CANTOR_POPUP, 
					new CantorPopup.CantorPopupParams(CantorPopup.CantorPopupMode.FREE_BUILDER, pbd, 0.2f)
					);
			}
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Builders minus constructions. The result is not clamped, so it is negative if more
	/// constructions run than there are builders.
	/// </summary>
	public int GetFreeBuildersCount()
	{
		int buildersCount = Singleton.DataManager.CastleManager.Viewer.GetBuildersCount ();
		int constructionsCount = Singleton.DataManager.CastleManager.Viewer.GetConstructionsCount ();

		return (buildersCount - constructionsCount);
	}
	
	/// <summary>
	/// Matches by name in myCastle.Rooms and returns the first hit, or null. Null entries are
	/// skipped, and under Unity's equality these include destroyed objects.
	/// </summary>
	public GameObject GetRoomObjectFromRoomDataRef(RoomData roomData)
	{
		for (int i=0; i<myCastle.Rooms.Count; i++)
		{
			if (myCastle.Rooms[i] != null && myCastle.Rooms[i].GetComponent<BaseRoom>().GetRoomName() == roomData.Name)
			{
				return myCastle.Rooms[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Maps a room type to its analytics upgrade event; an unmapped type is logged and reported as
	/// UPGRADE_EMPTY_ROOM.
	/// </summary>
	private BIManager.ROOM_UPGRADE_BAEVENT RoomUpgradeRoomResolver(RoomType roomType)
	{
		switch(roomType)
		{
		case RoomType.ACADEMY_OF_MAGIC:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_ACADEMY_OF_MAGIC;
		case RoomType.ALCHEMICAL_WORKSHOP:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_ALCHEMICAL_WORKSHOP;
		case RoomType.AMMO_STORAGE:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_AMMO_STORAGE;
		case RoomType.ARCHER:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_ARCHER;
		case RoomType.ARMORY:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_ARMORY;
		case RoomType.BASE_ROOM:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_BASE_ROOM;
		case RoomType.BUILDER:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_BUILDER;
		case RoomType.CANNON:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_CANNON;
		case RoomType.CATAPULT_WORKSHOP:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_CATAPULT_WORKSHOP;
		case RoomType.DEFENCE_FIELD_SPEED:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_DEFENCE_FIELD_SPEED;
		case RoomType.EMPTY_ROOM:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_EMPTY_ROOM;
		case RoomType.EXPLORER:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_EXPLORER;
		case RoomType.FORTIFICATIONS_BIGTOWER:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_FORTIFICATIONS_BIGTOWER;
		case RoomType.FORTIFICATIONS_BRIDGE_LEFT:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_FORTIFICATIONS_BRIDGE_LEFT;
		case RoomType.FORTIFICATIONS_BRIDGE_RIGHT:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_FORTIFICATIONS_BRIDGE_RIGHT;
		case RoomType.FORTIFICATIONS_COPING:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_FORTIFICATIONS_COPING;
		case RoomType.FORTIFICATIONS_ROOF:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_FORTIFICATIONS_ROOF;
		case RoomType.FORTIFICATIONS_ROOF1:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_FORTIFICATIONS_ROOF1;
		case RoomType.FORTIFICATIONS_ROOFTOP_LEFT:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_FORTIFICATIONS_ROOFTOP_LEFT;
		case RoomType.FORTIFICATIONS_ROOFTOP_RIGHT:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_FORTIFICATIONS_ROOFTOP_RIGHT;
		case RoomType.FORTIFICATIONS_ROOM_LEFT:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_FORTIFICATIONS_ROOM_LEFT;
		case RoomType.FORTIFICATIONS_ROOM_RIGHT:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_FORTIFICATIONS_ROOM_RIGHT;
		case RoomType.FORTIFICATIONS_TOWER_LEFT:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_FORTIFICATIONS_TOWER_LEFT;
		case RoomType.FORTIFICATIONS_TOWER_RIGHT:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_FORTIFICATIONS_TOWER_RIGHT;
		case RoomType.FORTIFICATIONS_WALL_LEFT:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_FORTIFICATIONS_WALL_LEFT;
		case RoomType.FORTIFICATIONS_WALL_RIGHT:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_FORTIFICATIONS_WALL_RIGHT;
		case RoomType.LABORATORY:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_LABORATORY;
		case RoomType.MANA_POTION_STORAGE:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_MANA_POTION_STORAGE;
		case RoomType.SHOOTING_ANTI_ALTILERY:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_SHOOTING_ANTI_ALTILERY;
		case RoomType.SHOOTING_HOMING_MISSILE:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_SHOOTING_HOMING_MISSILE;
		case RoomType.SHOOTING_LASER_RAY:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_SHOOTING_LASER_RAY;
		case RoomType.TAX_COLLECTOR:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_TAX_COLLECTOR;
		case RoomType.THRONE:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_THRONE;
		case RoomType.TREASURY_VAULT:
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_TREASURY_VAULT;
		default:
			DebugUtils.LogError("Undefined room upgrade found!");
			return BIManager.ROOM_UPGRADE_BAEVENT.UPGRADE_EMPTY_ROOM;
		}
	}
	
	
	#region loading
	
	// Loads the castle model from the currently set CastleSource
	public void LoadCastleFromSource() {
		// _castleLoadSource holds CASTLE_FROM_PROFILE, its first member, until SetCastleSource is
		// called.
		switch(_castleLoadSource) {
		case CastleSource.CASTLE_FROM_PROFILE:
			LoadCastleFromTargetData(Singleton.DataManager.CastleManager.Viewer.GetAllCastleDataForInit());
			break;
		case CastleSource.CASTLE_FROM_CLOUD:
			LoadCastleFromTargetData(Singleton.DataManager.CastleManager.EnemyCastleViewer.GetAllCastleDataForInit());
			break;
		case CastleSource.CASTLE_FROM_REPLAY:
			LoadCastleFromReplayData(Singleton.DataManager.ReplayData.Data.Castle);
			break;
		}
	}

	/// <summary>
	/// Battle setup. Linking each tile to its neighbours needs _gridData, which InitializeCastle
	/// builds just before calling this.
	/// </summary>
	private void InitializeCastleForBattle()
	{
		if (myCastle != null) {
			myCastle.GetComponent<CastleHelper>().PrepareRooms();
			FindRoomTileNeighbours(_gridData);

			Singleton.CatapultManager.ResetCatapult();	//Sets catapult to correct position.
		} else {
			DebugUtils.Log("Can't initialize castle for battle - my castle is null!");
		}
	}

	/// <summary>
	/// Subscribed in Initialize, so tile physics is switched on when the battle starts, not when
	/// the castle loads.
	/// </summary>
	private void OnBattleBegin() {
		_gridData.TurnPhysicsForSelectedTiles();
	}
	
	/// <summary>
	/// The replay loader calls this instead of InitializeCastle, so no occupancy grid is built for
	/// a replay.
	/// </summary>
	public void InitializeCastleForReplay()
	{
		if (myCastle != null) {
			myCastle.GetComponent<CastleHelper>().PrepareRoomsForReplay();
		} else {
			DebugUtils.Log("Can't initialize castle for replay - my castle is null!");
		}
	}

	/// <summary>
	/// Links each tile to its neighbour in each of the four directions when both sides allow the
	/// join. For example, a north link needs this tile to allow a northern neighbour and the tile
	/// above to allow a southern one. Tiles on the grid edge get no outward link, and a null grid
	/// leaves every tile unlinked.
	/// </summary>
	private void FindRoomTileNeighbours(RoomGridData data) {
		if (data != null && data.RoomsGrid != null) {
			for (int j=0; j<data.GridHeight; j++) {
				for (int i=0; i<data.GridWidth; i++) {
					if (data.RoomsGrid[i,j] == null) {
						continue;
					}

					if (j < data.GridHeight - 1) {
						if (data.RoomsGrid[i,j].GetComponent<BaseRoomTile>().CanHaveNeighbourToNorth == true) {
							if (data.RoomsGrid[i, j+1] != null && data.RoomsGrid[i,j+1].GetComponent<BaseRoomTile>().CanHaveNeighbourToSouth == true) {
								data.RoomsGrid[i,j].GetComponent<BaseRoomTile>().neighbourTileNorth = data.RoomsGrid[i, j+1].GetComponent<BaseRoomTile>();
							}
						}
					}
					
					if (j > 0) {
						if (data.RoomsGrid[i,j].GetComponent<BaseRoomTile>().CanHaveNeighbourToSouth == true) {
							if (data.RoomsGrid[i,j-1] != null && data.RoomsGrid[i,j-1].GetComponent<BaseRoomTile>().CanHaveNeighbourToNorth == true) {
								data.RoomsGrid[i,j].GetComponent<BaseRoomTile>().neighbourTileSouth = data.RoomsGrid[i,j-1].GetComponent<BaseRoomTile>();
							}
						}
					}

					if (i < data.GridWidth - 1) {
						if (data.RoomsGrid[i,j].GetComponent<BaseRoomTile>().CanHaveNeighbourToEast == true) {
							if (data.RoomsGrid[i+1,j] != null && data.RoomsGrid[i+1,j].GetComponent<BaseRoomTile>().CanHaveNeighbourToWest == true) {
								data.RoomsGrid[i,j].GetComponent<BaseRoomTile>().neighbourTileEast = data.RoomsGrid[i+1,j].GetComponent<BaseRoomTile>();
							}
						}
					}

					if (i > 0) {
						if (data.RoomsGrid[i,j].GetComponent<BaseRoomTile>().CanHaveNeighbourToWest == true) {
							if (data.RoomsGrid[i-1,j] != null && data.RoomsGrid[i-1,j].GetComponent<BaseRoomTile>().CanHaveNeighbourToEast == true) {
								data.RoomsGrid[i,j].GetComponent<BaseRoomTile>().neighbourTileWest = data.RoomsGrid[i-1,j].GetComponent<BaseRoomTile>();
							}
						}
					}
				}
			}
		}
	}
	
	// Real loading logic
	private void LoadCastleFromTargetData(CastleDataManager.CastleData castleDataToLoad) {
		// Replaces every room object with new ones built from the castle data, each placed by its
		// layout id in the active layout and initialized from its entry. GameObject.Destroy only
		// takes effect at the end of the frame, but the list is cleared first, so the grid built
		// by InitializeCastle sees only the new rooms.
		if (castleDataToLoad != null) {
			//REMOVE ALL ROOMS OR TILES
			foreach (var room in myCastle.GetComponent<Castle>().Rooms) { //remove rooms
				GameObject.Destroy(room.gameObject);
			}
			myCastle.GetComponent<Castle>().Rooms.Clear(); //clear rooms List
			
			DestroyCache destroyCacheRef = GameObject.Find("DestroyCache").GetComponent<DestroyCache>();
			
			if (destroyCacheRef != null) {
				destroyCacheRef.CleanUpThisMess();
			}
			//INSTANTIATE ROOMS OR TILES
			for(int i=0; i<castleDataToLoad.RoomsList.Count; i++) {
				GameObject go = Singleton.DataManager.PrefabLoader.InstiantiateRoomPrefabInCurrentThemeForMode(
					castleDataToLoad.RoomsList[i].Type.ToString());
				go.transform.parent = myCastle.transform;
				
				SetPositionByLayout(castleDataToLoad.RoomsList[i], go, castleDataToLoad.Layouts[castleDataToLoad.activeLayout]);
				
				go.GetComponent<BaseRoom>().Initialize(
					castleDataToLoad.RoomsList[i].Name, 
					castleDataToLoad.RoomsList[i].BalconomyId,
					castleDataToLoad.RoomsList[i].Type,
					castleDataToLoad.RoomsList[i].Level,
					castleDataToLoad.RoomsList[i].IsUnderConstruction
				);
				myCastle.GetComponent<Castle>().Rooms.Add(go);
			}
			
			// InitializeCastle builds the grid and runs the scene-specific setup; only after that
			// is CastleLoaded.DONE raised and the castle marked initialized.
			Singleton.CastleManager.InitializeCastle();
			Singleton.SiEventManager.RaiseSiEvent(CastleLoaded.DONE);

			_bInitialized = true;
		}
	}
	
	/// <summary>
	/// Same rebuild as the profile path, with three differences. Positions come straight from the
	/// replay's stored local positions, the room type is parsed from a string, and the id passed to
	/// Initialize is derived from that type with CastleDataManager.GetRoomId.
	/// </summary>
	private void LoadCastleFromReplayData(ReplayDataManager.CastleData castleDataToLoad) {
		if (castleDataToLoad != null) {
			//REMOVE ALL ROOMS OR TILES
			foreach (var room in myCastle.GetComponent<Castle>().Rooms)
			{ //remove rooms
				GameObject.Destroy(room.gameObject);
			}
			myCastle.GetComponent<Castle>().Rooms.Clear(); //clear rooms List
			
			DestroyCache destroyCacheRef = GameObject.Find("DestroyCache").GetComponent<DestroyCache>();
			
			if (destroyCacheRef != null)
			{
				destroyCacheRef.CleanUpThisMess();
			}
			//INSTANTIATE ROOMS OR TILES
			for(int i=0; i<castleDataToLoad.RoomsList.Count; i++)
			{
				ReplayDataManager.CastleRoomData roomData = castleDataToLoad.RoomsList[i];
				
				GameObject go = Singleton.DataManager.PrefabLoader.InstiantiateRoomPrefabInCurrentThemeForMode(
					roomData.RoomType.ToString());
				go.transform.parent = myCastle.transform;
				
				Usefull.SetLocalPosition(go, new Vector2(castleDataToLoad.RoomsList[i].Position.x, castleDataToLoad.RoomsList[i].Position.y));
				
				CastleDataManager.CastleData.RoomType roomType = 
					(CastleDataManager.CastleData.RoomType)Enum.Parse(typeof(CastleDataManager.CastleData.RoomType), roomData.RoomType);
				go.GetComponent<BaseRoom>().Initialize(
					roomData.Name, 
					CastleDataManager.GetRoomId(roomType),
					roomType,
					roomData.RoomLevel,
					roomData.IsUnderConstruction
					);
				myCastle.GetComponent<Castle>().Rooms.Add(go);
			}
			
			Singleton.CastleManager.InitializeCastleForReplay();
			Singleton.SiEventManager.RaiseSiEvent(CastleLoaded.DONE);

			_bInitialized = true;
		}
	}

	public bool IsFullyInitialized() {
		return _bInitialized;
	}
	
	// Triggered by the ProfileDataManager - once the data has finished being downloaded, castle starts creating
	private void OnRandomCastleDataDownloaded(List<PlayerJSONProfile.CastleData.RoomData> castleData,
	                                          PlayerJSONProfile.CastleData.RoomListLayout layoutData,
	                                          List<PlayerJSONProfile.CastleData.StorageResorcesData> resourcesData,
	                                          ProfileDataManager.ProfileDataPullResult result,
	                                          ProfileDataManager.ProfileDataPullUsage usage)	{
		// Acts only on a successful pull: the source switches to the cloud and the battle or scout
		// scene is loaded. The room data passed in is not read here, since the new scene's
		// PROGRESS phase loads it through LoadCastleFromSource and EnemyCastleViewer. Any other
		// usage changes only the source.
		if(result == ProfileDataManager.ProfileDataPullResult.SYNC_PULL_SUCCESSFUL) { //the pool was successfull
			SetCastleSource(CastleManager.CastleSource.CASTLE_FROM_CLOUD);
			switch(usage) {
			case ProfileDataManager.ProfileDataPullUsage.BATTLE: //loading castle for a battle
				Singleton.BattleManager.BattleType =BattleManager.BattleTypeEnum.NORMAL;
				Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_BATTLE);
			break;
			case ProfileDataManager.ProfileDataPullUsage.SCOUT: //loading castle for a spying
				Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_SCOUT);
			break;
			}
		}
	}


	#endregion
	
	
	// Basically finds the correct position of the passed room based on the layout data
	public void SetPositionByLayout(CastleDataManager.CastleData.RoomData roomData, GameObject roomGO, CastleDataManager.CastleData.RoomsLayout layout) {
		// Looks up the position stored for the room's layout id. If the layout has none, an error
		// is logged and the object keeps the position it already had.
		Vector2 roomPosition;
		
		if (layout.TryGetRoomPosition(roomData.RoomLayoutID, out roomPosition)) {
			Usefull.SetLocalPosition(roomGO, roomPosition);
		} else {
			DebugUtils.LogError("Couldn't get room position from layout!");
		}
	}
	
	public void SetCastleSource(CastleSource source) {
		_castleLoadSource = source;
		
		if(source == CastleSource.CASTLE_FROM_PROFILE) {
			Singleton.DataManager.CastleManager.SetPlayersCastleAsEnemy();
		}
	}
	
	public CastleSource GetCastleSource() {
		return _castleLoadSource;
	}

	/// <summary>
	/// Set by SetCastleSource and read by LoadCastleFromSource on each scene load.
	/// </summary>
	CastleManager.CastleSource _castleLoadSource;
	
	/// <summary>
	/// Call this once, before any scene loads. It subscribes to scene, profile-pull and battle
	/// events and creates the GridLayout that OnSceneLoad anchors. A second call would subscribe
	/// every handler again.
	/// </summary>
	public void Initialize() {
		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
		Singleton.DataManager.ProfileManager.OnCastleDataSyncPull += OnRandomCastleDataDownloaded;
		Singleton.BattleManager.OnBattleBegin += OnBattleBegin;
		gridLayout = new GridLayout();
	}
	
	/// <summary>
	/// At BEGIN, the initialized flag is reset, the castle and DestroyCache objects are found by
	/// name, and the grid layout is anchored at the castle position. The main scene also sizes the
	/// grid sprite at 160 units per cell plus 2, so 10 cells give 1602. At PROGRESS, the castle is
	/// loaded in the main, battle, replay and scout scenes.
	/// </summary>
	private void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase) {
		if(phase==ScenesManager.LevelStatePhase.BEGIN) {
			_bInitialized = false;
			
			GameObject castleGameObject = GameObject.Find("castle");
			GameObject destroyCacheGameObject = GameObject.Find("DestroyCache");
			
			if(castleGameObject != null) {
				myCastle = castleGameObject.GetComponent<Castle>();
				gridLayout.Initialize(myCastle.transform.position);

				if (sceneType == ScenesManager.ESceneType.SCENE_MAIN) {
					myCastle.SetGridLayoutSpriteSize(new Vector2(gridLayout.gridIndexHorizontalCount * 160f + 2f, gridLayout.gridIndexVerticalCount * 160f + 2f));
				}
			}
			
			if(destroyCacheGameObject != null) {
				destroyCache = destroyCacheGameObject.GetComponent<DestroyCache>();
			}
			
		} else if(phase == ScenesManager.LevelStatePhase.PROGRESS) {
			if(Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN ||
			   Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_BATTLE ||
			   Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_REPLAY ||
			   Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_SCOUT){
				LoadCastleFromSource();
			}
		}
	}
	
	/// <summary>
	/// Edit logic runs only in the main scene.
	/// </summary>
	public void Update() {
		if(Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN) {
			EditUpdate();
		}
	}

	/// <summary>
	/// Builds a fresh occupancy grid from myCastle.Rooms, then runs the battle or edit setup for
	/// the current scene. Other scenes get only the grid and the flag placement.
	/// </summary>
	public void InitializeCastle() {
		_gridData = new RoomGridData();
		_gridData.CreateRoomTilesGrid(myCastle.Rooms);

		if (Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_BATTLE) {
			InitializeCastleForBattle();
		} else if (Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN) {
			InitializeCastleForEdit();
		}

		myCastle.GetComponent<Castle>().SetFlagInProperPosition();
	}


	/// <summary>
	/// Returns the ArmoryRoomEdit component of each room that has one, or an empty list when there
	/// is no castle or room list.
	/// </summary>
	public List<ArmoryRoomEdit> GetAllArmoryEditRoomsScriptsList()
	{
		List<ArmoryRoomEdit> returnList = new List<ArmoryRoomEdit>();

		if(myCastle==null || myCastle.Rooms==null) {
			return returnList;
		}

		foreach(var go in myCastle.Rooms) {
			ArmoryRoomEdit room = go.GetComponent<ArmoryRoomEdit>();
			
			if(room != null) {
				returnList.Add(room);
			}
		}
		
		return returnList;
	}
	
	
	
	/// <summary>
	/// Works on the castle data only; no room object or _inConstructionRoomsList entry is touched
	/// here.
	/// </summary>
	public void DebugFinishAllConstructions()
	{
		Singleton.DataManager.CastleManager.Writer.ImmediatlyFinishAllBuildings();
	}
}
