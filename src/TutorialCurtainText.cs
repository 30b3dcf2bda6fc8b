/*
 * Tutorial text that, once shown, waits 2 seconds of real time and then cycles through five lockit
 * ids every 1.5 seconds at random positions around (1, 1). Initialize stores the layout values
 * that ShowNewText reuses and starts invisible. Show only arms a delayed start; OnUpdate later
 * calls base.Show and holds back the base update until then. Hide stops the cycling and hands the
 * fade to the base.
 */
using UnityEngine;

public class TutorialCurtainText : CurtainTextElement
{
    private Vector2 _offsetFromLB;
    private Vector2 _size;
    private Vector2 _customScale;
    private TextAnchor _anchor;
    private int _currentText = 0;
    private float _timeOfLastTextChange = -1;
    private float _showFade;
    private float _deleyedShowStart;

    private string[] _lockitIds = new string[] { "TUTTXT10", "TUTTXT11", "TUTTXT12", "TUTTXT13", "TUTTXT14" };

    private State _state;

    public enum State
    {
        DELEYED_SHOW,
        SHOW,
        HIDE,
        IDLE,
    }

    public override void Initialize(string text, Vector3 offsetFromLB, Vector3 size, TextAnchor anchor, Vector2 customScale)
    {
        base.Initialize(text, offsetFromLB, size, anchor, customScale);
        _size = (Vector2)size;
        _customScale = customScale;
        _offsetFromLB = (Vector2)offsetFromLB;
        _anchor = anchor;
        _state = State.IDLE;

        SetAlpha(0);
    }

    private void ShowNewText()
    {
        // The index wraps from 4 back to 0. Because it starts at 0 and is advanced before use, the
        // first text shown is TUTTXT11.
        _currentText += 1;

        if (_currentText == _lockitIds.Length)
        {
            _currentText = 0;
        }

        // The new offset is (1, 1) plus a random point in the unit circle, scaled by a random
        // factor from MathUtils.Random.Range(0.3, 0.9 - size x).
        _offsetFromLB = Vector2.one + Random.insideUnitCircle * MathUtils.Random.Range(0.3f, 0.9f - _size.x);
        Refresh(_lockitIds[_currentText], _offsetFromLB, _size, _anchor, _customScale, false);

        SetAlpha(1);
  
    }

    /// <summary>
    /// Does not call base.Show; it only records the fade time and the real start time.
    /// </summary>
    public override void Show(float fadeTime)
    {
        _showFade = fadeTime;
        _deleyedShowStart = Singleton.TimeMachine.totalTimeReal;
        _state = State.DELEYED_SHOW;
    }

    public override void Hide(float fadeTime)
    {
        _state = State.HIDE;
        base.Hide(fadeTime);
    }

    public override void ApplyTransitionProgress(float progress)
    {
        base.ApplyTransitionProgress(progress);

    }

    public override void OnUpdate(float deltaTime)
    {
        switch (_state)
        {
            case State.DELEYED_SHOW:
                // Requires strictly more than 2 seconds of totalTimeReal since Show.
                if ((Singleton.TimeMachine.totalTimeReal - _deleyedShowStart) > 2)
                {
                    base.Show(_showFade);
                    ShowNewText();
                    _state = State.SHOW;
                }
                break;
            case State.SHOW:
                if (Singleton.TimeMachine.totalTimeReal - _timeOfLastTextChange > 1.5f)
                {
                    ShowNewText();
                    _timeOfLastTextChange = Singleton.TimeMachine.totalTimeReal;
                }
                break;
        }
      
        // Keeps the base update from running before base.Show has been called.
        if (_state != State.DELEYED_SHOW)
        {
            base.OnUpdate(deltaTime);
        }
    }
}
