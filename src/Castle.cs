/*
 * Measures and positions a castle built from the room GameObjects in Rooms, and places a tinted
 * flag on it. GetCastleSize uses each room's BaseRoom extent in grid cells, while the center and
 * left bound use room and tile positions and skip null rooms and rooms with no children.
 * SetFlagInProperPosition creates the flag once from FlagPrefab, and later calls reactivate and
 * move it; HideFlagForDrag hides it between those calls. The debug markers are hidden in Start
 * unless bShowDebugMarkers is set, in which case they are moved to each newly computed center and
 * left bound.
 */
using UnityEngine;
using System.Collections.Generic;

public class Castle : MonoBehaviour
{
	public List<GameObject> Rooms;
	public GameObject GridLayoutSprite;

	public bool bShowDebugMarkers;
	public GameObject middleCastleMarker;
	public GameObject leftBoundMarker;

	public GameObject FlagPrefab;
	GameObject FlagGO;

	Color AlliesFlagColor = new Color(0.282f, 0.792f, 0.8f);
	Color EnemyFlagColor = new Color(0.603f, 0, 0);

	// Use this for initialization
	public void Start()
	{
		if (!bShowDebugMarkers)
		{
			if (this.middleCastleMarker != null)
			{
				this.middleCastleMarker.SetActive(false);
			}
			if (this.leftBoundMarker != null)
			{
				this.leftBoundMarker.SetActive(false);
			}
		}
	}

	public void SetGridLayoutSpriteSize(Vector2 newSize)
	{
		GridLayoutSprite.GetComponent<tk2dTiledSprite>().dimensions = newSize;
	}

	public Vector2 GetCastleSize()
	{
		// The extents start at opposite extremes so the first room replaces them. With no rooms,
		// BotRight minus TopLeft overflows, so both size components come out as negative infinity.
		Vector2 TopLeft = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 BotRight = new Vector2(float.MinValue, float.MinValue);

		foreach (GameObject roomGo in this.Rooms)
		{
			BaseRoom baseRoom = roomGo.GetComponent<BaseRoom>();
			// Each room is treated as centered on its transform, spanning half its cell count
			// times RoomGridSize on each side. For example, a room at x=10 with RoomWidth 4 and
			// grid size 2 spans x 6 to 14.
			if (roomGo.transform.position.x - (baseRoom.RoomWidth * BaseRoom.RoomGridSize * 0.5f) < TopLeft.x)
			{
				TopLeft.x = roomGo.transform.position.x - (baseRoom.RoomWidth * BaseRoom.RoomGridSize * 0.5f);
			}
			if (roomGo.transform.position.y - (baseRoom.RoomHeight * BaseRoom.RoomGridSize * 0.5f) < TopLeft.y)
			{
				TopLeft.y = roomGo.transform.position.y - (baseRoom.RoomHeight * BaseRoom.RoomGridSize * 0.5f);
			}
			if (roomGo.transform.position.x + (baseRoom.RoomWidth * BaseRoom.RoomGridSize * 0.5f) > BotRight.x)
			{
				BotRight.x = roomGo.transform.position.x + (baseRoom.RoomWidth * BaseRoom.RoomGridSize * 0.5f);
			}
			if (roomGo.transform.position.y + (baseRoom.RoomHeight * BaseRoom.RoomGridSize * 0.5f) > BotRight.y)
			{
				BotRight.y = roomGo.transform.position.y + (baseRoom.RoomHeight * BaseRoom.RoomGridSize * 0.5f);
			}
		}
		Vector2 size = new Vector2(BotRight.x - TopLeft.x, BotRight.y - TopLeft.y);
		return size;
	}

	public Vector3 GetCenterOfCastle ()
	{
		// Only room positions are used here, not room extents, so the result is the midpoint of
		// the room centers rather than of the castle's outline.
		Vector2 TopLeft = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 BotRight = new Vector2(float.MinValue, float.MinValue);

		foreach (GameObject roomGo in this.Rooms)
		{
			if (roomGo == null)
			{
				continue;
			}
			//Don't use empty rooms when looking for the center point
			if (roomGo.transform.childCount == 0)
			{
				continue;
			}
			if (roomGo.transform.position.x < TopLeft.x)
			{
				TopLeft.x = roomGo.transform.position.x;
			}
			if (roomGo.transform.position.y < TopLeft.y)
			{
				TopLeft.y = roomGo.transform.position.y;
			}
			if (roomGo.transform.position.x > BotRight.x)
			{
				BotRight.x = roomGo.transform.position.x;
			}
			if (roomGo.transform.position.y > BotRight.y)
			{
				BotRight.y = roomGo.transform.position.y;
			}
		}

		// For example, non-empty rooms at x 0 and 8 give a center x of 4. If every room is
		// skipped, float.MaxValue plus float.MinValue cancels to 0, so the center is the origin.
		// The z is always 0 because it comes from the Vector2 cast.
		Vector3 center = (Vector3)((TopLeft + BotRight) / 2);
		if (this.bShowDebugMarkers)
		{
			// The marker keeps its own z, so only its x and y follow the center.
			Usefull.SetWorldPosition(middleCastleMarker, new Vector3(center.x, center.y, middleCastleMarker.transform.position.z));
		}
		return center;
	}

	public float GetLeftBoundOfCastle()
	{
		// There are two passes: the first finds the non-empty room with the smallest x, and the
		// second finds that room's leftmost tile.
		float leftBound = float.MaxValue;
		float leftMost = float.MaxValue;
		GameObject leftMostRoom = null;
		foreach (GameObject roomGo in this.Rooms)
		{
			if (roomGo == null)
			{
				continue;
			}
			//go through rooms to get the leftmost one
			if (roomGo.transform.position.x < leftMost && roomGo.transform.childCount > 0)
			{
				leftMost = roomGo.transform.position.x;
				leftMostRoom = roomGo;
			}
		}

		if (leftMostRoom != null)
		{
			// leftMost is reused as the minimum for the tile search, so it has to be reset after
			// the room pass.
			leftMost = float.MaxValue;
			GameObject leftMostRoomTile = null;
			BaseRoom leftMostRoomComponent = leftMostRoom.GetComponent<BaseRoom>();

			foreach (GameObject roomTileGo in leftMostRoomComponent.RoomGrid)
			{
				if (roomTileGo == null)
				{
					continue;
				}
				if (roomTileGo.transform.position.x < leftMost)
				{
					leftMost = roomTileGo.transform.position.x;
					leftMostRoomTile = roomTileGo;
				}
			}

			if (leftMostRoomTile != null)
			{
				// A tile is centered on its position, so its left edge is half a grid cell further
				// left. For example, a tile at x=3 with grid size 2 gives a bound of 2.
				leftBound = leftMostRoomTile.transform.position.x - BaseRoom.RoomGridSize * 0.5f;
			}
			else
			{
				// When the room's grid holds no non-null tile, the room's own x is used as the
				// bound.
				leftBound = leftMostRoom.transform.position.x;
			}
		}
		else
		{
			// When no room has children, the castle's own x is used as the bound.
			leftBound = this.gameObject.transform.position.x;
		}

		if (this.bShowDebugMarkers)
		{
			// The marker takes its y and z from middleCastleMarker, so middleCastleMarker must be
			// assigned whenever the markers are shown.
			Usefull.SetWorldPosition(leftBoundMarker, new Vector3(leftBound, this.middleCastleMarker.transform.position.y, this.middleCastleMarker.transform.position.z));
		}
		return leftBound;
	}

	public void HideFlagForDrag()
	{
		if(FlagGO != null)
		{
			// The flag is only deactivated, not destroyed; SetFlagInProperPosition activates it
			// again.
			FlagGO.GetComponent<BaseGraphicControl>().Activate(false);
		}
	}

	public void SetFlagInProperPosition()
	{
		Vector3 flagPos = new Vector3(0,0,0);
		
		// The top room is the non-empty room with the greatest y. Its BaseRoom flag anchor
		// supplies the flag position; without one, the position stays at the origin.
		float topMost = float.MinValue;
		GameObject topMostRoom = null;
		foreach (GameObject roomGo in this.Rooms)
		{
			if (roomGo == null)
			{
				continue;
			}
			//go through rooms to get the one at the top
			if (roomGo.transform.position.y > topMost && roomGo.transform.childCount > 0)
			{
				topMost = roomGo.transform.position.y;
				topMostRoom = roomGo;
			}
		}
		
		if(topMostRoom != null && topMostRoom.GetComponent<BaseRoom>() != null)
		{
			flagPos = topMostRoom.GetComponent<BaseRoom>().GetFlagAnchor();
		}
		
		if(FlagGO == null)
		{
			// In battle scenes the flag is parented to the first tile of the top room whose
			// BaseRoomTile has a RoomTile. In main and scout scenes it is parented to the castle.
			// In any other scene type no flag is created.
			if (Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_BATTLE)
			{
				//Adding the flag to the first empty room.
				if (topMostRoom != null && topMostRoom.GetComponent<BaseRoom>() != null && topMostRoom.GetComponent<BaseRoom>().RoomGrid != null)
				{
					for (int i = 0; i < topMostRoom.GetComponent<BaseRoom>().RoomGrid.Length; i++)
					{
						// Sometimes null passed here, it happens because base room setsActive(false) on their game object.
						if (topMostRoom.GetComponent<BaseRoom>().RoomGrid[i] == null ||
							topMostRoom.GetComponent<BaseRoom>().RoomGrid[i].GetComponent<BaseRoomTile>() == null)
						{
							continue;
						}

						if (topMostRoom.GetComponent<BaseRoom>().RoomGrid[i].GetComponent<BaseRoomTile>().RoomTile != null)
						{
							// Instantiate with a parent keeps the prefab's world pose, so the
							// anchor position is then set explicitly in world space.
							FlagGO = GameObject.Instantiate(FlagPrefab, topMostRoom.GetComponent<BaseRoom>().RoomGrid[i].gameObject.transform);
							FlagGO.transform.position = flagPos;
							break;
						}
					}			
				}
			}
			else if (Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN || Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_SCOUT)
			{
				FlagGO = GameObject.Instantiate(FlagPrefab, this.gameObject.transform);
				FlagGO.transform.position = flagPos;
			}
			
		}
		else
		{
			//Make the flag active in case it wasn't.
			if(FlagGO.GetComponent<BaseGraphicControl>() != null && FlagGO.GetComponent<BaseGraphicControl>().isActiveAndEnabled == false)
			{
				FlagGO.GetComponent<BaseGraphicControl>().Activate(true);
			}
			// Only update the flag to the proper position, not Z because that will make it appear under the wall ;(
			FlagGO.transform.position = (new Vector3(flagPos.x, flagPos.y, FlagGO.transform.position.z));
		}
		
		// FlagGO can still be null here if no tile qualified or the scene type creates no flag;
		// there is nothing to tint in that case.
		if (FlagGO == null)
		{
			return;
		}

		// The allied color is used in the main scene or in test battles, and the enemy color
		// everywhere else, scout scenes included. Only the first SpriteRenderer found in the
		// flag's hierarchy is tinted.
		if (Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN || Singleton.BattleManager.BattleType == BattleManager.BattleTypeEnum.TEST)
		{
			SpriteRenderer sr = FlagGO.GetComponentInChildren<SpriteRenderer>();
			if (sr != null)
			{
				sr.color = AlliesFlagColor;
			}
		}
		else
		{
			SpriteRenderer sr = FlagGO.GetComponentInChildren<SpriteRenderer>();
			if (sr != null)
			{
				sr.color = EnemyFlagColor;
			}
		}
	}
}
