/*
 * Holds greyscale materials and returns the one whose main texture name matches the given name.
 */
using UnityEngine;

public class MaterialContainer : MonoBehaviour
{
	public Material[] greyscaleMaterials;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public Material GetGreyscaleMaterialForAtlas(string textureName)
	{
		for (int i = 0; i < this.greyscaleMaterials.Length; i++)
		{
			// The first match in array order wins.
			if (this.greyscaleMaterials[i].mainTexture.name == textureName)
			{
				return this.greyscaleMaterials[i];
			}
		}
		// Reached on no match or an empty array.
		return null;
	}
}
