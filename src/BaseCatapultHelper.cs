using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the catapult's frame and arm sprites and the sprite collections of every catapult level,
/// so its art can be switched to the workshop level.
/// </summary>
public class BaseCatapultHelper : MonoBehaviour
{
	public tk2dSprite frame;
	public tk2dSprite arm;

	public List<tk2dSpriteCollectionData> catapultCollections;

	/// <summary>
	/// Matches on asset name. An unknown name logs an error and falls back to the first
	/// collection, which throws when the list is empty.
	/// </summary>
	public tk2dSpriteCollectionData GetCollectionData(string _name)
	{
		for (int i = 0; i < catapultCollections.Count; i++)
		{
			if (catapultCollections[i].name == _name)
			{
				return catapultCollections[i];
			}
		}

		Debug.LogError("no such catapult collection: " + _name);
		return catapultCollections[0];
	}
}
