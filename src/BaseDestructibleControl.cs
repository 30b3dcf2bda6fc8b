/*
 * A destructible physics object loses health from hard collisions and from direct damage calls.
 * When health reaches zero it plays a puff particle and a destruction sound, then destroys itself.
 * It also destroys itself, with no effects, when it leaves the battle's world bounds. Health is
 * filled from MaxHealthPoints in Start.
 */
using UnityEngine;

	public class BaseDestructibleControl : MonoBehaviour
	{
		public enum DestructibleType : int
		{
			DESTRUCTIBLE_COMMON = 0,
			DESTRUCTIBLE_FORTIFICATION,
		};


		protected float _fHealthPoints;

		public DestructibleType destructileType;
		
		public float MaxHealthPoints = 50f;
		public float FloorImpactMultiplier = 1f;
		public float fDamageMultiplier = 1f;
				
		public BaseDestructibleControl ()
		{
		}

		protected virtual void Start()
		{
			_fHealthPoints = MaxHealthPoints;
		}
		
		protected virtual void Update()
		{
			// Leaving the world bounds on either axis removes the object without the particle or
			// sound that OnDestructibleDestroyed plays.
			if(transform.position.x < Singleton.BattleManager.MIN_WORLD_BOUNDS.x || transform.position.x > Singleton.BattleManager.MAX_WORLD_BOUNDS.x)
			{
				GameObject.DestroyObject(gameObject);
			}
			else if(transform.position.y < Singleton.BattleManager.MIN_WORLD_BOUNDS.y || transform.position.y > Singleton.BattleManager.MAX_WORLD_BOUNDS.y)
			{
				GameObject.DestroyObject(gameObject);
			}
		}

		protected virtual void OnCollisionEnter2D(Collision2D coll)
		{
			if (coll.contacts == null || coll.gameObject == null) return;
			float fApplyingDamage;
			if (coll.rigidbody != null)
				fApplyingDamage = Mathf.Abs (Vector3.Dot (coll.contacts[0].normal, coll.relativeVelocity) * coll.rigidbody.mass * GetComponent<Rigidbody2D>().mass);
			else
				fApplyingDamage = Mathf.Abs (Vector3.Dot (coll.contacts[0].normal, coll.relativeVelocity) * GetComponent<Rigidbody2D>().mass * FloorImpactMultiplier);
		
			// Impacts of 20 or less do no damage at all.
			if(fApplyingDamage > 20f)
			{
				// Collision damage is not scaled by fDamageMultiplier; only ApplyDamageAndForce
				// applies that multiplier.
				OnDestructibleCollisionFromBase(fApplyingDamage, Vector3.zero);
			}
		}
		
		protected virtual void OnDestructibleCollisionFromBase(float damage, Vector3 force)
		{
			_fHealthPoints -= damage;
			if(_fHealthPoints <= 0)
			{
				OnDestructibleDestroyed(force);
			}
		}
		
		public virtual void OnDestructibleDestroyed(Vector3 appliedForce)
		{
			Singleton.ParticleManager.SpawnParticleControl("Puff_03", transform.position, 50, 1f, true);
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("destruction"), true, false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
			
			GameObject.DestroyObject (gameObject);
		}
		
		/// <summary>
		/// Damage is scaled by fDamageMultiplier before it is subtracted. The impulse is still
		/// applied after a lethal hit, because it is added after the destruction call.
		/// </summary>
		public virtual void ApplyDamageAndForce(float damage, Vector2 force)
		{
			OnDestructibleCollisionFromBase(damage * fDamageMultiplier, force);
			GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Impulse);
		}
	}
