using UnityEngine;

/// <summary>
/// The castle's building grid, in world units. Its lower-left corner is the castle's position and
/// each cell is one room tile, BaseRoom.RoomGridSize wide and high (the grid sprite draws a cell
/// as 160 pixels). A room is placed by its centre: a room of even width has its centre on a cell
/// line, one of odd width in the middle of a cell, so that its tiles always sit in the middle of
/// cells. Grid indexes count cells from the lower-left corner, from 0.
/// </summary>
public class GridLayout
{
	private const int GRID_HORIZONTAL_CELLS = 20;
	private const int GRID_VERTICAL_CELLS = 12;

	public int gridIndexHorizontalCount = GRID_HORIZONTAL_CELLS;
	public int gridIndexVerticalCount = GRID_VERTICAL_CELLS;

	public GridAligner Aligner;

	private Vector3 _origin;

	/// <summary>
	/// Snaps rooms to the grid by their size in cells, keeping them inside it.
	/// </summary>
	public class GridAligner
	{
		private GridLayout _layout;

		public GridAligner(GridLayout layout)
		{
			_layout = layout;
		}

		/// <summary>
		/// Moves the position to the nearest place where the room's tiles fill whole cells, with
		/// every tile inside the grid. z is kept.
		/// </summary>
		public void AlignObjectPositionToGridByOBB(GameObject roomObject, ref Vector3 position)
		{
			BaseRoom room = roomObject.GetComponent<BaseRoom>();
			int roomWidth = room.RoomWidth;
			int roomHeight = room.RoomHeight;

			int gridX = _layout.GetCentreIndex(position.x - _layout._origin.x, roomWidth, _layout.gridIndexHorizontalCount);
			int gridY = _layout.GetCentreIndex(position.y - _layout._origin.y, roomHeight, _layout.gridIndexVerticalCount);

			Vector2 aligned = _layout.GetObjectPositionFromGridIndexes(gridX, gridY, roomHeight, roomWidth);
			position.x = aligned.x;
			position.y = aligned.y;
		}
	}

	public GridLayout()
	{
		Aligner = new GridAligner(this);
	}

	/// <summary>
	/// Called when a scene with a castle loads, with the castle's world position.
	/// </summary>
	public void Initialize(Vector3 origin)
	{
		_origin = origin;
	}

	/// <summary>
	/// The column holding world x; left of the grid gives a negative index and right of it an
	/// index from gridIndexHorizontalCount up. Example: x = origin + 5 with cells of 2 gives 2.
	/// </summary>
	public int GetGridIndexHorizontal(float x)
	{
		return Mathf.FloorToInt((x - _origin.x) / BaseRoom.RoomGridSize);
	}

	public int GetGridIndexVertical(float y)
	{
		return Mathf.FloorToInt((y - _origin.y) / BaseRoom.RoomGridSize);
	}

	/// <summary>
	/// World position of a room's centre from its centre index, as CheckIfSpotIsFree counts it: the
	/// room covers width cells from gridX - width/2. Example with cells of 2: width 3 at x 5 covers
	/// columns 4 to 6 and is centred at origin + 11; width 4 at x 5 covers 3 to 6, centred at
	/// origin + 10.
	/// </summary>
	public Vector2 GetObjectPositionFromGridIndexes(int gridX, int gridY, int roomHeight, int roomWidth)
	{
		float x = _origin.x + ((gridX - roomWidth / 2) + roomWidth * 0.5f) * BaseRoom.RoomGridSize;
		float y = _origin.y + ((gridY - roomHeight / 2) + roomHeight * 0.5f) * BaseRoom.RoomGridSize;
		return new Vector2(x, y);
	}

	/// <summary>
	/// Snaps the position to the nearest crossing of cell lines inside the grid and returns the
	/// offset from there to the centre of an object of objectSize cells (width, height): half a cell
	/// along an odd size, nothing along an even one.
	/// </summary>
	public Vector2 AlignPositionToGrid(ref Vector3 position, Vector2 objectSize)
	{
		int lineX = Mathf.Clamp(Mathf.RoundToInt((position.x - _origin.x) / BaseRoom.RoomGridSize), 0, gridIndexHorizontalCount);
		int lineY = Mathf.Clamp(Mathf.RoundToInt((position.y - _origin.y) / BaseRoom.RoomGridSize), 0, gridIndexVerticalCount);
		position.x = _origin.x + lineX * BaseRoom.RoomGridSize;
		position.y = _origin.y + lineY * BaseRoom.RoomGridSize;

		return new Vector2((Mathf.RoundToInt(objectSize.x) % 2) * BaseRoom.RoomGridSize * 0.5f,
		                   (Mathf.RoundToInt(objectSize.y) % 2) * BaseRoom.RoomGridSize * 0.5f);
	}

	/// <summary>
	/// Centre index of a room of roomSize cells whose centre is nearest to the offset from the grid
	/// corner, clamped so that all its cells are inside count cells.
	/// </summary>
	private int GetCentreIndex(float offsetFromOrigin, int roomSize, int count)
	{
		int firstCell = Mathf.RoundToInt(offsetFromOrigin / BaseRoom.RoomGridSize - roomSize * 0.5f);
		firstCell = Mathf.Clamp(firstCell, 0, Mathf.Max(0, count - roomSize));
		return firstCell + roomSize / 2;
	}
}
