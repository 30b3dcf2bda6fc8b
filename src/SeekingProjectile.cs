/*
 * Homing projectile that moves toward a target set by SeekAndDestroy. On touching an object on the
 * PROJECTILE layer, it damages that projectile and destroys itself. It also destroys itself as
 * soon as the target is gone, including before SeekAndDestroy is first called.
 */
using UnityEngine;

public class SeekingProjectile : MonoBehaviour {

    private Transform target;
    public float Velocity = 1.0f;
    private float _fDamage = 1.0f;

    void Update()
    {
        if (target == null)
        {
            DestroyObject(gameObject);
            return;
        }

        if (transform == null)
        {
            return;
        }

        // Velocity is a distance per rendered frame, not scaled by time. MoveTowards never
        // overshoots the target.
        Vector2 position = Vector2.MoveTowards(transform.position, target.position, Velocity);

        transform.position = new Vector3(position.x, position.y, transform.position.z);

        Vector3 diff = target.position - transform.position;
        // Subtracting 180 turns the object so its negative x axis faces the target. RotateTowards
        // with a 360 degree step reaches any target rotation at once.
        float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg - 180.0f;

        Quaternion q = Quaternion.AngleAxis(angle, Vector3.forward);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, q, 360);
    }

    public void SeekAndDestroy(GameObject targetGO, float damageValue)
    {
        _fDamage = damageValue;
        target = targetGO.transform;
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.layer == LayerMask.NameToLayer("PROJECTILE"))
        {
            coll.gameObject.GetComponent<AttributeProjectile>().DealDamageToThisProjecile(_fDamage);
            DestroyObject(this.gameObject);
        }
    }
}
