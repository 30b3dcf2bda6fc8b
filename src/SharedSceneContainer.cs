using UnityEngine;

/// <summary>
/// Sits in the shared scene and holds the references its services need from it.
/// </summary>
public class SharedSceneContainer : MonoBehaviour
{
	public MaterialContainer materialContainer;
}
