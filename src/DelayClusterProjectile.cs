/*
 * Projectile that breaks into debris either when shot down in the air or when it hits something.
 * Damage that would take its HP to zero or below spawns debris with the in-air settings and throws
 * off a shell; after that, further damage is ignored. A hit spawns debris with the on-collision
 * settings. Debris is spread evenly over a cone centred on the flight direction, placed on a
 * circle around the projectile, given a replay recorder and data at this projectile's level, then
 * pushed outward unless it overlaps room geometry, in which case it is destroyed.
 */
using UnityEngine;

public class DelayClusterProjectile : AttributeProjectile
{
    public float InAirConeAngle;
    public float InAirExplosionForce;
    public float InAirExplosionRadius;

    public float OnCollisionConeAngle;
    public float OnCollisionExplosionForce;
    public float OnCollisionExplosionRadius;

    public int DebrisCount;

    public GameObject debrisPrefab;
    public GameObject shellPrefab;
    private int projectileLevel;
    private GameObject[] _childProjectiles;

    private bool alreadyFallApart = false;

    public override void SetParams(ProjectileManager.BaseProjectileData data)
    {
        // The level is stored before the base call so that debris created later can use the same
        // level.
        projectileLevel = data.Level;
        base.SetParams(data);
    }

    public override void DealDamageToThisProjecile(float damageAmount)
    {
        // Example: HP 10 and damage 10 reach 0 and trigger the fall-apart, while damage 4 only
        // passes to the base. Once the projectile has fallen apart, neither branch runs, so all
        // later damage is dropped.
        if (fProjectileHP - damageAmount <= 0 && alreadyFallApart == false)
        {
            alreadyFallApart = true;
            SpawnAndProcessDebris(InAirExplosionForce, InAirExplosionRadius, InAirConeAngle, true);
            ProcessShell();
            base.DealDamageToThisProjecile(damageAmount);

        }
        else if (alreadyFallApart == false)
        {
            base.DealDamageToThisProjecile(damageAmount);
        }
    }
    
    public void SpawnAndProcessDebris(float explosionForce, float radius, float coneAngle, bool randomize = false)
    {
        // Each call replaces the array, so only the latest batch is referenced; pieces from an
        // earlier call stay in the scene.
        _childProjectiles = new GameObject[DebrisCount];

        for (int i = 0; i < DebrisCount; i++)
        {
            _childProjectiles[i] = Instantiate(debrisPrefab);
            _childProjectiles[i].transform.parent = transform.parent;
            _childProjectiles[i].transform.localScale = Vector3.one;
            _childProjectiles[i].transform.localPosition = Vector3.zero;
            //Make sure all the debris is the same z position as the shell. Some rare times they get different and this causes a bug.
            _childProjectiles[i].transform.position = new Vector3(_childProjectiles[i].transform.position.x, _childProjectiles[i].transform.position.y,
                                                                this.transform.position.z);
            RegisterClusterProjectileEvent(_childProjectiles[i]);
        }

        // Heading of the velocity, measured clockwise from up to match Circle().
        Vector2 velocity = this.gameObject.GetComponent<Rigidbody2D>().velocity;
        float baseAngle = Mathf.Atan2(velocity.x, velocity.y) * Mathf.Rad2Deg;
        // The cone starts half its width before the heading and steps by width / count, so the
        // pieces run from the cone's start to one step short of its end. For example, heading 90,
        // cone 60 and count 4 give 60, 75, 90 and 105.
        float angle = baseAngle - (coneAngle / 2);
        float angleIncrement = coneAngle / DebrisCount;

        for (int i = 0; i < DebrisCount; i++)
        {
            _childProjectiles[i].GetComponent<Rigidbody2D>().isKinematic = false;
            _childProjectiles[i].gameObject.SetActive(true);
            // Each piece gets fresh data with the fixed debris id and this projectile's level.
            _childProjectiles[i].GetComponent<AttributeProjectile>().SetParams(new ProjectileManager.BaseProjectileData("delayclusterdebrisProj", 1, projectileLevel, Singleton.DataManager.ProfileManager.JSONData.userId));
            // Circle works in the parent's local space here, since the pieces share this
            // projectile's parent.
            Vector3 pos = Circle(transform.localPosition, radius, angle + angleIncrement * i);
            Usefull.SetLocalPosition(_childProjectiles[i], pos.x, pos.y);

            // The cast with a zero direction works as an overlap test at the piece's position. A
            // piece whose 0.3 radius circle touches room tiles, parts or decor is destroyed
            // instead of pushed.
            int layerMask = 1 << LayerMask.NameToLayer("ROOM_TILE");
            layerMask = layerMask | 1 << LayerMask.NameToLayer("ROOM_PARTS");
            layerMask = layerMask | 1 << LayerMask.NameToLayer("ROOM_DECORS");

            RaycastHit2D[] hits = Physics2D.CircleCastAll(_childProjectiles[i].transform.position, 0.3f, Vector2.zero, 1, layerMask);
            if (hits.Length == 0)
            {
                float randomForceComponent = 0f;
                // Randomizing adds up to ±0.03 to the force; both current calls pass true.
                if (randomize)
                    randomForceComponent = UnityEngine.Random.Range(-0.03f, 0.03f);

                AddExplosionForce(_childProjectiles[i].GetComponent<Rigidbody2D>(), explosionForce + randomForceComponent, transform.position, 0, ForceMode2D.Impulse);
            }
            else
            {
                Destroy(_childProjectiles[i]);
            }


        }
    }

    /// <summary>
    /// Pushes rb away from explosionPosition with the full force, not scaled by distance. Without
    /// an upwards modifier the offset is divided by its length. With one, the modifier is added to
    /// the raw offset's y before normalizing, which tilts the push upward. Example: offset (3, 4)
    /// gives (0.6, 0.8); with modifier 1 it becomes (3, 5) normalized.
    /// </summary>
    public static void AddExplosionForce(Rigidbody2D rb, float explosionForce, Vector2 explosionPosition, float upwardsModifier = 0, ForceMode2D mode = ForceMode2D.Force)
    {
        var dir = (rb.position - explosionPosition);
        float wearoff = dir.magnitude;
        if (upwardsModifier == 0f)
        {
            dir /= wearoff;
        }
        else
        {
            dir.y += upwardsModifier;
            dir.Normalize();
        }
        rb.AddForce(explosionForce * dir, mode);
    }

    /// <summary>
    /// Returns the point radius away from center at an angle in degrees measured clockwise from up,
    /// keeping center's z. For example, angle 90 and radius 2 give center + (2, 0).
    /// </summary>
    private Vector3 Circle(Vector3 center, float radius, float angle)
    {
        Vector3 pos;
        pos.x = center.x + radius * Mathf.Sin(angle * Mathf.Deg2Rad);
        pos.y = center.y + radius * Mathf.Cos(angle * Mathf.Deg2Rad);
        pos.z = center.z;
        return pos;
    }

    protected override void OnProjectileHit(Collider2D coll)
    {

        SpawnAndProcessDebris(OnCollisionExplosionForce, OnCollisionExplosionRadius, OnCollisionConeAngle, true);

        // A zero/zero health bar event is raised before the base hit handling, as in
        // FireProjectile and SpongeProjectile.
        Singleton.SiEventManager.RaiseSiEvent(new BattleManager.HealthBarEvent(this.gameObject, 0, 0));
        base.OnProjectileHit(coll);
    }

    private void ProcessShell()
    {
        GameObject shell = Instantiate(shellPrefab);
        shell.transform.parent = this.transform.parent;
        // 230 degrees clockwise from up points down and to the left. The shell then gets a fixed
        // 50 push with an upward bias of 1, plus a small negative impulse torque.
        Vector3 pos = Circle(gameObject.transform.position, 0.3f, 230f);
        Usefull.SetLocalPosition(shell, pos);
        AddExplosionForce(shell.GetComponent<Rigidbody2D>(), 50f, gameObject.transform.position, 1);
        shell.GetComponent<Rigidbody2D>().AddTorque(-0.1f, ForceMode2D.Impulse);

    }

    private void RegisterClusterProjectileEvent(GameObject projectileObject)
    {
        ProjectileEventReplayRecorder recorder = projectileObject.AddComponent<ProjectileEventReplayRecorder>();
        ReplayManager.ProjectileReplayEvent replayEvent = new ReplayManager.ProjectileReplayEvent();
        replayEvent.zPosition = projectileObject.transform.position.z; // it must be set before the Init() !!
        // PROJECTILE_CLUSTER_DEBRIS keeps these recordings apart from ClusterProjectile's clones.
        replayEvent.EventType = ReplayManager.EventTypeEnum.PROJECTILE_CLUSTER_DEBRIS;
        recorder.Init(replayEvent);
        recorder.SetProjectileSpriteRef(projectileObject.GetComponent<BaseProjectile>().projectileSprite);
    }
}
