/*
 * Freezes a room tile for a set time. BeginEffect plays particles and a sound, disables the parent
 * room and raises the tile's damage multiplier. Update fades the sprite's alpha along maskScale
 * over fDurationEffect. EndEffect reactivates the room, restores the saved multiplier and destroys
 * the effect object. SetParams has to be called before BeginEffect to take effect.
 */
using UnityEngine;

public class FreezeEffect : BaseRoomTileEffect
{
    public float fDurationEffect = 5.0f;
    public float fDamageMultiplier = 5.0f;
    public AnimationCurve maskScale;

    public GameObject freezeParticles;

    private float _fElapsedTime = 0;
    private float fOldDamageMultiplier;
    private BaseRoomTile _effectOwner;

    public override void Update()
    {
        base.Update();

        
        _fElapsedTime += Time.deltaTime;

        // The curve is sampled at normalized time, so 2.5 s into a 5 s effect evaluates it at 0.5;
        // scaled Time.deltaTime means a paused game also pauses the freeze.
        float alpha = maskScale.Evaluate(_fElapsedTime/fDurationEffect);
        this.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, alpha);

        if (_fElapsedTime > fDurationEffect)
            EndEffect(_effectOwner);
    }

    public override void BeginEffect(BaseRoomTile owner)
    {
        base.BeginEffect(owner);

        // Если партикл не задан, будет нераспознанное нечто
        if (freezeParticles != null && freezeParticles.GetComponent<ParticleControl>() != null)
        {
            freezeParticles.GetComponent<ParticleControl>().Play();	
        }

        SoundManager.PlaySFX(SoundManager.Load("fxGameDestroRoomFreeze"));
        // Saves the owner's multiplier so EndEffect can restore it.
        fOldDamageMultiplier = owner.fDamageMultiplier;
        // Expects the tile's parent to carry the BaseRoomBattle. Without one, the effect ends
        // immediately and the multiplier is left as it was.
        var roomBattle = owner.transform.parent.GetComponent<BaseRoomBattle>();
        if (roomBattle != null)
            roomBattle.DisableRoom();
        else
        {
            EndEffect(owner);
            return;
        }

        owner.fDamageMultiplier = fDamageMultiplier;
        // Stored so that Update can end the effect on this tile when the duration runs out.
        _effectOwner = owner;
    }

    public override void EndEffect(BaseRoomTile owner)
    {
        base.EndEffect(owner);

        var roomBattle = owner.transform.parent.GetComponent<BaseRoomBattle>();
        if (roomBattle != null)
            roomBattle.ActivateRoom();

        owner.fDamageMultiplier = fOldDamageMultiplier;

        // Removes the effect's own object, so nothing runs on it once the current frame ends.
        DestroyObject(this.gameObject);
    }

    public void SetParams(float duration, float damageMultiplier)
    {
        fDurationEffect = duration;
        fDamageMultiplier = damageMultiplier;
    }
}
