/*
 * Base for damage objects: a protected damage value plus empty virtual Unity message hooks for
 * subclasses to override.
 */
using UnityEngine;

public class BaseDamageObject : MonoBehaviour 
{	
	protected float fDamage;
	
	public virtual void Start()
	{
	}
	public virtual void Update()
	{
	}
	public virtual void LateUpdate()
	{	
	}
	public virtual void FixedUpdate()
	{
	}

	public virtual void OnCollisionEnter2D(Collision2D coll)
	{
	}
	
	public virtual void OnTriggerEnter2D(Collider2D coll)
	{	
	}
}
