/*
 * Fades a full-screen sprite's alpha toward fully opaque or fully transparent over a given time
 * whenever a Parameters event arrives through Singleton.SiEventManager. Start sizes the sprite to
 * the scene and registers the handler. OnNewParams records the start and target alpha and enters
 * FADING. Update then advances the fade each frame by real frame time until it reaches the target,
 * and returns to IDLE.
 */
using UnityEngine;

public class BlackScreen :  MonoBehaviour
{
    public class Parameters
    {
        public enum RequestedVisibilityState
        {
            SHOW,
            HIDE,
        }

        public readonly float time;
        public readonly RequestedVisibilityState requestedVisibilityState;

        /// <summary>
        /// time is the fade duration, in the units of TimeMachine.deltaTimeReal; SHOW targets alpha
        /// 1 and HIDE targets alpha 0.
        /// </summary>
        public Parameters( RequestedVisibilityState requestedVisibilityState, float time )
        {
            this.time = time;
            this.requestedVisibilityState = requestedVisibilityState;
        }
    }

    private enum State
    {
        IDLE,
        FADING,
    }

    private State _state = State.IDLE;

    public tk2dSlicedSprite sprite;
    private Vector2 _sceneSize = Vector2.zero;

    private float _fadingProgress;

    private float _savedAlpha;
    private float _requestedAlpha;

    /// <summary>
    /// Starts at 0 and is only written while fading, so the first fade begins from transparent
    /// whatever alpha the sprite was authored with.
    /// </summary>
    private float _currentAlpha;

    private float _requestedTime;

    private void Start()
    {
        _sceneSize = Usefull.Sprite.GetSceneSize();

        float halfVisibleSize = 1536f;
        float zoom = 2.01f / halfVisibleSize;

        transform.localScale = new Vector3( zoom, zoom, 1f );

        sprite.dimensions = _sceneSize;

        // Events sent before Start has run are not received, because the handler is only
        // registered here.
        Singleton.SiEventManager.RegisterEventHandler< Parameters >( OnNewParams );
    }

    private void OnDestroy()
    {
        if( Singleton.IsValid )
        {
            Singleton.SiEventManager.UnregisterEventHandler< Parameters >( OnNewParams );
        }
    }

    private void Update()
    {
        switch( _state )
        {
        case State.IDLE:
            break;
        case State.FADING:
            {
                // Example: a time of 0.5 and a 0.016 frame add 0.032, so the fade ends after about
                // 32 frames. With a time of 0 and a positive frame delta, the quotient is infinite
                // and Clamp01 caps it at 1, finishing in one frame.
                _fadingProgress += Singleton.TimeMachine.deltaTimeReal / _requestedTime;
                _fadingProgress = Mathf.Clamp01( _fadingProgress );

                _currentAlpha = Mathf.Lerp( _savedAlpha, _requestedAlpha, MathUtils.Progress.Linear( _fadingProgress ) );
                SetAlpha( _currentAlpha );

                // The exact comparison works because Clamp01 returns exactly 1 once progress
                // passes it.
                if( _fadingProgress == 1f )
                {
                    ChangeState( State.IDLE );
                }
            }
            break;
        }
    }

    private void ChangeState( State newState )
    {
        _state = newState;
    }

    private void SetAlpha( float alpha )
    {
        Color color = sprite.color;
        color.a = alpha;
        sprite.color = color;
    }

    private void OnNewParams( Parameters parameters )
    {
        // Starting from the current alpha lets a request that arrives mid-fade continue from where
        // the sprite is, instead of jumping.
        _savedAlpha = _currentAlpha;

        _fadingProgress = 0f;

        _requestedTime = parameters.time;
        _requestedAlpha = ( parameters.requestedVisibilityState == Parameters.RequestedVisibilityState.SHOW ) ? 1f : 0f;

        ChangeState( State.FADING );
    }
}
