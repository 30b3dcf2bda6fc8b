/*
 * Destroys its whole GameObject at startup on devices reported as low-memory.
 */
using UnityEngine;

public class DestroyGameObjectOnLowMemDevice : MonoBehaviour 
{
	void Start ()
	{
		if ( Singleton.DataViewer.DeviceData.IsThisLowMemoryDevice() )
		{
			DestroyImmediate( this.gameObject );
		}
	}
}
