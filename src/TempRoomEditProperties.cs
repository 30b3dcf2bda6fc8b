/*
 * Holds inspector-set references for a room's notification prefab, resource fill sprite, character
 * anchor and character animator, plus a flip flag.
 */
using UnityEngine;

public class TempRoomEditProperties : MonoBehaviour {

	public GameObject notificationPrefab;
	public tk2dSprite ResourceFillRepresentation;
	public GameObject characterAnchor;
	public GameObject characterAnimatorPrefab;
	
	public bool flipAble = false;
	
	public TempRoomEditProperties ()
	{
	}
}
