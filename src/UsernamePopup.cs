/*
 * Collects the player's display name in a popup. The createUserName button opens keyboard editing
 * and attaches a one-shot completion handler that stores the edited text in _sUsername. The
 * buttonStart button runs ordered validation checks, shows and logs the first failure, and
 * otherwise posts the name to the server behind a wait curtain. On success the name is written to
 * the profile and the popup is hidden; on a profanity error the server-supplied message is shown.
 * _sUsername is shared across these steps and reset on every show.
 */
using System.Text.RegularExpressions;

public class UsernamePopup: BasePopup
{
    public UnityEngine.GameObject	buttonStart;
    public UnityEngine.GameObject	enterYourName;
    public UnityEngine.GameObject	messageText;
	
    /// <summary>
    /// Holds the name from the last changed edit. It is reset to empty on each show and sent to the
    /// server and the profile once validation passes.
    /// </summary>
    private string					_sUsername = string.Empty;
    
    public class UsernamePopupParams : BasePopup.PopupParams
    {
        /// <summary>
        /// The default fade of 0.2 s goes to the base params, and ShowWindow reads it back as
        /// fFadingTime.
        /// </summary>
        public UsernamePopupParams(float fadeTime = 0.2f) : base(fadeTime)
        {
	
        }
    }
		
    //--------------------------------------------------------------------------------------
    //-------------------------------------------------------------------------------------- 

    protected override void Awake()
    {
        base.Awake();
        // Cleared after the base Awake; this popup is closed through HidePopup in
        // OnPostDisplayNameComplete.
        _bEnableSelfHiding = false;
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    
    public override void ShowWindow(PopupParams showParams)
    {
        base.ShowWindow(showParams);
        // Casts showParams to UsernamePopupParams, so passing any other PopupParams type throws
        // InvalidCastException.
        ShowWindowInternal(((UsernamePopupParams)showParams).fFadingTime);
    }
    
    /////////////////////////////////////////////////////////////////////////////////////////

    protected override void ShowWindowInternal(float fadingTime)
    {
        base.ShowWindowInternal(fadingTime);  
        // Clears the stored name, the edit label and the message, so a reopened popup starts
        // empty.
        _sUsername = string.Empty;
        
        messageText.GetComponent<BaseControl>().Activate(false);
        enterYourName.GetComponent<BaseButton>().GetChildByName("editLabel").GetComponent<TextFieldExtension>().SetTextOnLabel(string.Empty, false ,false, false, false);
        
        Singleton.BIManager.LogEvent(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_USERNAME_SHOW);
    }
    
    /////////////////////////////////////////////////////////////////////////////////////////

    void OnEditCreateUserNameComplete(IKeyboard.EditLabelResult sEditResult)
    {
        // An unchanged edit keeps the previous name. The handler removes itself on every
        // completion, so each createUserName click leaves exactly one subscription at a time.
        if(sEditResult.bChanged == true)
        {
            _sUsername = sEditResult.sLabelText;
            Singleton.BIManager.LogEvent(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_USERNAME_ENTERED);
            DebugUtils.Log("CreateUserNameComplete = |" + sEditResult.sLabelText + "|");
        }
        Singleton.InputHandler.Keyboard.GetImplementation().OnEditComplete -= OnEditCreateUserNameComplete;
    }
    
    /////////////////////////////////////////////////////////////////////////////////////////
    private void HandleStartButtonClick()
    {
        // The checks run in order, and only the first failure is shown and logged with its reason
        // key. For example, a 40-character name containing a space gets the spaces message, not
        // the too-long one.
        if(_sUsername.Length == 0)
        {
            messageText.GetComponent<BaseControl>().Activate(true);
            messageText.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGE_LOGIN_EMPTY_FIELD"), true, false, false, false);
            Singleton.BIManager.LogEvent(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_USERNAME_REJECTED, "REASON", "MESSAGE_LOGIN_EMPTY_FIELD");
        }
        else if(System.Char.IsDigit(_sUsername[0]))
        {
            messageText.GetComponent<BaseControl>().Activate(true);
            messageText.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGE_LOGIN_STARTS_WITH_NON_LETTER"), true, false, false, false);
            Singleton.BIManager.LogEvent(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_USERNAME_REJECTED, "REASON", "MESSAGE_LOGIN_STARTS_WITH_NON_LETTER");
        }
        else if(_sUsername.Length < 3)
        {
            // Only a leading digit was rejected above; a leading underscore or dot passes, so
            // "_abc" clears every check.
            messageText.GetComponent<BaseControl>().Activate(true);
            messageText.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGE_LOGIN_TO_SHORT"), true, false, false, false);
            Singleton.BIManager.LogEvent(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_USERNAME_REJECTED, "REASON", "MESSAGE_LOGIN_TO_SHORT");
        }
        else if(_sUsername.Contains(" "))
        {
            messageText.GetComponent<BaseControl>().Activate(true);
            messageText.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGE_LOGIN_CONTAINS_SPACES"), true, false, false, false);
            Singleton.BIManager.LogEvent(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_USERNAME_REJECTED, "REASON", "MESSAGE_LOGIN_CONTAINS_SPACES");
        }
		else if(!(System.Char.IsLetterOrDigit(_sUsername[1]) ||_sUsername[1] == '_'))
        {
			// Index 1 is always in range here because names shorter than three characters were
			// rejected above. "a-bc" fails at this check, while "ab-c" fails later at the pattern
			// check.
			messageText.GetComponent<BaseControl>().Activate(true);
			messageText.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGE_LOGIN_SECOND_CHARACTER_MUST_BE_DIGIT_CHAR_OR_UNDERSCORE"), true, false, false, false);
			Singleton.BIManager.LogEvent(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_USERNAME_REJECTED, "REASON", "MESSAGE_LOGIN_SECOND_CHARACTER_MUST_BE_DIGIT_CHAR_OR_UNDERSCORE");
        }
		else if(_sUsername.Contains(".."))
        {
            messageText.GetComponent<BaseControl>().Activate(true);
            messageText.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGE_LOGIN_TWO_DOTS_NEXT_TO_EACH_OTHER"), true, false, false, false);
            Singleton.BIManager.LogEvent(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_USERNAME_REJECTED, "REASON", "MESSAGE_LOGIN_TWO_DOTS_NEXT_TO_EACH_OTHER");
        }
		else if (!Regex.IsMatch(_sUsername, "^[\\p{Ll}\\p{Lu}\\p{Lt}\\p{Lo}\\p{Nd}\\p{Lm}_.]*$"))
        {
            // The pattern accepts only letters in the listed Unicode categories, decimal digits,
            // underscore and dot.
            messageText.GetComponent<BaseControl>().Activate(true);
            messageText.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGE_LOGIN_MAY_CONTAIN_LETTERS_AND_NUMBERS_ONLY"), true, false, false, false);
            Singleton.BIManager.LogEvent(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_USERNAME_REJECTED, "REASON", "MESSAGE_LOGIN_MAY_CONTAIN_LETTERS_AND_NUMBERS_ONLY");
        }
        else if(_sUsername.Length > 32)
        {
            messageText.GetComponent<BaseControl>().Activate(true);
            messageText.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGE_USERNAME_TOO_LONG"), true, false, false, false);
            Singleton.BIManager.LogEvent(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_USERNAME_REJECTED, "REASON", "MESSAGE_USERNAME_TOO_LONG");
        }
        else
        {
            // Every check passed: the name is posted, and the wait curtain stays up until one of
            // the two callbacks hides it.
            Usefull.Request.PostDisplayName(_sUsername, OnPostDisplayNameComplete, OnPostDisplayNameError);
            Usefull.ShortCalls.ShowCurtain(BlockCurtain.ECurtainType.WAIT_FOR_PROFANITY_CHECK);
        }
    }

    private void OnPostDisplayNameComplete(ServerRequest request)
    {
        // The name is written to the profile only after the server accepts it.
        Singleton.DataManager.ProfileManager.Writer.SetDisplayNameData(_sUsername);
        Singleton.BIManager.LogEvent(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_USERNAME_ACCEPTED);
        Usefull.ShortCalls.HidePopup(PopupManager.EPopupType.USERNAME_POPUP, 0.2f);
        Usefull.ShortCalls.HideCurtain(BlockCurtain.ECurtainType.WAIT_FOR_PROFANITY_CHECK);
    }

    private void OnPostDisplayNameError(ErrorDataJSON error)
    {
        ErrorDataJSON.ErrorType type = error.GetGeneralType();
        if(type == ErrorDataJSON.ErrorType.PROFANITY_CHECK)
        {
            messageText.GetComponent<BaseControl>().Activate(true);
            Singleton.BIManager.LogEvent(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_USERNAME_REJECTED, "REASON", "PROFANITY_CHECK");
            // The message text comes from the lockit key carried in the server error.
            messageText.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText(error.error.data.lockit), true, false, false, false);
        }
        else
        {
            // Other error types are only logged, and the popup stays open without a message.
            DebugUtils.LogError("Error on PostDisplayName need to resolve: "+ type);
        }
        // The curtain is hidden on both error paths so input is not left blocked.
        Usefull.ShortCalls.HideCurtain(BlockCurtain.ECurtainType.WAIT_FOR_PROFANITY_CHECK);
    }

    protected override void OnWindowButtonClick(UnityEngine.GameObject button)
    {
        base.OnWindowButtonClick(button);
        
        // Clicks are ignored unless this popup is the current one.
        if(this != Singleton.GuiManager.Popups.currentPopup)
            return;
        
        // Any edit in progress is ended before the click is handled.
        Singleton.InputHandler.Keyboard.ForceEndEditText();
        
        switch(button.name)
        {
            case "buttonStart":
            {
				HandleStartButtonClick();
                break;
            }
                
            case "createUserName":
                messageText.GetComponent<BaseControl>().Activate(false);
                Singleton.InputHandler.Keyboard.EditText(button.GetComponent<BaseButton>().GetChildByName("editLabel").GetComponent<TextFieldExtension>(), true ,false, true, false, false);
                // The handler is attached after the edit starts, and OnEditCreateUserNameComplete
                // detaches it again.
                Singleton.InputHandler.Keyboard.GetImplementation().OnEditComplete += OnEditCreateUserNameComplete;
                break;
        }
    }
}
