/// <summary>
/// Sets up the loading screen in Awake by stretching its sprite to fullscreen and initializing the
/// progress bar. UpdateLoadingProgressBar fills the bar against a maximum of 1, so a progress of
/// 0.5 shows half. It also switches on LoadingLabel once TextManager's _lockitDict is non-null, if
/// the label is not already active.
/// </summary>
public class LoadingSceneLayout: SceneGuiLayoutBase
{
    public ProgressBarControl	LoadingProgressControl;
    public UnityEngine.GameObject loadingSprite;
    public UnityEngine.GameObject LoadingLabel;
    public UnityEngine.GameObject LoadingTipLabel;

    //////////////////////////////////////////////////////////////////

    private const float 	_maxProgress = 1f;

    //////////////////////////////////////////////////////////////////

    protected override void Awake()
    {
        base.Awake();
        tk2dSprite sprite = loadingSprite.GetComponent<tk2dSprite>();
        Usefull.Sprite.SetSpriteToFullscreenWithTrimming(sprite, 1f, false);
        LoadingProgressControl.InitProgressBar();
    }

    protected override void Update ()
    {
        base.Update();

    }

    public void UpdateLoadingProgressBar(float progress)
    {
        LoadingProgressControl.SetFilling(progress, _maxProgress);
        if(Singleton.TextManager._lockitDict != null)
        {
            if(!LoadingLabel.activeSelf)
            {
                LoadingLabel.SetActive(true);
            }
        }
    }
}
