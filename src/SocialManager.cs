/*
 * Holds the game's social entry points: Facebook and Twitter implementations, constructed as the
 * Android variants with no platform check, plus SharingManager and InvitationsManager helpers. The
 * helpers build message text through Singleton.DataViewer.SocialMessages. They hand it to WhatsApp
 * by URL, to the SMS or mail composer of Singleton.ExternalUtillsManager.Implementation, or, for
 * Facebook invites, to FacebookImplementation.SendAppRequest. Initialize sets up both networks and
 * registers Twitter events, and the finalizer unregisters them.
 */
using System;
using UnityEngine;

public class SocialManager
{
	//Fields
	
	private Social_Facebook_Interface	_facebookImplementation;
	
	private Social_Twitter_Interface 	_twitterImplementation;

	private SharingManager _sharing;
	private InvitationsManager _invitations;

	#region properties
	public Social_Facebook_Interface FacebookImplementation
	{
		get { return _facebookImplementation; }
	}

	public Social_Twitter_Interface TwitterImplementation
	{
		get { return _twitterImplementation; }
	}

	public SharingManager Sharing
	{
		get { return _sharing; }
	}

	public InvitationsManager Invitations
	{
		get { return _invitations; }
	}
	#endregion

	//Constructor
	public SocialManager()
	{
		_invitations = new InvitationsManager();
		_sharing = new SharingManager();
	
		_facebookImplementation = new Social_Facebook_Android();
		_twitterImplementation  = new Social_Twitter_Android();
	}
	
	/// <summary>
	/// Runs when the garbage collector finalizes this object, at no fixed time and on the finalizer
	/// thread.
	/// </summary>
	~SocialManager()
	{
		TwitterImplementation.UnregisterEvents();
	}
	
	//public functions
	//instance
	public void Initialize() 
	{
		// Init of this manager is called by Singleton.Initialize
		FacebookImplementation.Initialize();
		
		TwitterImplementation.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
		TwitterImplementation.RegisterEvents();
	}

	//SharingManager
	//--------------

	public class SharingManager
	{
		public SharingManager()
		{
		}
		public void SendWhatsAppShare(string shareMessage)
		{
			// EscapeURL turns spaces into '+' and an original '+' into %2B, so replacing the
			// remaining '+' yields %20. Example: "hi there" becomes hi+there, then hi%20there.
			Application.OpenURL("whatsapp://send?text=" + WWW.EscapeURL(shareMessage).Replace("+","%20"));

		}

		public void SendSMSShare(string shareMessage)
		{
			// Without SMS support the call returns silently; no composer opens and the caller is
			// not told.
			if(!Singleton.ExternalUtillsManager.Implementation.isSMSAvailable())
			{
				return;
			}
			
			Singleton.ExternalUtillsManager.Implementation.showSMSComposer(shareMessage);
		}
		public void SendEmailShare(string title,string shareMessage)
		{
			DataManager.EmailDescription emailDescription = 
				Singleton.DataViewer.SocialMessages.ComposeEmailShareMessage(title,shareMessage);
			Singleton.ExternalUtillsManager.Implementation.showMailComposer(emailDescription);
		}
	}

	//InvitationsManager
	//-------------------
	


	public class InvitationsManager
	{
		public InvitationsManager()
		{
		}

		public void SendWhatsAppInvitation(string referalCode)
		{
			// Every invitation channel uses template MSG01.
			InviteMessageContentSetEnum templateId = InviteMessageContentSetEnum.MSG01;
			// WhatsApp reuses the SMS invite text, then escapes it the same way as
			// SendWhatsAppShare.
			string inviteWhatsAppMessage 
				= Singleton.DataViewer.SocialMessages.ComposeSmsInviteMessage(templateId,referalCode);
			
			Application.OpenURL("whatsapp://send?text=" 
			                    + WWW.EscapeURL(inviteWhatsAppMessage).Replace("+","%20"));
			
		}
		
		
		public void SendSMSInvitation(string referalCode)
		{
			if(!Singleton.ExternalUtillsManager.Implementation.isSMSAvailable())
			{
				return;
			}

			InviteMessageContentSetEnum templateId = InviteMessageContentSetEnum.MSG01;
			string inviteSmsMessage 
				= Singleton.DataViewer.SocialMessages.ComposeSmsInviteMessage(templateId,referalCode);
			
			Singleton.ExternalUtillsManager.Implementation.showSMSComposer(inviteSmsMessage);
		}
		
		public void SendEmailInvitation(string referalCode)
		{
			InviteMessageContentSetEnum templateId = InviteMessageContentSetEnum.MSG01;

			DataManager.EmailDescription emailDescription 
				= Singleton.DataViewer.SocialMessages.ComposeEmailInviteMessage(templateId,referalCode);
			
			Singleton.ExternalUtillsManager.Implementation.showMailComposer(emailDescription);
		}

		public void SendFacebookInvitation(System.Action<bool> onFinished = null)
		{
			InviteMessageContentSetEnum templateId = InviteMessageContentSetEnum.MSG01;
			// onFinished, null by default, is forwarded unchanged to the Facebook implementation.
			Singleton.SocialManager.FacebookImplementation.SendAppRequest(templateId,onFinished);
		}
		
		private string GetBAIdFortemplateID(InviteMessageContentSetEnum templateId)
		{
			return "A";
		}

	}
}
