/*
 * Drives a fade progress value between 0 and 1 and passes it to overridable hooks that subclasses
 * use to display it. Show and Hide set the starting end and a signed per-second rate from the fade
 * time. The owner calls OnUpdate each frame with that frame's delta time; it advances progress,
 * clamps it, and marks the transition completed at either end. SetAlpha and SetUVScaling do
 * nothing here and are overridden by subclasses.
 */
using UnityEngine;

public class CurtainBaseElement : MonoBehaviour
{

    private float _progressDelta;
    private float _progress = 1.0f;
    private bool _isTransitionCompleted = true;

    public bool IsTransitionCompleted
    {
        get { return _isTransitionCompleted;}
        set { _isTransitionCompleted = value;}
    }

    public virtual void Initialize()
    {

    }

    public virtual void SetAlpha(float alpha)
    {
        
    }

    public virtual float Progress
    {
        get { return _progress; }
        
    }

    public virtual void Show(float fadeTime)
    {
        _progress = 0.0f;
        // A fadeTime of 0 gives an infinite rate, so the first OnUpdate pushes progress past 1,
        // clamps it, and completes the show in one step; a zero deltaTime then yields NaN and
        // falls back to the rate.
        _progressDelta = 1.0f / fadeTime ;
        _isTransitionCompleted = false;
        SetAlpha(0);

    }

    public virtual void Hide(float fadeTime)
    {    

        _progress = 1.0f;
        _progressDelta = -1.0f / fadeTime;
        _isTransitionCompleted = false;
        SetAlpha(1.0f);
    }

    public virtual void SetUVScaling(float uvscaling)
    {

    }

    public virtual void ApplyTransitionProgress(float progress)
    {
        // Ignores its argument and uses the stored _progress; OnUpdate passes that same value
        // anyway.
        SetAlpha(_progress);
    }

    public virtual void OnUpdate(float deltaTime)
    {
        if (!_isTransitionCompleted)
        {


            // The step is capped at the per-second rate, so a frame longer than one second
            // advances as if it lasted exactly one second. Example: fadeTime 2 gives a rate of
            // 0.5; a 0.02 s frame adds 0.01, and a 3 s hitch adds only 0.5.
            float delta = _progressDelta * deltaTime;
            if (float.IsNaN(delta))
                delta = _progressDelta;

            if (_progressDelta < 0)
            {
                if (delta < _progressDelta)
                    delta = _progressDelta;
            }
            else
            {
                if (delta > _progressDelta)
                    delta = _progressDelta;
            }

            _progress += delta;

            if (_progress >= 1.0)
            {
                _progress = 1.0f;
                _isTransitionCompleted = true;

            }
            else if (_progress <= 0.0)
            {
                _progress = 0.0f;
                _isTransitionCompleted = true;


            }

            ApplyTransitionProgress(_progress);
 
        }


    }
}
