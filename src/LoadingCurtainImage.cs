/*
 * Curtain image element used for the loading curtain's background; each override simply forwards
 * to the CurtainImageElement base.
 */
using UnityEngine;
using static MathUtils;

public class LoadingCurtainImage : CurtainImageElement
{

    public override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);
    }

    public override void Show(float fadeTime)
    {
        base.Show(fadeTime);
    }

    public override void Hide(float fadeTime)
    {
        base.Hide(fadeTime);
    }
}
