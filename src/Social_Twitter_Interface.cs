/// <summary>
/// What the game asks of a Twitter connection (see SocialManager).
/// </summary>
public interface Social_Twitter_Interface
{
	void init(string consumerKey, string consumerSecret);

	void RegisterEvents();

	void UnregisterEvents();
}
