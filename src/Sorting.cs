/// <summary>
/// Enums that choose the sort direction and the field to sort by.
/// </summary>
public class Sorting
{
	public enum Order
	{
		ASCENDING,
		DESCENDING
	}
	public enum Type
	{
		PLAYS,
		COMMENTS,
		LIKES,
		NAME,
		DATE
	}
}
