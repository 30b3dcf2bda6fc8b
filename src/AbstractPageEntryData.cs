/// <summary>
/// Marks the data of one entry on a page of search results.
/// </summary>
public interface AbstractPageEntryData<TData>
	where TData : class, AbstractPageEntryData<TData>
{
}
