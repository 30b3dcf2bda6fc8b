/*
 * Records the URLs opened by the social invitations and shares, and checks the text composed from
 * their templates. It also covers a platform that cannot send text messages and a social
 * invitation made while not signed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SocialTests
{
	/// <summary>
	/// The prefix of the log line for each opened URL; only such lines are compared, with the
	/// prefix cut off and the rest unescaped.
	/// </summary>
	const string OpenUrl = "Application.OpenURL: ";

	[Fact]
	public void InvitationsAndSharesAreComposedFromTemplatesAndNotSignedInIsHandled()
	{
		GameRun.Start();
		RuntimePlatform platform = Application.platform;
		// Nullable so that a callback which never runs leaves null and fails the final check.
		bool? facebookSent = null;
		List<string> log;
		try
		{
			log = GameRun.Logged(() =>
			{
				Application.platform = RuntimePlatform.Android;
				Singleton.SocialManager.Invitations.SendSMSInvitation("CODE42");
				Singleton.SocialManager.Invitations.SendEmailInvitation("CODE42");
				Singleton.SocialManager.Sharing.SendWhatsAppShare("Come & see");
				// A device that sends no text messages drops the invitation.
				Application.platform = RuntimePlatform.WindowsPlayer;
				Singleton.SocialManager.Invitations.SendSMSInvitation("CODE42");
				Singleton.SocialManager.Invitations.SendFacebookInvitation(sent => facebookSent = sent);
			});
		}
		finally
		{
			Application.platform = platform;
		}

		// Only three URLs are expected, because the text-message invitation on the desktop
		// platform opened nothing; unescaping lets the expected text read as typed.
		Assert.Equal(new[]
		{
			"sms:?body=Build a castle, load your catapult and attack other castles. Get the game here: http://invite.game.example/sms1 and start building. Use my code for a bonus: CODE42",
			"mailto:?subject=Come and play with me&body=Join me in the siege!\n\nBuild a castle, load your catapult and attack other castles.\n\nGet the game here: http://invite.game.example/mail1 and start building.\n\nUse my code for a bonus: CODE42",
			"whatsapp://send?text=Come & see"
		}, log.Where(line => line.StartsWith(OpenUrl)).Select(line => Uri.UnescapeDataString(line.Substring(OpenUrl.Length))));
		Assert.False(facebookSent);
	}
}
