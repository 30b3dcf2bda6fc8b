/*
 * Shows a resource amount with a fill bar and a max label, either at once or counted toward the
 * new value over several frames. SetResourceButton records the target and the max. When the
 * spinner is on, Update moves the shown amount toward the target each frame by a step from
 * GetDeltaResourceTextSpinner, redrawing the label and bar, until the two match.
 */
using UnityEngine;

public class ResourceControl : MonoBehaviour 
{
    #region variables
    /// <summary>
    /// Bar width at full capacity. The width is amount / max times this value, so 250 of 1000 gives
    /// 112.5, at a fixed height of 5.
    /// </summary>
    public float MaxFillRateSpriteLength = 450.0f;
    // labels
    public TextFieldExtension CurrentAmountLabel;
    public TextFieldExtension MaxAmountLabel;

    // sprites
    public GameObject CurrentFillRateSprite;
    public GameObject ResourceIconSprite;

    public string MaxLabelLockitId = "RESOURCEMAXLABEL";

    bool _bIsCountingInProgress = false;
    int _iOldAmount = 0;
    int _iNewResourceAmount = 0;
    int _iMaxResourceCount = 0;
    #endregion

    #region Unity MonoBehviour 

    protected void Update()
    {
        if (_bIsCountingInProgress)
        {
            int iNewAmount = _iOldAmount + GetDeltaResourceTextSpinner(_iNewResourceAmount, _iOldAmount);

            if (CurrentAmountLabel != null)
            {
                CurrentAmountLabel.SetTextOnLabel(iNewAmount.ToString());
            }

            if (CurrentFillRateSprite != null)
            {
                float ratio = (float)iNewAmount / (float)_iMaxResourceCount;
                CurrentFillRateSprite.GetComponent<tk2dTiledSprite>().dimensions = new Vector2(ratio * MaxFillRateSpriteLength, 5);
            }

            _iOldAmount = iNewAmount;

            // Counting stops on an exact match, which the step cap in GetDeltaResourceTextSpinner
            // makes reachable.
            if (iNewAmount == _iNewResourceAmount)
            {
                _bIsCountingInProgress = false;
            }
        }
    }

    #endregion

    #region Public methods

    public void SetResourceButton(int currentResourceAmount, int maxResourceAmount = 0, bool textSpinnerEnabled = false)
    {
        // set max amount label
        if (MaxAmountLabel != null)
        {
            // The max label is the localized text for MaxLabelLockitId followed directly by the
            // number, with nothing between them.
            MaxAmountLabel.SetTextOnLabel(Singleton.TextManager.GetText(MaxLabelLockitId) + maxResourceAmount.ToString());
        }

        // With the spinner on, _iOldAmount is left unchanged, so counting starts from the last
        // amount shown.
        if (!textSpinnerEnabled)
        {
            // set current amount label
            if (CurrentAmountLabel != null)
            {
                CurrentAmountLabel.SetTextOnLabel(currentResourceAmount.ToString());
            }

            // set current fill rate sprite
            if (CurrentFillRateSprite != null)
            {
                float ratio = (float)currentResourceAmount / (float)maxResourceAmount;
                CurrentFillRateSprite.GetComponent<tk2dTiledSprite>().dimensions = new Vector2(ratio * MaxFillRateSpriteLength, 5);      
            }

            _iOldAmount = currentResourceAmount;
        }

        _bIsCountingInProgress = textSpinnerEnabled;
        _iNewResourceAmount = currentResourceAmount;
        _iMaxResourceCount = maxResourceAmount;
    }

    #endregion

    #region Private methods
    /// <summary>
    /// The step grows with the gap, since each threshold passed adds to it. A gap of 1500 gives 100
    /// + 10 + 5 + 1 = 116 per frame, and a gap of 5 gives 1. The step is capped at the gap, and its
    /// sign follows the direction of change.
    /// </summary>
    private int GetDeltaResourceTextSpinner(int newVal, int oldVal)
    {
        if (newVal != oldVal)
        {
            int delta = Mathf.Abs(newVal - oldVal);
            int accel = 0;

            if (delta > 100000)
            {
                accel += 10000;
            }

            if (delta > 10000)
            {
                accel += 1000;
            }

            if (delta > 1000)
            {
                accel += 100;
            }

            if (delta > 100)
            {
                accel += 10;
            }

            if (delta > 10)
            {
                accel += 5;
            }

            if (delta > 0)
            {
                accel += 1;
            }

            if (accel > delta)
            {
                accel = delta;
            }

            if (newVal > oldVal)
            {
                return accel;
            }

            return -accel;
        }

        return 0;
    }
    #endregion

    public void ShakeIco(float shakeT, float pulseT)
    {
        ResourceIconSprite.GetComponent<ShakeBehaviour>().ShakeOnce(shakeT);
        // The pulse time is set to half of pulseT before the single pulse starts.
        ResourceIconSprite.GetComponent<PulseBehaviour>().pulseTime = pulseT / 2;
        ResourceIconSprite.GetComponent<PulseBehaviour>().PulseOnce();
    }


}
