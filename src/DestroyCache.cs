using UnityEngine;

/// <summary>
/// The scene object that holds the pieces broken off the castle's rooms (BaseRoomTile moves them
/// here). Cleaning it up destroys them all before a castle is loaded again.
/// </summary>
public class DestroyCache : MonoBehaviour
{
	public void CleanUpThisMess()
	{
		foreach (Transform child in transform)
		{
			GameObject.Destroy(child.gameObject);
		}
	}
}
