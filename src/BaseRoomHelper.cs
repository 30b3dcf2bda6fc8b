/*
 * Builds and prepares a room made of grid tiles, then serves it at runtime. GenerateBaseRoomPrefab
 * fills BaseRoom.RoomGrid row by row with tile instances. PrepareRoomTiles then slices each tile's
 * four corners off and shatters the rest into pieces, each carrying a BaseDestructibleControl. The
 * other methods work on the same RoomGrid: they strip TileJoints, attach replay recorders or
 * players to destructible and decor children, and recolour the room's sprites while changing its
 * render-priority offset for selection. Sprite collections are looked up by name, falling back to
 * the first entry.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

	public class BaseRoomHelper : MonoBehaviour
	{
        /// <summary>
        /// Selects which corner of a tile CutOffBorders slices away.
        /// </summary>
        public enum SpriteCutDirection
        {
            NORTH_EAST,
            NORTH_WEST,
            SOUTH_EAST,
            SOUTH_WEST
        }

		public List<tk2dSpriteCollectionData> roomCollections;
		public List<tk2dSpriteCollectionData> decorCollections;
		/// <summary>
		/// When false, only the outer ring of grid cells is kept, and the inner cells are deleted
		/// right after they are created.
		/// </summary>
		public bool FillInterior = false;
        
        public GameObject BaseRoomTilePrefab;
        public int RoomWidth = 4;
        public int RoomHeight = 4;

        private Color greenColor = new Color(0f, 1f, 0f);
        private Color redColor = new Color(1f, 0f, 0f);
        
		public BaseRoomHelper ()
		{
        }

        /// <summary>
        /// Reuses or adds a BaseRoom, allocates RoomGrid with RoomHeight * RoomWidth slots, and
        /// instantiates one tile per cell as a child of this object.
        /// </summary>
        public void GenerateBaseRoomPrefab()
        {
            BaseRoom baseScript = gameObject.GetComponent<BaseRoom>();

            if(baseScript == null)
            {
                baseScript = gameObject.AddComponent<BaseRoom>();
            }

            // These half extents centre the grid on the parent. With cell size s and a width of 4,
            // cell centres sit at x = -1.5s, -0.5s, 0.5s and 1.5s.
            float height = BaseRoom.RoomGridSize * RoomHeight / 2f;
            float width = BaseRoom.RoomGridSize * RoomWidth / 2f;

            baseScript.RoomGrid = new GameObject[RoomHeight * RoomWidth];

            for(int i = 0; i < RoomHeight; i++)
            {
                // Rows are lettered from 'a' and columns numbered from 1, so row 1, column 2 is
                // named "b3".
                string firstCharacter = Char.ConvertFromUtf32((int)'a' + i);
                for(int j = 0; j < RoomWidth; j++)
                {
                    GameObject gridElement = GameObject.Instantiate(BaseRoomTilePrefab);
                    gridElement.name = firstCharacter + (j+1).ToString();

                    // Grid layout is row-major: cell (i, j) is stored at index i * RoomWidth + j.
                    baseScript.RoomGrid[i * RoomWidth + j] = gridElement;
                    gridElement.transform.parent = transform;
                    // The y position falls as i grows, so row 'a' is the top row.
                    gridElement.transform.localPosition = new Vector3(-width + BaseRoom.RoomGridSize * j + BaseRoom.RoomGridSize / 2f, height - BaseRoom.RoomGridSize * i - BaseRoom.RoomGridSize / 2f, 0);

                    // Kinematic, so forces and gravity do not move the tiles.
                    gridElement.GetComponent<Rigidbody2D>().isKinematic = true;
                }
            }

            // Inner cells are rows 1 to RoomHeight-2 and columns 1 to RoomWidth-2. A 4x4 room
            // therefore loses its four centre cells and keeps 12. Each emptied slot is set to null
            // so later passes over RoomGrid skip it.
            if(!FillInterior)
            {
                for(int i = 1; i < RoomHeight - 1; i++)
                {
                    for(int j = 1; j < RoomWidth - 1; j++)
                    {
                        GameObject.DestroyImmediate(baseScript.RoomGrid[i * RoomWidth + j]);
                        baseScript.RoomGrid[i * RoomWidth + j] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Removes every TileJoint from each non-null grid tile. It does nothing when there is no
        /// BaseRoom.
        /// </summary>
        public void ClearJointsConnections()
        {
            BaseRoom script = GetComponent<BaseRoom>();
            if(script == null) return;

            foreach(GameObject go in script.RoomGrid)
            {
                if(go == null) continue;

                TileJoint[] jointsAttachedToMe = go.GetComponents<TileJoint>();

                if(jointsAttachedToMe != null)
                {
                    foreach(TileJoint joint in jointsAttachedToMe)
                    {
                        GameObject.DestroyImmediate(joint);
                    }
                }
            }
        }

        /// <summary>
        /// Fixed seed makes the random corner cuts below the same on every run. Null RoomGrid slots
        /// are skipped; every other slot must hold a tile with BaseRoomTile here.
        /// </summary>
        public void PrepareRoomTiles()
        {

            BaseRoom baseScript = GetComponent<BaseRoom>();
            UnityEngine.Random.seed = 1000;

            if(baseScript != null)
            {
                for(int i = baseScript.RoomGrid.Length - 1; i >= 0; i--)
                {
                    if(baseScript.RoomGrid[i] == null) continue;
                    BaseRoomTile baseRoomTile = baseScript.RoomGrid[i].GetComponent<BaseRoomTile>();
                    // A grid tile with no RoomTile is destroyed outright; otherwise its sprite is
                    // trimmed and shattered.
                    if(baseRoomTile.RoomTile != null)
                    {
                        if(baseRoomTile.RoomTile.GetComponent<ComponentRenderPriorityOffset>() != null)
                        {
                            baseRoomTile.RoomTile.GetComponent<ComponentRenderPriorityOffset>().SetRenderQueueValue();
                        }

                        // The collider is fitted to the mesh bounds before any slicing happens.
                        AdjustRoomTileBoxColliderToMesh(baseRoomTile.RoomTile);

                        // Each call receives RoomTile by ref and replaces it with the heavier
                        // half. The next direction therefore cuts the already trimmed shape, and
                        // the sliced-off corner is stored in the matching border field.
                        CutOffBorders(SpriteCutDirection.NORTH_EAST, ref baseRoomTile.RoomTile, ref baseRoomTile.northEastBorderTiles, baseScript);
                        CutOffBorders(SpriteCutDirection.NORTH_WEST, ref baseRoomTile.RoomTile, ref baseRoomTile.northWestBorderTiles, baseScript);
                        CutOffBorders(SpriteCutDirection.SOUTH_EAST, ref baseRoomTile.RoomTile, ref baseRoomTile.southEastBorderTiles, baseScript);
                        CutOffBorders(SpriteCutDirection.SOUTH_WEST, ref baseRoomTile.RoomTile, ref baseRoomTile.southWestBorderTiles, baseScript);

                        // Breaks the trimmed tile into pieces. ShatterSprite itself gives each
                        // piece the room's destructible type.
                        ShatterSprite(baseRoomTile.RoomTile, baseScript);

                        // A control is only added if RoomTile still exists and does not already
                        // have one.
                        if(baseRoomTile.RoomTile != null && baseRoomTile.RoomTile.GetComponent<BaseDestructibleControl>() == null)
                        {
                            baseRoomTile.RoomTile.AddComponent<BaseDestructibleControl>();
                        }
						baseRoomTile.destructileType = DataManager.CastleDataManager.GetDestructibleType(baseScript.RoomType);

						// Direct children get their polygon colliders disabled and their
						// rigidbodies made kinematic, so the pieces do not simulate physics.
						DisactivateComponentsInChildren(baseRoomTile);
                    }
                    else
                    {
                        GameObject.DestroyObject(baseScript.RoomGrid[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Sizes and centres the BoxCollider2D on the mesh's local bounds, and does nothing if
        /// either is missing. The object must have a MeshFilter.
        /// </summary>
        public void AdjustRoomTileBoxColliderToMesh(GameObject roomTileToAdjust)
        {
            BoxCollider2D roomTileCollider = roomTileToAdjust.GetComponent<BoxCollider2D>();
            Mesh mesh = roomTileToAdjust.GetComponent<MeshFilter>().mesh;
            
            if(roomTileCollider != null && mesh != null)
            {
                roomTileCollider.size = mesh.bounds.size;
                roomTileCollider.offset = mesh.bounds.center;
            }
        }

        private void ShatterSprite(GameObject objectToShatter, BaseRoom room)
        {
            List<SpriteSlicer2DSliceInfo> slicedObjectInfo = new List<SpriteSlicer2DSliceInfo>();

            SpriteSlicer2D.ExplodeSprite(objectToShatter, 3, 0, true, ref slicedObjectInfo);

            // Every piece produced by the explosion gets its own BaseDestructibleControl, typed
            // from the room's RoomType.
            foreach(SpriteSlicer2DSliceInfo sliced in slicedObjectInfo) {

                foreach(GameObject piece in sliced.ChildObjects)
                {
                    BaseDestructibleControl destructible = piece.AddComponent<BaseDestructibleControl>();
    				destructible.destructileType  = DataManager.CastleDataManager.GetDestructibleType(room.RoomType);
                }
            }
        }

        /// <summary>
        /// Copies the box collider's offset and size onto the room tile. If the source has a
        /// polygon collider, the room tile loses its box collider and receives the polygon points
        /// in an existing or new PolygonCollider2D.
        /// </summary>
        private void CopyCollider(GameObject tileObject, GameObject roomTile)
        {
            BoxCollider2D boxCollider2D = tileObject.GetComponent<BoxCollider2D>();

            if(boxCollider2D != null)
            {
                BoxCollider2D roomTileBoxCollider2D = roomTile.GetComponent<BoxCollider2D>();
                if(roomTileBoxCollider2D != null)
                {
                    roomTileBoxCollider2D.offset = boxCollider2D.offset;
                    roomTileBoxCollider2D.size = boxCollider2D.size;
                }
            }

            PolygonCollider2D polygonCollider2D = tileObject.GetComponent<PolygonCollider2D>();

            if(polygonCollider2D != null)
            {
                BoxCollider2D roomTileBoxCollider2D = roomTile.GetComponent<BoxCollider2D>();
                if(roomTileBoxCollider2D != null)
                {
                    GameObject.Destroy(roomTileBoxCollider2D);
                }

                PolygonCollider2D roomTilePolyCollider2D = roomTile.GetComponent<PolygonCollider2D>();

                if(roomTilePolyCollider2D != null)
                {
                    roomTilePolyCollider2D.points = polygonCollider2D.points;
                }
                else
                {
                    roomTilePolyCollider2D = roomTile.AddComponent<PolygonCollider2D>();
                    roomTilePolyCollider2D.points = polygonCollider2D.points;
                }
            }
        }

        /// <summary>
        /// Defines a slice line between two temporary children of the tile. One end sits just
        /// beyond the top or bottom edge and the other just beyond the left or right edge, each at
        /// a random spot within the outer quarter of that edge. pivotOffset places both ends 0.05
        /// past the edge.
        /// </summary>
        private void CutOffBorders(SpriteCutDirection direction, ref GameObject objectToCut, ref GameObject borderRef, BaseRoom room)
        {
            Transform cutStart = new GameObject().transform;
            Transform cutEnd = new GameObject().transform;
            cutStart.parent = cutEnd.parent = objectToCut.transform;
            float half = BaseRoom.RoomGridSize / 2f;
            float quarter = BaseRoom.RoomGridSize / 4f;
            float pivotOffset = 0.05f;

            switch(direction) 
            {
                case SpriteCutDirection.NORTH_WEST:
                // With cell size s, NORTH_WEST starts at x in [-s/2, -s/4] and y = s/2 + 0.05. It
                // ends at x = -s/2 - 0.05 and y in [s/4, s/2], so the line crosses the top-left
                // corner.
                cutStart.localPosition = new Vector3((UnityEngine.Random.Range(-half, -quarter)), (half + pivotOffset));
                cutEnd.localPosition = new Vector3((-half - pivotOffset), (UnityEngine.Random.Range(quarter, half)));
                break;

                case SpriteCutDirection.NORTH_EAST:
                cutStart.localPosition = new Vector3((UnityEngine.Random.Range(quarter, half)), (half + pivotOffset));
                cutEnd.localPosition = new Vector3((half + pivotOffset), (UnityEngine.Random.Range(quarter, half)));
                break;

                case SpriteCutDirection.SOUTH_EAST:
                cutStart.localPosition = new Vector3((UnityEngine.Random.Range(quarter, half)), (-half - pivotOffset));
                cutEnd.localPosition = new Vector3((half + pivotOffset), (UnityEngine.Random.Range(-quarter, -half)));
                break;

                case SpriteCutDirection.SOUTH_WEST:
                cutStart.localPosition = new Vector3((UnityEngine.Random.Range(-quarter, -half)), (-half - pivotOffset));
                cutEnd.localPosition = new Vector3((-half - pivotOffset), (UnityEngine.Random.Range(-quarter, -half)));
                break;
            }

            List<SpriteSlicer2DSliceInfo> slicedObjectInfo = new List<SpriteSlicer2DSliceInfo>();
            GameObject choosenSlicedMesh = null;

            // World positions are passed because the marker transforms are children of the tile.
            SpriteSlicer2D.SliceSprite(cutStart.position, cutEnd.position, objectToCut, false, ref slicedObjectInfo); 

            // If the line cuts nothing, the tile is kept whole and borderRef keeps its previous
            // value.
            if (slicedObjectInfo.Count != 0)
            {
                foreach (SpriteSlicer2DSliceInfo sliced in slicedObjectInfo){

                    // The half with the larger Rigidbody2D mass stays as the tile and the lighter
                    // half becomes the border piece. On equal masses child 1 is kept. If there are
                    // several slice results, the last one decides.
                    if (sliced.ChildObjects[0].GetComponent<Rigidbody2D>().mass > sliced.ChildObjects[1].GetComponent<Rigidbody2D>().mass)
                    {
                        choosenSlicedMesh = sliced.ChildObjects[0];
                        borderRef = sliced.ChildObjects[1];
                    } else
                    {
                        choosenSlicedMesh = sliced.ChildObjects[1];
                        borderRef = sliced.ChildObjects[0];
                    }
                }

                // The uncut original is destroyed once its halves have been chosen.
                GameObject.Destroy(objectToCut);
                slicedObjectInfo.Clear();

            } else
            {
                choosenSlicedMesh = objectToCut;
            }

            GameObject.Destroy(cutStart.gameObject);
            GameObject.Destroy(cutEnd.gameObject);

            // Writing through the ref makes the caller's RoomTile point at the kept piece.
            objectToCut = choosenSlicedMesh;

            // Whatever borderRef holds at this point gets a BaseDestructibleControl typed from the
            // room.
            if(borderRef != null)
            {
                BaseDestructibleControl borderDestructible = borderRef.AddComponent<BaseDestructibleControl>();
            	borderDestructible.destructileType = DataManager.CastleDataManager.GetDestructibleType(room.RoomType);
            }
        }

        /// <summary>
        /// Only the tile's direct children are changed, not deeper descendants.
        /// </summary>
        private void DisactivateComponentsInChildren(BaseRoomTile tileParent)
        {
            foreach(Transform child in tileParent.transform)
            {
                PolygonCollider2D polyCollChild = child.GetComponent<PolygonCollider2D>();
                if(polyCollChild != null)
                {
                    polyCollChild.enabled = false;
                }

                Rigidbody2D rbChild = child.GetComponent<Rigidbody2D>();
                if(rbChild != null)
                {
                    rbChild.isKinematic = true;
                }
            }
        }

        /// <summary>
        /// Searches by asset name in list order. On a miss it logs an error and returns the first
        /// collection, which throws if the list is empty.
        /// </summary>
        public tk2dSpriteCollectionData GetTileCollectionData(string _name)
        {
            for (int i = 0; i < roomCollections.Count; i++)
            {
                if (roomCollections[i].name == _name)
                {
                    return roomCollections[i];
                }
            }

            Debug.LogError("no such room collection: " + _name);
            return roomCollections[0];
        }

        /// <summary>
        /// Same lookup and fallback as GetTileCollectionData, applied to decorCollections.
        /// </summary>
        public tk2dSpriteCollectionData GetDecorCollectionData(string _name)
        {
            for (int i = 0; i < decorCollections.Count; i++)
            {
                if (decorCollections[i].name == _name)
                {
                    return decorCollections[i];
                }
            }

            Debug.LogError("no such decor collection: " + _name);
            return decorCollections[0];
        }

        /// <summary>
        /// Recursively removes Rigidbody2D and BoxCollider2D from the object and all its
        /// descendants; other collider types stay. Destroy removes them at the end of the frame,
        /// not immediately.
        /// </summary>
        public void RemoveComponentsForReplayMode(GameObject objectToClear)
        {
            if(objectToClear != null)
            {
                Rigidbody2D rb = objectToClear.GetComponent<Rigidbody2D>();
                if(rb != null)
                {
                    GameObject.Destroy(rb);
                }

                BoxCollider2D bc = objectToClear.GetComponent<BoxCollider2D>();
                if(bc != null)
                {
                    GameObject.Destroy(bc);
                }

  		    	foreach (Transform child in objectToClear.transform)
                { 
                	RemoveComponentsForReplayMode(child.gameObject); 
				}
            }
        }

        /// <summary>
        /// Selection tints the sprites green and raises the render offset to 200; deselection
        /// restores white and an offset of 10.
        /// </summary>
        public void ChangeColorAndOffsetToSelect()
        {
            ChangeRoomColor(greenColor);
            gameObject.GetComponent<ComponentRenderPriorityOffset>().offset = 200;
            gameObject.GetComponent<ComponentRenderPriorityOffset>().SetRenderQueueValue();
        }

        public void ChangeColorAndOffsetToDeselect()
        {
            ChangeRoomColor(Color.white);
            gameObject.GetComponent<ComponentRenderPriorityOffset>().offset = 10;
            gameObject.GetComponent<ComponentRenderPriorityOffset>().SetRenderQueueValue();
        }

        /// <summary>
        /// Selecting first sets the raised render offset; the red tint then replaces the green one.
        /// </summary>
        public void MarkRoomRed()
        {
            ChangeColorAndOffsetToSelect();
            ChangeRoomColor(redColor);
        }

        /// <summary>
        /// Only sprites under the children are tinted, not any sprite on this object itself.
        /// Objects whose names contain "Notification" or "COLOR" keep their colour.
        /// </summary>
        private void ChangeRoomColor(Color color)
        {
            foreach(Transform child in transform)
            {
                tk2dSprite[] sprites = child.GetComponentsInChildren<tk2dSprite>();
                if(sprites != null && sprites.Length > 0)
                {
                    for(int i = 0; i < sprites.Length; i++)
                    {
                        if(!sprites[i].gameObject.name.Contains("Notification") && !sprites[i].gameObject.name.Contains("COLOR"))
                            sprites[i].color = color;
                    }
                }
            }
        }

        /// <summary>
        /// Each direct child of a tile that carries DecorControl or BaseDestructibleControl gets a
        /// ReplayRecorder. The recorder takes a fresh id from ReplayManager and is then registered
        /// with it.
        /// </summary>
        public void AddReplayRecorderToObjects()
        {
            BaseRoom baseScript = GetComponent<BaseRoom>();

            if(baseScript != null)
            {
                for(int i = baseScript.RoomGrid.Length - 1; i >= 0; i--)
                {
                    // Null grid slots are skipped.
                    if(baseScript.RoomGrid[i] == null) continue;
                    foreach(Transform child in baseScript.RoomGrid[i].transform)
                    {
                        if(child.GetComponent<DecorControl>() != null || child.GetComponent<BaseDestructibleControl>() != null)
                        {
                            ReplayRecorder replayRecorder = child.gameObject.AddComponent<ReplayRecorder>();
                            replayRecorder.Init(Singleton.ReplayManager.GetUniqueNumber());
							
                            Singleton.ReplayManager.RegisterRecorder(replayRecorder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same selection as AddReplayRecorderToObjects but adds ReplayPlayers. These are
        /// not registered with ReplayManager, and each loads its frames right after Init.
        /// </summary>
        public void AddReplayPlayerToObjects()
        {
            BaseRoom baseScript = GetComponent<BaseRoom>();

            if(baseScript != null)
            {
                for(int i = baseScript.RoomGrid.Length - 1; i >= 0; i--)
                {
                    if(baseScript.RoomGrid[i] == null) continue;
                    foreach(Transform child in baseScript.RoomGrid[i].transform)
                    {
						if(child.GetComponent<DecorControl>() != null || child.GetComponent<BaseDestructibleControl>() != null)
						{
                            ReplayPlayer replayPlayer = child.gameObject.AddComponent<ReplayPlayer>();
                            replayPlayer.Init(Singleton.ReplayManager.GetUniqueNumber());
							replayPlayer.GetFramesToPlay();
						}
                    }
                }
            }
        }

        /// <summary>
        /// Copies height, width and the RoomGrid array reference from the BaseFunctionalRoom that
        /// GetComponent returns into a newly added one, then removes the old component immediately.
        /// The grid array is shared between them, not duplicated.
        /// </summary>
        public void ChangeToReplayPrefab()
        {
            BaseFunctionalRoom replayRoom = gameObject.AddComponent<BaseFunctionalRoom>();
            BaseFunctionalRoom myRoom = GetComponent<BaseFunctionalRoom>();

            if(myRoom != null)
            {
                replayRoom.RoomHeight = myRoom.RoomHeight;
                replayRoom.RoomWidth = myRoom.RoomWidth;
                replayRoom.RoomGrid = myRoom.RoomGrid;
                GameObject.DestroyImmediate(myRoom);
            }
        }
	}
