/*
 * Holds an inspector-assigned array of textures for this object.
 */
using UnityEngine;

public class ComponentTextureCache : MonoBehaviour
{
	public Texture[] cache;
}
