/*
 * Contract for a search backend: callers request one page of results for a query, and can stop or
 * check a running search.
 */
using System;

public abstract class AbstractSearchStrategy<TPhrase, TData, TPageData>
	where TPhrase : AbstractSearchPhrase<TPhrase>
	where TData : class, AbstractPageEntryData<TData>
	where TPageData : AbstractResultsPage<TData>
{
	public abstract void RequestResults(PageQuery<TPhrase> query, Action<PageQuery<TPhrase>, bool, TPageData> onExtenralFinished);

	public abstract void StopSearch();

	public abstract bool IsSearchRunning();
}
