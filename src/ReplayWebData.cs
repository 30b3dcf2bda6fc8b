using System;

/// <summary>
/// Body of the replay upload: the fight it belongs to and the recorded replay bytes as Base64.
/// </summary>
[Serializable]
public class ReplayWebData
{
	public string fightHistory = string.Empty;

	public string replay = string.Empty;

	public ReplayWebData(string fightHistoryId, byte[] replayBytes)
	{
		fightHistory = fightHistoryId;
		replay = Convert.ToBase64String(replayBytes);
	}
}
