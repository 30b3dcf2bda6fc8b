/*
 * Draws each contact point's normal as a red debug ray, both on first touch and on every physics
 * step while the contact lasts.
 */
using UnityEngine;

public class CollisionHighlighter : MonoBehaviour
{
	void OnCollisionEnter (Collision c)
	{
		foreach (ContactPoint contact in c.contacts)
		{
			Debug.DrawRay(contact.point, contact.normal, Color.red);
		}
	}
	
	void OnCollisionStay (Collision c)
	{
		foreach (ContactPoint contact in c.contacts)
		{
			Debug.DrawRay(contact.point, contact.normal, Color.red);
		}
	}
}
