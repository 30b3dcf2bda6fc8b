/// <summary>
/// The kind of content a ContentKey names. NONE is the kind of ContentKey.Empty.
/// </summary>
public enum CreationType
{
	NONE
}
