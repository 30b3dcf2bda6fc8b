/// <summary>
/// The invitation texts: each set has its own title, texts and links (SocialMessagesManager).
/// </summary>
public enum InviteMessageContentSetEnum
{
	MSG01
}
