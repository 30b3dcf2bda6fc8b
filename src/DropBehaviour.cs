/*
 * Drives a scale animation over dropTime seconds of real time. Drop asks BaseControl to show or
 * hide over the same duration and restarts the clock, then each Update advances _currentTime and
 * applies dropScaleCurve to X and Y while Z stays 1. When time runs past dropTime it is clamped,
 * the animation stops and OnDropComplete fires before the final curve value is applied.
 */
using UnityEngine;
using static MathUtils;

/// <summary>
/// Scales the object along dropScaleCurve during dropTime while showing or hiding it
/// Raises OnDropComplete when the animation ends
/// </summary>
public class DropBehaviour : MonoBehaviour
{
    public AnimationCurve dropScaleCurve;
    private bool _bAnimateInProgress = false;
    private float _currentTime;
    public float dropTime = 1f;

    public delegate void BehaviourComplete(GameObject go);
    public event BehaviourComplete OnDropComplete = delegate {};

    public void Drop(bool bShow = true)
    {
        _bAnimateInProgress = true;
        _currentTime = 0f;

        if (bShow == true)
        {
            gameObject.GetComponent<BaseControl>().Show(dropTime);
        }
        else
        {
            gameObject.GetComponent<BaseControl>().Show(0f);
            gameObject.GetComponent<BaseControl>().Hide(dropTime);
        }

        // Calling Update here applies a curve scale in the calling frame, already advanced by one
        // real delta time.
        Update();
    }

    public void ForceStopDrop()
    {
        gameObject.transform.localScale = Vector3.one;
        _bAnimateInProgress = false;
        _currentTime = 0f;
    }

    private void Update()
    {
        if (_bAnimateInProgress == true)
        {
            _currentTime += Singleton.TimeMachine.deltaTimeReal;
            // Clamping keeps progress at 1: with dropTime 1 and 1.05 accumulated, the curve is
            // read at its end.
            if (_currentTime > dropTime)
            {
                _currentTime = dropTime;
                _bAnimateInProgress = false;
                OnDropComplete(gameObject);
            }
            float progress = _currentTime / dropTime;
            float scale = dropScaleCurve.Evaluate(progress);
            gameObject.transform.localScale = new Vector3(scale, scale, 1f);
        }
    }

}
