using UnityEngine;

/// <summary>
/// A message with a title and a text, answered with yes or no, or closed with OK. Every answer,
/// including closing the popup, is reported once through OnYesNoChoosen; the listeners remove
/// themselves there.
/// </summary>
public class MessagePopup : BasePopup
{
	#region Definitions

	/// <summary>
	/// MESSAGE_CUSTOM shows the title and text given in the params; every other message takes its
	/// texts from the text keys "&lt;name&gt;_TITLE" and "&lt;name&gt;_MESSAGE".
	/// </summary>
	public enum EMenuMassage
	{
		MESSAGE_CUSTOM,
		MESSAGE_SEND_EMAIL_TO_SUPPORT,
		MESSAGE_IN_APP_PURCHASE_FAILED,
		MESSAGE_STORE_AUTORIZE_ERROR,
		MESSAGE_STORE_AUTORIZE_ERROR_LOCAL,
		MESSAGE_STORE_AUTORIZE_ERROR_TRANSACTION,
		MESSAGE_STORE_AUTORIZE_ERROR_RECEIPT,
		MESSAGE_RETRY_INAPP_PURCHASE_QUESTION
	}

	/// <summary>
	/// __MESSAGE_TYPE_COUNT lets the message pick its own type: the support mail and the purchase
	/// retry are questions, the rest are information.
	/// </summary>
	public enum EMessegeType
	{
		MESSAGE_INFO,
		MESSAGE_QUESTION,
		__MESSAGE_TYPE_COUNT
	}

	public class MessageParams : PopupParams
	{
		public EMenuMassage eMessage;
		public EMessegeType eMessageType;
		public string sTitle;
		public string sMessage;

		public MessageParams(EMenuMassage message, EMessegeType messageType, string title, string text, float fadeTime = 0.2f) : base(fadeTime)
		{
			eMessage = message;
			eMessageType = messageType;
			sTitle = title;
			sMessage = text;
		}
	}

	public delegate void YesNoChoosen(bool bResult);

	/// <summary>
	/// Starts with an empty handler, so raising it needs no null check.
	/// </summary>
	public event YesNoChoosen OnYesNoChoosen = delegate { };

	#endregion

	#region Inspector
	public TextFieldExtension titleLabel;
	public TextFieldExtension messageLabel;
	public GameObject questionButtons;		// holds "buttonYes" and "buttonNo"
	public GameObject infoButtons;			// holds "buttonOK"
	#endregion

	private bool _bAnswered = true;

	public override void ShowWindow(PopupParams showParams)
	{
		base.ShowWindow(showParams);
		MessageParams messageParams = (MessageParams)showParams;
		ShowWindowInternal(messageParams.eMessage, messageParams.eMessageType, messageParams.sTitle, messageParams.sMessage, messageParams.fFadingTime);
	}

	protected void ShowWindowInternal(EMenuMassage message, EMessegeType messageType, string title, string text, float fFadeTime)
	{
		base.ShowWindowInternal(fFadeTime);

		_bAnswered = false;

		if (messageType == EMessegeType.__MESSAGE_TYPE_COUNT)
		{
			messageType = GetMessageType(message);
		}

		if (message == EMenuMassage.MESSAGE_CUSTOM)
		{
			titleLabel.SetTextOnLabel(title, false);
			messageLabel.SetTextOnLabel(text, false);
		}
		else
		{
			titleLabel.SetTextOnLabel(message.ToString() + "_TITLE", true);
			messageLabel.SetTextOnLabel(message.ToString() + "_MESSAGE", true);
		}

		bool bQuestion = messageType == EMessegeType.MESSAGE_QUESTION;
		questionButtons.GetComponent<BaseControl>().Activate(bQuestion);
		infoButtons.GetComponent<BaseControl>().Activate(!bQuestion);
	}

	private static EMessegeType GetMessageType(EMenuMassage message)
	{
		switch (message)
		{
			case EMenuMassage.MESSAGE_SEND_EMAIL_TO_SUPPORT:
			case EMenuMassage.MESSAGE_RETRY_INAPP_PURCHASE_QUESTION:
				return EMessegeType.MESSAGE_QUESTION;
			default:
				return EMessegeType.MESSAGE_INFO;
		}
	}

	protected override void OnWindowButtonClick(GameObject button)
	{
		base.OnWindowButtonClick(button);

		switch (button.name)
		{
			case "buttonYes":
			case "buttonOK":
				Answer(true);
				break;
			case "buttonNo":
				Answer(false);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Closing with the close button or a tap outside counts as no.
	/// </summary>
	protected override void OnUserClosePopup()
	{
		base.OnUserClosePopup();
		Answer(false);
	}

	/// <summary>
	/// The popup hides before the listeners hear the answer, so a popup they open in reply is not
	/// queued behind this one.
	/// </summary>
	private void Answer(bool bResult)
	{
		if (_bAnswered)
		{
			return;
		}
		_bAnswered = true;
		if (IsShowOrShowInProgress())
		{
			Hide(0.2f);
		}
		OnYesNoChoosen(bResult);
	}
}
