public partial class DataManager
{
	/// <summary>
	/// Invitation and share messages composed from the texts of an invite set, its link for the
	/// channel and the player's referral code. Parts whose text is empty are left out.
	/// </summary>
	public partial class SocialMessagesManager
	{
		public string ComposeSmsInviteMessage(InviteMessageContentSetEnum setId, string referalCode)
		{
			InviteMessageSet messageSet = GetInviteMessageSet(setId);
			if (messageSet == null)
			{
				return string.Empty;
			}

			return JoinParts(" ",
				messageSet.BlackText,
				messageSet.PreAppStore,
				GetInviteLink(setId, InviteTypeEnum.SMS_INVITE),
				messageSet.UnderAppStore,
				GetPromoCodeText(messageSet, referalCode));
		}

		public EmailDescription ComposeEmailInviteMessage(InviteMessageContentSetEnum setId, string referalCode)
		{
			InviteMessageSet messageSet = GetInviteMessageSet(setId);
			if (messageSet == null)
			{
				return new EmailDescription(string.Empty, string.Empty, string.Empty, false);
			}

			string body = JoinParts("\n\n",
				messageSet.BlueText,
				messageSet.BlackText,
				JoinParts(" ", messageSet.PreAppStore, GetInviteLink(setId, InviteTypeEnum.MAIL_INVITE), messageSet.UnderAppStore),
				GetPromoCodeText(messageSet, referalCode));

			// No recipient: the player picks whom to invite in the mail composer.
			return new EmailDescription(string.Empty, messageSet.Title, body, false);
		}

		public EmailDescription ComposeEmailShareMessage(string title, string shareMessage)
		{
			return new EmailDescription(string.Empty, title, shareMessage, false);
		}

		private string GetPromoCodeText(InviteMessageSet messageSet, string referalCode)
		{
			if (string.IsNullOrEmpty(referalCode))
			{
				return string.Empty;
			}
			return messageSet.PrePromoCodeText + referalCode + messageSet.PostPromoCodeText;
		}

		private static string JoinParts(string separator, params string[] parts)
		{
			System.Collections.Generic.List<string> usedParts = new System.Collections.Generic.List<string>();
			foreach (string part in parts)
			{
				if (!string.IsNullOrEmpty(part))
				{
					usedParts.Add(part);
				}
			}
			return string.Join(separator, usedParts.ToArray());
		}
	}
}
