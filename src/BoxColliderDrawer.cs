/*
 * Draws the outline of the attached BoxCollider in the scene view every frame while enable is set,
 * as four Debug lines in the XY plane. Start looks the collider up once and turns drawing off when
 * none is found, so Update never reaches DebugDrawRect with a null collider.
 */
using UnityEngine;
using System;

/// <summary>
/// Rysuje prostokąt wokół BoxCollider'a podłączonego do obiektu
/// </summary>
public class BoxColliderDrawer : MonoBehaviour
{
	private BoxCollider boxCollider;
	public bool enable = true;
	public Color color = Color.green;

	private void Start()
	{
		boxCollider = GetComponent<BoxCollider>();
		
		if(boxCollider == null)
		{
			enable = false;
			DebugUtils.LogWarning("Object: " + gameObject.name + " has no BoxCollider to draw!!");
		}
	}

	public void Update()
	{
		if (enable)
		{
			DebugDrawRect();
		}
	}

	private void DebugDrawRect()
	{
		// The corners take the object's own z rather than the bounds' z, so the rectangle lies
		// flat at the transform's depth. For a center of (0,0) and extents of (1,2), the corners
		// run (-1,-2), (-1,2), (1,2), (1,-2).
		float objectZ = gameObject.transform.position.z;

		var bounds = boxCollider.bounds;
		Vector3 p1 = new Vector3(bounds.center.x - bounds.extents.x, bounds.center.y - bounds.extents.y, objectZ);
		Vector3 p2 = new Vector3(bounds.center.x - bounds.extents.x, bounds.center.y + bounds.extents.y, objectZ);
		Vector3 p3 = new Vector3(bounds.center.x + bounds.extents.x, bounds.center.y + bounds.extents.y, objectZ);
		Vector3 p4 = new Vector3(bounds.center.x + bounds.extents.x, bounds.center.y - bounds.extents.y, objectZ);
		
		Debug.DrawLine(p1, p2, color);
		Debug.DrawLine(p2, p3, color);
		Debug.DrawLine(p3, p4, color);
		Debug.DrawLine(p4, p1, color);
	}
}
