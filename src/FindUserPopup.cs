/*
 * Lets the player type a user name and starts a battle search for it. Clicking enterUserName opens
 * keyboard editing on its editLabel child and subscribes OnEnterUserNameComplete, which
 * unsubscribes itself when it runs; OnDestroy also unsubscribes while the Singleton is still
 * valid. A changed name is posted with PostStartBattle, whose results go to BattleUserLogic, and
 * then this popup hides and the search curtain is shown.
 */
using UnityEngine;
using static Usefull;

public class FindUserPopup : BasePopup
{
    #region FindUserPopup Constants
    private static ServerRequestComplete RequestCompleteDelegate = null;
    private static ServerRequestError RequestErrorDelegate = null;
    #endregion

    public class FindUserParams : BasePopup.PopupParams
    {
        public FindUserParams(float fadeTime = 0.2f) : base(fadeTime) { }
    }

    #region Inspector
    public GameObject enterUserName;
    #endregion

    #region MonoBehaviour
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        // Only unsubscribes while the Singleton is valid, because the keyboard is reached through
        // it.
        if (Singleton.IsValid)
            Singleton.InputHandler.Keyboard.GetImplementation().OnEditComplete -= OnEnterUserNameComplete;

        base.OnDestroy();
    }
    #endregion

    #region Builder
    public override void ShowWindow(PopupParams showParams)
    {
        base.ShowWindow(showParams);
        ShowWindowInternal((showParams as FindUserParams).fFadingTime);
    }

    protected override void ShowWindowInternal(float fFadeTime)
    {
        base.ShowWindowInternal(fFadeTime);
        // The name field is emptied each time the popup is shown, so an earlier entry does not
        // carry over.
        enterUserName.GetComponent<BaseButton>().GetChildByName("editLabel").GetComponent<TextFieldExtension>().SetTextOnLabel(string.Empty, false);
    }
    #endregion

    #region GUI
    protected override void OnWindowButtonClick(GameObject button)
    {
        base.OnWindowButtonClick(button);
        switch (button.name)
        {
            case ("buttonFind"):
                // Only ends the current keyboard edit; the search request itself is sent from the
                // edit-complete handler.
                Singleton.InputHandler.Keyboard.ForceEndEditText();
                break;
            case ("enterUserName"):
                Singleton.InputHandler.Keyboard.EditText(button.GetComponent<BaseButton>().GetChildByName("editLabel").GetComponent<TextFieldExtension>(), true, false);
                // Subscribes once per click, after editing starts; the handler removes one
                // subscription when editing completes.
                Singleton.InputHandler.Keyboard.GetImplementation().OnEditComplete += OnEnterUserNameComplete;
                break;
            default:
                break;
        }
    }
    #endregion

    private void HideInternal()
    {
        Hide(0.2f);
    }

    #region Keyboard input
    private void OnEnterUserNameComplete(IKeyboard.EditLabelResult sEditResult)
    {
        // Unchanged input sends nothing and leaves the popup open; it only drops the subscription
        // below.
        if (sEditResult.bChanged)
        {
            // Send the user name to the server
            Debug.Log("User Name = " + sEditResult.sLabelText);
            // The typed name is the first argument and the second is left empty; success and error
            // both go to BattleUserLogic.
            Request.PostStartBattle
                (
                     sEditResult.sLabelText
                   , string.Empty
                   , BattleUserLogic.OnBattleUserDataComplete
                   , BattleUserLogic.OnBattleUserDataError
                );
            ShortCalls.HidePopup(PopupManager.EPopupType.FIND_USER_POPUP, 0.2f);
            ShortCalls.ShowCurtain(BlockCurtain.ECurtainType.CURTAIN_SEARCH_BATTLE);
        }

        // Runs for changed and unchanged results alike, so this edit's subscription does not fire
        // again.
        Singleton.InputHandler.Keyboard.GetImplementation().OnEditComplete -= OnEnterUserNameComplete;
    }
    #endregion
}
