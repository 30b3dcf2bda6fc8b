/// <summary>
/// The channels an invitation is sent through, each with its own links.
/// </summary>
public enum InviteTypeEnum
{
	MAIL_INVITE,
	SMS_INVITE
}
