/*
 * Computes a position for an orthographic camera that keeps the world point first under a
 * two-finger midpoint beneath the fingers as they move. The first call after ZoomProgres(false)
 * anchors that point, and later calls reuse it until the caller clears the flag.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class PinchToZoom : MonoBehaviour 
{
	bool _zoomInProgres = false;
	Vector2 initialMidpoint = new Vector2 (0, 0);
	Vector2 initialSceenMidPoint = new Vector2 (0, 0);
	
	public Vector3 GetZoomPosition(Touch touchZero, Touch touchOne)
	{
			// Half the view height in world units over half the screen height gives world units
			// per pixel; for example, a size of 5 on a 1000-pixel screen gives 0.01.
			float mappingFactor = GetComponent<Camera>().orthographicSize / ((Screen.height/2.0f));
			//Initialize the initial midpoint
			float screenX = transform.position.x;
			float screenY = transform.position.y;
			
			if (!_zoomInProgres) 
			{
				ZoomProgres(true);
				initialMidpoint = new Vector2 ((touchOne.position.x + touchZero.position.x) / 2.0f - Screen.width / 2, (touchOne.position.y + touchZero.position.y) / 2.0f - Screen.height / 2);

				initialSceenMidPoint = new Vector2 (screenX + initialMidpoint.x * mappingFactor, screenY + initialMidpoint.y * mappingFactor);
			}
			
				Vector2 currentMidPoint = new Vector2 ((touchOne.position.x + touchZero.position.x) / 2.0f - Screen.width / 2, (touchOne.position.y + touchZero.position.y) / 2.0f - Screen.height / 2);

				// Solving position plus currentMidpoint times factor equals the anchor gives this;
				// it uses the current size, so the anchor stays under the fingers as the zoom
				// changes.
				return new Vector3 (initialSceenMidPoint.x - currentMidPoint.x * mappingFactor, initialSceenMidPoint.y - currentMidPoint.y * mappingFactor, transform.position.z);

	}
	
	public void ZoomProgres(bool value)
	{
		_zoomInProgres = value;
	}
}
