/*
 * Describes one paged search request and lazily builds, then caches, its query string from the
 * phrase, page size, page number and timestamp.
 */
using System;
using System.Text;
using UnityEngine;

public class PageQuery<TPhrase>
	where TPhrase : AbstractSearchPhrase<TPhrase>
{
	public TPhrase searchPhrase { get; private set; }

	public int PerPage { get; private set; }

	public int ShowPage { get; private set; }

	public DateTime TimeStamp { get; private set; }

	private string _filterString = string.Empty;

	public PageQuery(TPhrase phrase, DateTime timestamp, int resultsPerPage, int getPage)
	{
		searchPhrase = phrase;
		PerPage = resultsPerPage;
		ShowPage = getPage;
		TimeStamp = timestamp;
	}

	public string FilterString
	{
		get
		{
			// The cache only counts as filled when it is non-empty, so a phrase that renders empty
			// is recomputed on every read.
			if (String.IsNullOrEmpty(_filterString))
			{
				_filterString = searchPhrase.ToString();
				if (String.IsNullOrEmpty(_filterString)) return String.Empty;

				StringBuilder sb = new StringBuilder(searchPhrase.ToString());
				sb.Append("&per_page=");
				sb.Append(PerPage);
				sb.Append("&page=");
				sb.Append(ShowPage);
				// The timestamp parameter is added only for UTC values; a Local or Unspecified
				// timestamp gives a string without it.
				if (TimeStamp.Kind == DateTimeKind.Utc)
				{
					sb.Append("&qts=");
					sb.Append(Usefull.Time.GetNixTimestampFromUTCTime(TimeStamp));
				}

				_filterString = sb.ToString();
			}

			return _filterString;
		}
	}
}
