/*
 * Animates two full-width bars, one placed at the top edge of the scene and one at the bottom, so
 * that together they cover a requested fraction of the screen height. A ChangePercent event
 * received through Singleton.SiEventManager sets a new target and duration. Update then
 * interpolates from the current fraction to the target using real frame time, and resizes both
 * bars each frame until the target is reached.
 */
using UnityEngine;

public class LetterBox :  MonoBehaviour
{
    public class ChangePercent
    {
        public readonly float percent;
        public readonly float time;

        /// <summary>
        /// percent is a fraction of the scene height, where 1 covers it completely; time is how
        /// long the change takes.
        /// </summary>
        public ChangePercent( float percent, float time )
        {
            this.percent = percent;
            this.time = time;
        }
    }

    public enum State
    {
        IDLE,
        FADING,
    }
    private State _state = State.IDLE;

    public tk2dSlicedSprite spriteTop;
    public tk2dSlicedSprite spriteBottom;

    private Vector2 _sceneSize = Vector2.zero;

    private float _requestedPercent;
    private float _requestedTime;
    private float _fadingProgress;

    private float _savedPercent;

    private float _currentPercent;

    private void Start()
    {
        // Runs while _sceneSize is still zero, so both bars start with zero width and height; they
        // only get their real width once a change is applied.
        SetHiddenScreenPercent( 0f );

        _sceneSize = Usefull.Sprite.GetSceneSize();

        float halfVisibleSize = 1536f;
        float zoom = 2f / halfVisibleSize;

        transform.localScale = new Vector3( zoom, zoom, 1f );

        // The top bar goes at the upper-left corner and the bottom bar at the lower-left corner of
        // a scene centred on the origin.
        Usefull.SetLocalPosition( spriteTop.transform, new Vector2(    -_sceneSize.x * 0.5f,  _sceneSize.y * 0.5f ) );
        Usefull.SetLocalPosition( spriteBottom.transform, new Vector2( -_sceneSize.x * 0.5f, -_sceneSize.y * 0.5f ) );

        Singleton.SiEventManager.RegisterEventHandler< ChangePercent >( OnChangeRequestedPercent );
    }

    private void OnDestroy()
    {
        if( Singleton.IsValid )
        {
            Singleton.SiEventManager.UnregisterEventHandler< ChangePercent >( OnChangeRequestedPercent );
        }
    }

    private void Update()
    {
        switch( _state )
        {
        case State.IDLE:
            break;
        case State.FADING:
            // Progress grows by real frame time divided by the duration and is clamped to 1, so a
            // zero duration with a positive frame delta completes in one frame.
            _fadingProgress += Singleton.TimeMachine.deltaTimeReal / _requestedTime;
            _fadingProgress = Mathf.Clamp01( _fadingProgress );

            _currentPercent = Mathf.Lerp( _savedPercent, _requestedPercent, MathUtils.Progress.Linear( _fadingProgress ) );
            SetHiddenScreenPercent( _currentPercent );

            // Exact comparison is reliable because the clamp yields exactly 1 at the end.
            if( _fadingProgress == 1f )
            {
                ChangeState( State.IDLE );
            }
            break;
        }
    }

    private void OnChangeRequestedPercent( ChangePercent evt )
    {
        // A new request that arrives mid-change continues from the current coverage instead of
        // jumping.
        _savedPercent = _currentPercent;
        _requestedPercent = evt.percent;
        _requestedTime = evt.time;
        _fadingProgress = 0f;
        ChangeState( State.FADING );
    }

    private void ChangeState( State newState )
    {
        _state = newState;
    }

    private void SetHiddenScreenPercent( float percent )
    {
        // Each bar gets half the covered share. Example: with a scene height of 1536 and percent
        // 0.2, each bar is 153.6 high, 307.2 in total.
        float newYSize = _sceneSize.y * percent * 0.5f;

        spriteTop.dimensions =    new Vector2( _sceneSize.x, newYSize );
        spriteBottom.dimensions = new Vector2( _sceneSize.x, newYSize );
    }
}
