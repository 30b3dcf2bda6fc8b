/// <summary>
/// Service slot for gravity. Physics keeps the engine's own gravity, and no file asks this service
/// for anything.
/// </summary>
public class GravityManager
{
}
