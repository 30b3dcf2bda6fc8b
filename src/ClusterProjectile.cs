/*
 * Projectile that, when marked as a parent, carries ClusterProjectilesCount copies of itself and
 * scatters them on release. SetParams clones the whole GameObject and parents each clone at the
 * origin. It marks each clone as a child before passing it the same data, and attaches a replay
 * recorder. On release the clones are moved to the parent's parent at the parent's local position,
 * released, and given the parent's velocity plus a random offset and the parent's gravity scale.
 * Activation is forwarded to the children; on child projectiles each method stops after the base
 * call.
 */
using UnityEngine;

public class ClusterProjectile : AttributeProjectile
{
    public Vector2 MaxVelocityVariation;

    public bool IsParentProjectile = false;
    public int ClusterProjectilesCount = 4;

    private GameObject[] _childProjectiles;

    public override void SetParams(ProjectileManager.BaseProjectileData data)
    {
        base.SetParams(data);
        if (IsParentProjectile == false)
        {
            return;
        }

        // Created only here, so releasing or activating a parent needs SetParams to have run
        // first.
        _childProjectiles = new GameObject[ClusterProjectilesCount];
        for (int i = 0; i < ClusterProjectilesCount; i++)
        {
            _childProjectiles[i] = Instantiate(this.gameObject); // instantiate one the same parent type projectiles from itselve and set -> IsParentProjectile  to false and SetParams
        }

        for (int i = 0; i < ClusterProjectilesCount; i++)
        {
			_childProjectiles[i].transform.parent = transform;
            _childProjectiles[i].transform.localPosition = new Vector3();
            _childProjectiles[i].transform.localScale = Vector3.one;
            // Each clone starts as a parent because IsParentProjectile is copied. It must be
            // cleared before SetParams, or the clone would clone itself in turn.
            _childProjectiles[i].GetComponent<ClusterProjectile>().IsParentProjectile = false;
            _childProjectiles[i].GetComponent<ClusterProjectile>().SetParams(data);

            RegisterClusterProjectileEvent(_childProjectiles[i]);
        }
    }

    public override void OnProjectileReleased()
    {
        base.OnProjectileReleased();

        if (IsParentProjectile == false)
        {
            return;
        }
        for (int i = 0; i < ClusterProjectilesCount; i++)
        {
            // Children are moved out from under the parent first, so destroying the parent later
            // does not take them along.
            _childProjectiles[i].transform.parent = transform.parent;
            _childProjectiles[i].transform.localPosition = transform.localPosition;
            _childProjectiles[i].GetComponent<ClusterProjectile>().OnProjectileReleased();

            // Each axis of the offset is drawn by MathUtils.Random.Range between
            // −MaxVelocityVariation and +MaxVelocityVariation for that axis.
            Vector3 Offset = new Vector3(MathUtils.Random.Range(-MaxVelocityVariation.x, MaxVelocityVariation.x), MathUtils.Random.Range(-MaxVelocityVariation.y, MaxVelocityVariation.y));
            _childProjectiles[i].GetComponent<AttributeProjectile>().ApplyVelocityAndRotation(this.GetComponent<Rigidbody2D>().velocity.ToVector3() + Offset, _fRotationSpeed);
            _childProjectiles[i].GetComponent<Rigidbody2D>().gravityScale = this.GetComponent<Rigidbody2D>().gravityScale;
        }
    }

	public override void ActivateProjectile(bool isActive)
	{
		base.ActivateProjectile(isActive);
        if (IsParentProjectile == false)
        {
            return;
        }
        for (int i = 0; i < ClusterProjectilesCount; i++)
        {
            _childProjectiles[i].GetComponent<AttributeProjectile>().ActivateProjectile(isActive);
        }
	}

    private void RegisterClusterProjectileEvent(GameObject projectileObject)
    {
        ProjectileEventReplayRecorder recorder = projectileObject.AddComponent<ProjectileEventReplayRecorder>();
        ReplayManager.ProjectileReplayEvent replayEvent = new ReplayManager.ProjectileReplayEvent();
        replayEvent.zPosition = projectileObject.transform.position.z; // it must be set before the Init() !!
        // PROJECTILE_CLUSTER keeps these clones apart from the debris that DelayClusterProjectile
        // records.
        replayEvent.EventType = ReplayManager.EventTypeEnum.PROJECTILE_CLUSTER;
        recorder.Init(replayEvent);
        recorder.SetProjectileSpriteRef(projectileObject.GetComponent<BaseProjectile>().projectileSprite);
    }
}
