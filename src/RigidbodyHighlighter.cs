/*
 * Draws an editor gizmo on objects that have a Rigidbody2D: translucent white while the body
 * sleeps, red while it is awake, as a sphere for a SphereCollider and otherwise as a flat box.
 */
using UnityEngine;

public class RigidbodyHighlighter : MonoBehaviour
{
	/// <summary>
	/// Called when scene in editor is drawn.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (GetComponent<Rigidbody2D>())
		{
			var sleepingColor = GetComponent<Rigidbody2D>().IsSleeping() ? Color.white : Color.red;
			sleepingColor.a = 0.75F;
			Gizmos.color = sleepingColor;
			if (GetComponent<Collider>() is SphereCollider)
			{
				Gizmos.DrawSphere(transform.position, 1.0f);
			}
			else
			{
				Gizmos.DrawCube(transform.position, new Vector3(2.0F, 2.0F, 0.2F));
			}
		}
	}
}
