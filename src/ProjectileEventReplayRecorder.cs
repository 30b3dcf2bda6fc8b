/*
 * Records a projectile's path. Init only stores and registers the event, so its ReplayFrames list
 * must already exist. SetProjectileSpriteRef must be called before recording, because each capture
 * reads the sprite's z rotation. Each FixedUpdate that is recording and flagged for capture
 * appends x, y, that rotation and GetScaledHp, or 100 when there is no AttributeProjectile.
 */
using UnityEngine;


public class ProjectileEventReplayRecorder : MonoBehaviour
{
	private ReplayManager.ProjectileReplayEvent _projectileReplayEventRef;
    private GameObject                          _projectileSprite;

	public void Init( ReplayManager.ProjectileReplayEvent evtRef )
	{
		_projectileReplayEventRef = evtRef;

		Singleton.ReplayManager.RegisterAndInitEvent( evtRef );
	}

	private void CatchFrame()
	{
	    float maxHp = 100.0f;
	    if (gameObject.GetComponent<AttributeProjectile>() != null)
	    {
	        maxHp = gameObject.GetComponent<AttributeProjectile>().GetScaledHp();
	    }

		ReplayManager.ReplayFrameWithHealth resultFrame = new ReplayManager.ReplayFrameWithHealth
			( transform.position.x,
              transform.position.y,
              _projectileSprite.transform.rotation.eulerAngles.z,
              maxHp );

		Singleton.ReplayManager.InitReplayFrame( resultFrame );

		_projectileReplayEventRef.ReplayFrames.Add( resultFrame );
	}

	void FixedUpdate()
	{
		if( Singleton.ReplayManager.IsRecording )
		{
			if(Singleton.ReplayManager.CatchFrame)
			{
				CatchFrame();
			}
		}
	}

    public void SetProjectileSpriteRef( GameObject projectileSprite )
    {
        _projectileSprite = projectileSprite;
    }
}
