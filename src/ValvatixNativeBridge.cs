/*
 * Keeps its GameObject alive across scene loads.
 */
using UnityEngine;

public class ValvatixNativeBridge : MonoBehaviour {
	void Start () 
	{
		DontDestroyOnLoad( gameObject );
	}
	public void OnMemoryWarning()
	{
	}
}
