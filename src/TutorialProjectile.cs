/*
 * Scripted tutorial projectile that flies in an arc to a point near a target and signals its
 * arrival. Shoot offsets the target position, starts a coroutine and plays a launch sound chosen
 * by type. The coroutine derives a flight time from straight-line distance and speed, and computes
 * a launch velocity that lands on the point in that time under gravity. It moves the object each
 * frame while turning the sprite along the motion. At the end it spawns hit particles and sound,
 * raises the projectile type as an event and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class TutorialProjectile : MonoBehaviour {

    public GameObject sprite;

    public float speed;
    public TutorialProjectileType projectileType = TutorialProjectileType.CROSSBOW_BOLT;
    private float flightDuration;
    public float gravity = 9.8f;

    public enum TutorialProjectileType
    {
        CROSSBOW_BOLT = 0,
        FAST_CATAPULT_PROJECTILE = 1
    }

    public void Awake()
    {

    }

    public void Shoot(Transform Target, Vector3 constantOffset, Vector2 randomOffset)
    {
        Vector3 position = Target.transform.position + constantOffset;
        // Only x gets a random spread, drawn between randomOffset.x and randomOffset.y; the two
        // components bound one axis.
        position += new Vector3(Random.Range(randomOffset.x, randomOffset.y), 0, 0);
        StartCoroutine(SimulateProjectile(position));

        if (projectileType == TutorialProjectileType.CROSSBOW_BOLT)
            SoundManager.PlaySFX("fxGameRoomArcherShootFly", false);
        else
            SoundManager.PlaySFX("fxProjectileKineticFly", false);
    }

    IEnumerator SimulateProjectile(Vector3 Target)
    {

        // speed must be non-zero. A target at the start point gives a zero flight time, so the
        // loop never runs and the hit happens at once.
        flightDuration = Vector3.Distance(transform.position, Target) / speed;

        Vector3 velocity = calculateBestThrowSpeed(transform.position, Target, flightDuration);

        float elapse_time = 0f;
        while (elapse_time < flightDuration)
        {
            // Velocity at the elapsed time under constant gravity, scaled by the frame time into a
            // step. Translate applies the step in the object's own axes, and the end position is
            // not snapped to the target.
            Vector3 move = new Vector3(velocity.x, velocity.y - (gravity * elapse_time), 0);
            move = new Vector3(move.x * Time.deltaTime, move.y * Time.deltaTime, 0);

            float angle = Mathf.Atan2(move.y, move.x) * Mathf.Rad2Deg;
            sprite.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

            transform.Translate(move);

            elapse_time += Time.deltaTime;
            yield return null;
        }

        if (projectileType == TutorialProjectileType.CROSSBOW_BOLT)
        {
            Singleton.ParticleManager.SpawnParticleControl("arrowHitCatapultParticle", transform.position, 0, 1f);
            SoundManager.PlaySFX("fxGameCatapultArcherHit", false);
        }
        else
        {
            Singleton.ParticleManager.SpawnParticleControl("FastHitParticle", transform.position, 50, 1f);
            SoundManager.PlaySFX("fxProjectileExplosive", false);
        }

        Singleton.SiEventManager.RaiseSiEvent(projectileType);

        Destroy(this.gameObject);
    }

    private Vector3 calculateBestThrowSpeed(Vector3 origin, Vector3 target, float timeToTarget)
    {

        Vector3 toTarget = target - origin;
        Vector3 toTargetXZ = toTarget;
        toTargetXZ.y = 0;

        float y = toTarget.y;
        float xz = toTargetXZ.magnitude;

        float t = timeToTarget;
        // Solves y = v0y·t − ½·g·t² for v0y and takes the horizontal speed as distance / t.
        // Example: a target 10 across and level, with t = 2 and g = 9.8, gives 5 horizontal and
        // 9.8 vertical.
        float v0y = y / t + 0.5f * gravity * t;
        float v0xz = xz / t;

        Vector3 result = toTargetXZ.normalized;
        result *= v0xz;
        result.y = v0y;

        return result;
    }
}
