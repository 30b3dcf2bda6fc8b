/// <summary>
/// The debug toolbar's events, raised through SiEventManager.
/// </summary>
public class DebugToolbar
{
	public class Events
	{
		/// <summary>
		/// One press of the toolbar's plus or minus button.
		/// </summary>
		public enum EventPlusMinus
		{
			PLUS,
			MINUS
		}
	}
}
