/*
 * Holds a rectangle size and center offset in local units for a control and, while debugDraw is
 * set, outlines that rectangle in red in world space every frame with Debug.DrawLine.
 */
using UnityEngine;

// Extension for BaseControl class to handle collision
public class BaseControlExtension : MonoBehaviour {

	public Vector2 controlSize = new Vector2( 100, 100 );
	public Vector2 controlCenter = new Vector2(0f, 0f);
	
	public bool debugDraw = false;
	
	public void Update ()
	{
		if( debugDraw )
			DebugDrawRect();
	}
	
	public void DebugDrawRect()
	{
		float z = this.gameObject.transform.position.z;
		
        Vector3 scale = gameObject.transform.lossyScale;
		
		Vector3 center = gameObject.transform.position;
		
        // The center offset and half-sizes are multiplied by lossyScale so the box follows the
        // object's world scale; for example, controlSize 100 at scale 0.5 gives a box 50 units
        // wide. Rotation is not applied, so the box stays axis-aligned.
        center.x += controlCenter.x * scale.x;
        center.y += controlCenter.y * scale.y;

        Vector3 bottomLeft = new Vector3(center.x - controlSize.x * scale.x * 0.5f, center.y - controlSize.y * scale.y * 0.5f, z);
        Vector3 topLeft = new Vector3(center.x - controlSize.x * scale.x * 0.5f, center.y + controlSize.y * scale.y * 0.5f, z);
        Vector3 topRight = new Vector3(center.x + controlSize.x * scale.x * 0.5f, center.y + controlSize.y * scale.y * 0.5f, z);
        Vector3 bottomRight = new Vector3(center.x + controlSize.x * scale.x * 0.5f, center.y - controlSize.y * scale.y * 0.5f, z);
		
		
		Debug.DrawLine( bottomLeft, topLeft, Color.red);
		Debug.DrawLine( topLeft, topRight, Color.red);
		Debug.DrawLine( topRight, bottomRight, Color.red);
		Debug.DrawLine( bottomRight, bottomLeft, Color.red);
	}
}
