using UnityEngine;

public class BaseProjectile : MonoBehaviour 
{
	public class ProjectilleEvents
	{
		public enum EventType
		{
			COLLISION_WITH_ROOM_TILE
		};

		public EventType eventType;
        public Vector3 v3CollisionPoint;
	};

	public enum ProjectileType
	{
		LIGHT_STONE,
		ROCKS_CLUSTER,
		HEAVY_STONE,
		BOOMERANG,
        ROCKET,
        SPONGE,
        CHAINBALL,
        BOUNCER,
        FIREBALL,
        SPLITTER,
        SPLITTER_DEBRIS
	}

    public GameObject projectileSprite;
    public GameObject particleEffectStand;
    public GameObject particleEffectFly;
    public GameObject particleEffectHitPREFAB;
    
    public ProjectileType projectileType;

	protected bool _bIsActive;

	protected float _fRotationSpeed = 1;

	protected GameObject particleEffectContact;
	protected GameObject particleEffectDie;

    protected virtual void Start()
    {

    }

    protected virtual void OnDestroy()
    {
        if (particleEffectStand != null && particleEffectStand.GetComponent<ParticleControl>() != null)
        {
            particleEffectStand.GetComponent<ParticleControl>().Stop(true);
        }

        if (particleEffectFly != null && particleEffectFly.GetComponent<ParticleControl>() != null)
        {
            particleEffectFly.GetComponent<ParticleControl>().Stop(true);
        }

        if(Singleton.IsValid)
        {
            Singleton.InputHandler.TapGesture.OnTapGesture -= OnTap;
        }
    }

    public bool NoCircleRotation = false;

    protected virtual void Update()
    {
        if (_bIsActive)
        {
            if (!Singleton.BattleManager.isBattleInProgress())
            {
                ActivatePhysics(false);
                return;
            }

            if(NoCircleRotation)
            {
                Vector2 vel = GetComponent<Rigidbody2D>().velocity;

                float angle = Mathf.Atan2(vel.y, vel.x) * Mathf.Rad2Deg; // in degrees
                transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            }    
            else
            {
                projectileSprite.transform.Rotate(new Vector3(0, 0, 1), -_fRotationSpeed * Singleton.TimeMachine.deltaTimePhysics);
            }

            ActivatePhysics(true);
        }
    }
	
	public virtual void SetParams(ProjectileManager.BaseProjectileData data)
	{
		
	}

    protected virtual void OnTap(ref Gestures.Tap.TapDescription tapDescription)
    {

    }

    protected virtual void OnProjectileHit(Collider2D coll)
    {
        ParticlesOnProjectileHit(coll);
    }

    protected virtual void ParticlesOnProjectileHit(Collider2D coll)
    {
        //stop fly effect
        if (particleEffectFly != null && particleEffectFly.GetComponent<ParticleControl>() != null)
        {
            particleEffectFly.GetComponent<ParticleControl>().Stop(true);
        }
        // spawn explosion
        SpawnExplosionParticleEffect();

        // play contact effect
        if (particleEffectContact != null && particleEffectContact.GetComponent<ParticleControl>() != null)
        {
            particleEffectContact.GetComponent<ParticleControl>().Play();

            particleEffectContact.transform.SetParent(gameObject.transform.parent);
        }
    }

    public virtual void OnProjectileLoadedOnCatapult()
    {
        if (particleEffectStand != null && particleEffectStand.GetComponent<ParticleControl>() != null)
        {
            particleEffectStand.GetComponent<ParticleControl>().Play();
        }
    }
    
	public virtual void OnProjectileReleased()
	{
        if (particleEffectStand != null && particleEffectStand.GetComponent<ParticleControl>() != null)
        {
            particleEffectStand.GetComponent<ParticleControl>().Stop(true);
        }

        if (particleEffectFly != null && particleEffectFly.GetComponent<ParticleControl>() != null)
        {
            particleEffectFly.GetComponent<ParticleControl>().Play();
        }

        Singleton.InputHandler.TapGesture.OnTapGesture += OnTap;

        ActivateProjectile(true);

        PlayFlyingSound();
    }

	protected virtual void OnTriggerEnter2D(Collider2D coll)
	{
        int layer = coll.gameObject.layer;

        if (layer == LayerMask.NameToLayer("ROOM_TILE") ||
            layer == LayerMask.NameToLayer("ROOM_DECORS") || layer == LayerMask.NameToLayer("TERRAIN"))
        {
            if (particleEffectFly != null && particleEffectFly.GetComponent<ParticleControl>() != null)
            {
                particleEffectFly.GetComponent<ParticleControl>().Stop(true);
            }

            if (particleEffectContact != null && particleEffectContact.GetComponent<ParticleControl>() != null)
            {
                particleEffectContact.GetComponent<ParticleControl>().Play();
            }
        }
	}


	public virtual void ActivateProjectile(bool isActive)
	{
		ActivatePhysics(isActive);

		_bIsActive = isActive;
	}

	public void ActivatePhysics(bool isActive)
	{
		GetComponent<Rigidbody2D>().isKinematic = !isActive;

        GetComponent<CircleCollider2D>().enabled = isActive;
	}

	public virtual void DeactivateSpecialAbilities()
	{
		
	}

    public virtual void ApplyVelocityAndRotation(Vector3 velocity, float rotation)
    {
        GetComponent<Rigidbody2D>().velocity = velocity;
        _fRotationSpeed = rotation;
    }
    
    public virtual void RaiseHitEvent()
    {
        ProjectilleEvents projectilleEvents = new ProjectilleEvents();
        projectilleEvents.v3CollisionPoint = gameObject.transform.position;
		projectilleEvents.eventType = ProjectilleEvents.EventType.COLLISION_WITH_ROOM_TILE;

		//raising room tile collision event
		Singleton.SiEventManager.RaiseSiEvent(projectilleEvents);
	}

    protected virtual void SpawnExplosionParticleEffect()
    {
        
    }
    
    protected virtual void SpawnDeathParticleEffect()
	{
		
	}
	
	protected virtual void PlayFlyingSound()
	{
		
	}
    
    public virtual Vector2 GetAdditionalForce(Vector2 velocity)
    {
        return Vector3.zero;
    }

#if UNITY_EDITOR
    public Vector3 prevVelocity;
    public bool IsTested;
#endif
}
