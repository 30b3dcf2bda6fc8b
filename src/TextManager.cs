using System.Collections.Generic;

/// <summary>
/// The game's texts, each found by its lockit id in a table read from Resources at start. Labels
/// also pass their own text through GetText, so an id missing from the table comes back unchanged.
/// </summary>
public class TextManager
{
	private const string LOCKIT_PATH = "XML/Lockit/lockit";

	/// <summary>
	/// Null until Initialize has read the table.
	/// </summary>
	public Dictionary<string, string> _lockitDict = null;

	public void Initialize()
	{
		Dictionary<string, string> lockitDict = new Dictionary<string, string>();
		Singleton.DataManager.LoadList(LOCKIT_PATH, lockitDict);
		_lockitDict = lockitDict;
	}

	public string GetText(string lockitId)
	{
		string text;
		if (_lockitDict != null && lockitId != null && _lockitDict.TryGetValue(lockitId, out text))
		{
			return text;
		}
		return lockitId;
	}
}
