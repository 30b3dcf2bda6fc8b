/// <summary>
/// One page of search results, as a search strategy hands it to its caller; each kind of search
/// adds its own entries.
/// </summary>
public abstract class AbstractResultsPage<TData>
	where TData : class, AbstractPageEntryData<TData>
{
}
