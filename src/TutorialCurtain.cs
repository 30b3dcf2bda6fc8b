/*
 * Tutorial curtain with a black full-screen background and one cycling tutorial text element. Its
 * show and hide requests go through a private state machine instead of straight to the base
 * curtain. RequestShow and RequestHide only record the time and a starting state. OnUpdate then
 * forwards the request to the base, waits for the base transition, and adds a fixed dwell after
 * showing. IsTransitionCompleted reports true only in HIDDEN and SHOWN, so callers see the dwell
 * and the hide delay as part of the transition.
 */
using UnityEngine;

public class TutorialCurtain : BaseCurtain
{
    public TutorialCurtain() : base()
    {
        
    }

    public override void Initialize()
    {
        //Create the background
        CurainElementInitDesc backGround = new CurainElementInitDesc(
                                                                        ChooseBlackBackgroundMaterial(), // mat
                                                                        Vector2.one * 2.0f,            // aspects
                                                                        Vector2.zero,                  // offset
                                                                        false,                         // add full screen coverage flag
                                                                        false);                        // clamp non fitted image flag


        // Create an object for all the background elements
        GameObject backgroundGameObject = CreateBackgroundGameObject();

        // create an object for all the foreground elements.
        GameObject foregorundGameObject = CreateForegroundGameObject();
        
        // instaniate and initialize the background
        CurtainImageElement uiComponentImage = null;
        uiComponentImage = this.CreateChildCurtainElement<CurtainImageElement>("background", backgroundGameObject);
        uiComponentImage.Initialize(backGround);

        // Instaniate and initialize the first tutorial text element
        elemText = null;
        elemText = this.CreateChildCurtainElement<TutorialCurtainText>("text1", foregorundGameObject);
        // The size Vector2 converts implicitly to the Vector3 parameter. The text is centered at
        // offset (1, 1.5) with size (1, 1) and scale 0.15.
        elemText.Initialize("text1", new Vector3(1f, 1.5f),
                                 new Vector2(1f, 1f), TextAnchor.MiddleCenter, (Vector2)new Vector3(0.15f, 0.15f));
        base.Initialize();
    }

    /// <summary>
    /// Loads the black material; the result is null if the resource is missing or is not a
    /// Material.
    /// </summary>
    public Material ChooseBlackBackgroundMaterial()
    {
        Material material = null;
        string pathname;
        
        pathname    = "Materials/TutorialCurtainBlack";
        
        material    = Resources.Load(pathname) as Material;
        return material;
    }

    /// <summary>
    /// Delay between a hide request and the base hide. At 0, the first update with a positive
    /// deltaTime starts the hide; a deltaTime of 0 keeps waiting, because the check is strictly
    /// greater.
    /// </summary>
    float hideTransitionDuration = 0f;

    public override void RequestHide(float time)
    {
        // Ignored unless fully shown. The text is hidden at once with no fade, while the curtain
        // waits in DELAYING_HIDE_START before the base hide begins. The dwell timer is reset for
        // the next show.
        if (tutCurtainState == TutorialCurtainState.SHOWN)
        {
            elemText.Hide(0f);
            tutCurtainState = TutorialCurtainState.DELAYING_HIDE_START;
            hideTime = time;
            // The text's transition flag is marked complete right away, matching its zero-length
            // fade.
            elemText.IsTransitionCompleted = true;
            fTimeInShow = 0;
            
        }
    }

    public override void RequestShow(float time)
    {
        
        // Ignored unless fully hidden, so a show request during a running show or hide does
        // nothing. The base request is made on the next OnUpdate, not here.
        if (tutCurtainState == TutorialCurtainState.HIDDEN)
        {
            tutCurtainState = TutorialCurtainState.START_SHOW;
            showTime = time;
            fTimeToHide = 0;
        }
    }

    public override bool IsTransitionCompleted()
    {
        if (tutCurtainState == TutorialCurtainState.HIDDEN || tutCurtainState == TutorialCurtainState.SHOWN)
            return true;
        return false;
    }
    TutorialCurtainText elemText = null;
    /// <summary>
    /// Seconds the curtain stays in DELAY_SHOW_TRANSTION_COMPLETE after the base show finishes,
    /// before it reports SHOWN.
    /// </summary>
    float showTransitionDuration = 8.0f;
    private enum TutorialCurtainState
    {
        START_SHOW,
        START_HIDE,
        DELAYING_HIDE_START,
        DELAY_SHOW_TRANSTION_COMPLETE,
        SHOW_IN_PROGRESS,
        HIDE_IN_PROGRESS,
        HIDDEN,
        SHOWN
    }

    
    //Create a variable of the enum type 
    TutorialCurtainState tutCurtainState    = TutorialCurtainState.HIDDEN;
    
    float showTime = 0;
    float hideTime = 0;

    float fTimeInShow = 0;
    float fTimeToHide = 0;

    public override void OnUpdate(float deltaTime)
    {
        if (tutCurtainState != TutorialCurtainState.SHOWN || tutCurtainState != TutorialCurtainState.HIDDEN)
        {
            base.OnUpdate(deltaTime);
        }

        switch (tutCurtainState)
        {
            // The stored time is handed to the base here, and fTimeToHide is cleared so a later
            // hide delay starts from 0.
            case TutorialCurtainState.START_SHOW:
                base.RequestShow(showTime);
                tutCurtainState = TutorialCurtainState.SHOW_IN_PROGRESS;
                fTimeToHide = 0;
                break;
            // The text alpha is forced to 0 as the base hide begins.
            case TutorialCurtainState.START_HIDE:
                base.RequestHide(hideTime);
                elemText.SetAlpha(0);
                tutCurtainState = TutorialCurtainState.HIDE_IN_PROGRESS;
                break;

            case TutorialCurtainState.DELAYING_HIDE_START:
                fTimeToHide += deltaTime;
                if (fTimeToHide > hideTransitionDuration)
                    tutCurtainState = TutorialCurtainState.START_HIDE;
                break;

            case TutorialCurtainState.DELAY_SHOW_TRANSTION_COMPLETE:
                // With 8 s and updates of about 0.0167 s each, this takes roughly 480 updates
                // before SHOWN.
                fTimeInShow += deltaTime;
                if (fTimeInShow > showTransitionDuration)
                    tutCurtainState = TutorialCurtainState.SHOWN;
                break;
            case TutorialCurtainState.HIDDEN:
                break;
            case TutorialCurtainState.SHOWN:
                break;
            case TutorialCurtainState.SHOW_IN_PROGRESS:
                // Waits on the base curtain's own transition, not on this class's
                // IsTransitionCompleted override.
                if (base.IsTransitionCompleted())
                {
                    tutCurtainState = TutorialCurtainState.DELAY_SHOW_TRANSTION_COMPLETE;
                    fTimeInShow = 0;
                }
                break;
            case TutorialCurtainState.HIDE_IN_PROGRESS:
                if (base.IsTransitionCompleted())
                {
                    tutCurtainState = TutorialCurtainState.HIDDEN;
                    fTimeToHide = 0;
                }
                break;

            default:
                break;
        }
    }

}
