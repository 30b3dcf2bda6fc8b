/*
 * Video-ad button whose caption is refreshed on every show and states how much production time an
 * ad cuts.
 */
using UnityEngine;
/// <summary>
/// Helper class for video ad buttons
/// </summary>
public class WatchVideoButton : BaseButton
{
    public enum EVideoButtonState
    {
        FINISH_PRODUCTION_WITH_VIDEO_AD
    }
    public EVideoButtonState ButtonState = EVideoButtonState.FINISH_PRODUCTION_WITH_VIDEO_AD;
    public TextFieldExtension ButtonLabel;
	protected override void ShowInternal(float fadingTime)
    {
		base.ShowInternal(fadingTime);
        SetVideoButton();
    }

    public void SetVideoButton()
    {
        // Only one state exists, so every button gets this caption.
        switch (ButtonState)
        {
            case EVideoButtonState.FINISH_PRODUCTION_WITH_VIDEO_AD:
                // The reduction fraction becomes a floored percentage: 0.25 shows "25%" and 0.333
                // shows "33%".
                int reducedTimePersenteg = Mathf.FloorToInt(Singleton.DataManager.BalconomyManager.Viewer.GetVideoAdAmmoProductionTimeReduce() * 100);
                ButtonLabel.SetTextOnLabel(Singleton.TextManager.GetText("MAINBTNREDUCE") + " " + reducedTimePersenteg + "%", true);
                break;
        }
    }


}
