/// <summary>
/// The server calls under the name some callers use: the same calls as Usefull.Request.
/// </summary>
public class ServerApi : Usefull.Request
{
}
