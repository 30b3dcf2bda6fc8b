/*
 * Replays a recorded projectile. SpawnEventObject instantiates the prefab that matches the event
 * type, strips its physics and projectile scripts so that it only displays, and finds the sprite
 * child to turn. Init keeps the recorded frames, whose count sets how many frames to play, and
 * takes this object's z from the event. ApplyStuff blends position and z rotation between the
 * previous and current frames and raises a health bar event whenever the recorded value differs
 * from 100. DestroyEventObject sends a zeroed health bar event before the base class removes the
 * object.
 */
using UnityEngine;
using System.Collections.Generic;


public class ProjectileEventReplayPlayer : BaseEventReplayPlayer
{
	private List<ReplayManager.ReplayFrameWithHealth> _replayFrames;
    private GameObject                                 _spriteObject;
    /// <summary>
    /// Matches the recorder's default of 100, so frames that hold exactly 100 raise no health bar
    /// event.
    /// </summary>
    private float _maxHp = 100.0f;

	public override void Init(ReplayManager.BaseReplayEvent replayEvt)
	{
		base.Init( replayEvt );

		ReplayManager.ProjectileReplayEvent replayEvent = (ReplayManager.ProjectileReplayEvent)(replayEvt);

		if( replayEvent != null )
		{
			_replayFrames = replayEvent.ReplayFrames;
			_iFramesCountToPlay = _replayFrames.Count;
			// Only z is set here; ApplyStuff writes x and y each frame and keeps this z.
			transform.position = new Vector3( 0f, 0f, replayEvent.zPosition );
		}
		else
		{
			DebugUtils.LogError("Wrong replayEvent object - misscast error");
		}
	}

	protected override void ApplyStuff()
	{
		// With ModuloCounter 4, FramesToSkip 5 gives a blend of 0.25, and FramesToSkip 4 wraps to
		// 0 and is raised back to a full 1.0.
		int framesToSkip = Singleton.ReplayManager.FramesToSkip % Singleton.ReplayManager.ModuloCounter;
		if( framesToSkip == 0)
		{
			framesToSkip = Singleton.ReplayManager.ModuloCounter;
		}

		float interpolationValue = (float)framesToSkip / (float)Singleton.ReplayManager.ModuloCounter;

		// The previous entry is read too, so this offset must be at least 1 and below the frame
		// count.
		int iReplayFrameOffset = _iCurrentFrame - _iStartingFrame;

		Vector3 prevPos = _replayFrames[iReplayFrameOffset - 1].GetOriginalPositionAndRotation();
		Vector3 currentPos = _replayFrames[iReplayFrameOffset].GetOriginalPositionAndRotation();

		float rot = Mathf.LerpAngle( prevPos.z, currentPos.z, interpolationValue);
		Vector3 pos = Vector3.Lerp( prevPos, currentPos, interpolationValue);
		pos.z = transform.position.z;

		transform.position = pos;

		// When a sprite child was found, only the sprite turns while the root keeps its
		// orientation; otherwise the whole object turns.
		if( _spriteObject != null )
		{
			_spriteObject.transform.rotation = Quaternion.Euler( new Vector3( 0, 0, rot ) );
		}
		else
		{
			transform.rotation = Quaternion.Euler( new Vector3( 0, 0, rot ) );
		}

		// The check is an exact float comparison, so a recorded 100 shows no bar, while any other
		// value sends the object, that value and 100.
		if( _replayFrames[ iReplayFrameOffset ].GetOriginalHealth() != _maxHp )
		{
		    Singleton.SiEventManager.RaiseSiEvent(new BattleManager.HealthBarEvent(_eventGameObject, _replayFrames[iReplayFrameOffset].GetOriginalHealth(), _maxHp));
		}
	}

    protected override void DestroyEventObject()
    {
        // Zero health and zero maximum are sent before the base call, while _eventGameObject still
        // names the spawned object.
        Singleton.SiEventManager.RaiseSiEvent(new BattleManager.HealthBarEvent(_eventGameObject, 0.0f, 0.0f));
        base.DestroyEventObject();
    }

    protected override void SpawnEventObject()
    {
        switch (_eventType)
        {
            // Each listed type maps to one prefab under Resources; an unlisted type leaves
            // _eventGameObject unchanged.
            case ReplayManager.EventTypeEnum.PROJECTILE_SEEKING:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/Defence/DefenceSeekingProjectile") as GameObject);
                }
                break;
            case ReplayManager.EventTypeEnum.PROJECTILE_MORTAR:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/Defence/DefenceMortarProjectile") as GameObject);
                }
                break;
            case ReplayManager.EventTypeEnum.PROJECTILE_ARROW:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/Defence/DefenceArrowProjectile") as GameObject);
                }
                break;
            case ReplayManager.EventTypeEnum.PROJECTILE_CANNON:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/Defence/DefenceCannonballProjectile") as GameObject);
                }
                break;
            case ReplayManager.EventTypeEnum.PROJECTILE_FAST:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/FastProjectile") as GameObject);
                }
                break;
            case ReplayManager.EventTypeEnum.PROJECTILE_CLUSTER:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/ClusterProjectile") as GameObject);
                }
                break;
            case ReplayManager.EventTypeEnum.PROJECTILE_BIG:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/BigProjectile") as GameObject);
                }
                break;
            case ReplayManager.EventTypeEnum.PROJECTILE_BOOMERANG:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/BoomerangProjectile") as GameObject);
                }
                break;
            case ReplayManager.EventTypeEnum.PROJECTILE_ROCKET:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/RocketProjectile") as GameObject);
                }
                break;
            case ReplayManager.EventTypeEnum.PROJECTILE_SPONGE:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/SpongeProjectile") as GameObject);
                }
                break;
            case ReplayManager.EventTypeEnum.PROJECTILE_CHAIN:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/ChainProjectile") as GameObject);
                }
                break;
            case ReplayManager.EventTypeEnum.PROJECTILE_FIRE:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/FireProjectile") as GameObject);
                }
                break;
            case ReplayManager.EventTypeEnum.PROJECTILE_CARPET:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/CarpetProjectile") as GameObject);
                }
                break;
            case ReplayManager.EventTypeEnum.PROJECTILE_CLUSTER_BOMB:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/DelayClusterProjectile") as GameObject);
                }
                break;
            case ReplayManager.EventTypeEnum.PROJECTILE_CLUSTER_DEBRIS:
                {
                    _eventGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Projectiles/DelayClusterDebrisProjectile") as GameObject);
                }
                break;
        }

        // Unity defers Destroy to the end of the frame, so the BaseProjectile removed here can
        // still be found below and its projectileSprite read.
        RemoveRedundantComponents();

        if (_eventGameObject.GetComponent<BaseProjectile>() != null)
        {
            _spriteObject = _eventGameObject.GetComponent<BaseProjectile>().projectileSprite;
        }
    }

    /// <summary>
    /// Removes the Rigidbody2D, the CircleCollider2D and the listed projectile scripts from the
    /// copy, so it neither simulates nor collides and moves only through ApplyStuff.
    /// </summary>
    private void RemoveRedundantComponents()
    {
        Rigidbody2D rigidBody = _eventGameObject.GetComponent<Rigidbody2D>();
        if( rigidBody != null )
        {
            GameObject.Destroy( rigidBody );
        }

        CircleCollider2D circleCollider = _eventGameObject.GetComponent<CircleCollider2D>();
        if( circleCollider != null )
        {
            GameObject.Destroy( circleCollider );
        }

        BaseProjectile baseProjectile = _eventGameObject.GetComponent<BaseProjectile>();
        if( baseProjectile != null )
        {
            GameObject.Destroy( baseProjectile );
        }

        SeekingProjectile seekingProjectile = _eventGameObject.GetComponent<SeekingProjectile>();
        if( seekingProjectile != null )
        {
            GameObject.Destroy( seekingProjectile );
        }

        MortarProjectile mortarProjectile = _eventGameObject.GetComponent<MortarProjectile>();
        if( mortarProjectile != null )
        {
            GameObject.Destroy( mortarProjectile );
        }

        CannonballProjectile cannonBallProjectile = _eventGameObject.GetComponent<CannonballProjectile>();
        if( cannonBallProjectile != null )
        {
            GameObject.Destroy( cannonBallProjectile );
        }

        ArrowProjectile arrowProjectile = _eventGameObject.GetComponent<ArrowProjectile>();
        if( arrowProjectile != null )
        {
            GameObject.Destroy( arrowProjectile );
        }
    }
}
