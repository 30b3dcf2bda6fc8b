/// <summary>
/// What a paged search looks for. ToString gives the query part of the request, for example
/// "q=abc"; an empty string means there is nothing to search (see PageQuery.FilterString).
/// </summary>
public abstract class AbstractSearchPhrase<TPhrase>
	where TPhrase : AbstractSearchPhrase<TPhrase>
{
	public abstract override string ToString();
}
