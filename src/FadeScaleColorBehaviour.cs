/*
 * Repeats a pulse on a tk2dSlicedSprite. In each cycle of cycleTime seconds of real time, once
 * delayTime has passed, the sprite is enabled and over fadeTime it grows from startingScale to
 * endingScale times its original dimensions while its alpha drops. Awake captures the original
 * dimensions and colour, EnableFading(true) hides the sprite and restarts the cycle, and
 * ChangeDefColour replaces the colour the fade starts from.
 */
using UnityEngine;
/// <summary>
/// attach this script to sliced sprite and set it up as needed
/// </summary>
public class FadeScaleColorBehaviour : MonoBehaviour
{

    public float delayTime = 0;
    public float fadeTime = 1f;
    public float cycleTime = 3f;
    public float startingScale = 1f;
    public float endingScale = 2f;

    private Vector3 _defaultDimensions2f = Vector2.one;
    private float _newScale = 1f;

    private float _cycleProgress = 0f;
    private float _fadeProgress = 0f;
    private Color _defaultColor;

    private tk2dSlicedSprite slicedSprite;

    // Use this for initialization
    void Awake()
    {
        slicedSprite = gameObject.GetComponent<tk2dSlicedSprite>();
        if (slicedSprite == null)
        {
            DebugUtils.LogError("gameObject with FadeScaleColorBehaviour doesn't contain tk2dSlicedSprite component!");
        }
        else
        {
            _defaultDimensions2f = slicedSprite.dimensions;
            _defaultColor = slicedSprite.color;
        }
    }

    public void EnableFading(bool bEnable)
    {
        if (slicedSprite != null)
        {
            if (bEnable == true)
            {
                _cycleProgress = 0f;
                _bCanReset = true;
                slicedSprite.enabled = false;
            }
            else
            {
                slicedSprite.dimensions = _defaultDimensions2f;
                slicedSprite.color = _defaultColor;
            }
        }
    }

    private bool _bCanReset = false;
    private bool _bFadeInProgress = false;
    // Update is called once per frame
    void Update()
    {
        _cycleProgress += Singleton.TimeMachine.deltaTimeReal / cycleTime;
        // Cycle progress is a fraction of cycleTime, so the delay is compared as a fraction too.
        // With delayTime 0.5 and cycleTime 3 the fade starts once progress passes about 0.167, and
        // _bCanReset allows one start per cycle.
        if (_cycleProgress > delayTime / cycleTime && _bCanReset == true)
        {
            slicedSprite.enabled = true;
            _bFadeInProgress = true;
            _bCanReset = false;
            _fadeProgress = 0f;
        }

        // At the end of a cycle progress wraps to 0 and the next start is re-armed.
        if (_cycleProgress >= 1f)
        {
            _cycleProgress = 0f;
            _bCanReset = true;
        }

        if (_bFadeInProgress == true)
        {
            _fadeProgress += Singleton.TimeMachine.deltaTimeReal / fadeTime;
            _newScale = Evaluate(startingScale, endingScale, _fadeProgress);
            slicedSprite.dimensions = new Vector2(_defaultDimensions2f.x, _defaultDimensions2f.y) * _newScale;
            // Alpha is reduced by the fade progress, clamped so it never goes below zero. A
            // default alpha of 0.8 gives 0.3 at progress 0.5 and 0 from progress 0.8 on.
            slicedSprite.color = new Color(_defaultColor.r, _defaultColor.g, _defaultColor.b, _defaultColor.a - Mathf.Clamp(_fadeProgress, 0f, _defaultColor.a));
            if (_fadeProgress >= 1f)
            {
                _bFadeInProgress = false;
                _fadeProgress = 0f;
            }
        }
    }

    public void ChangeDefColour(Color newDef)
    {
        _defaultColor = newDef;
    }

    /// <summary>
    /// Eases the fade progress with MathUtils.Progress.Slowdown, then lerps between the two scales.
    /// Being virtual, subclasses can supply another curve.
    /// </summary>
    protected virtual float Evaluate(float startingScale, float endingScale, float pulseProgress)
    {
        return Mathf.Lerp(startingScale, endingScale, MathUtils.Progress.Slowdown(pulseProgress));
    }
}
