using System;

/// <summary>
/// What the game asks of a Facebook connection (see SocialManager).
/// </summary>
public interface Social_Facebook_Interface
{
	void Initialize();

	/// <summary>
	/// Sends an app invitation built from the given message set; onFinished gets true once the
	/// request has gone out.
	/// </summary>
	void SendAppRequest(InviteMessageContentSetEnum templateId, Action<bool> onFinished);
}
