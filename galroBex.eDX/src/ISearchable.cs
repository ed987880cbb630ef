namespace galroBex.eDX
{
	/// <summary>
	/// Result of a search or replace.
	/// </summary>
	public enum MatchResult
	{
		None,
		MatchFound,
		NoMatchFound,
		ReachedStartOfSearch,
		StartReached = ReachedStartOfSearch,
		MatchesReplaced,
		MatchFoundRoFS,
		MatchReplacedStartReached = MatchFoundRoFS,
	}

	public delegate void SearchCompleteEventHandler(object sender, SearchCompleteEventArgs e);
	public delegate void ReplaceCompleteEventHandler(object sender, ReplaceCompleteEventArgs e);

	/// <summary>
	/// A control that FindDialog can search. The context object carries the search position
	/// between calls; a null context starts a new search.
	/// </summary>
	public interface ISearchable
	{
		bool CanSearch { get; }
		bool CanSearchUp { get; }
		bool SupportsCaseInsensitive { get; }
		bool SupportsWholeWord { get; }
		bool SupportsRegex { get; }
		MatchResult SearchAndSelect(ref object Context, SearchArguments Args);
		void SearchAndMark(SearchArguments Args);
		MatchResult SearchAndSelectNext();
	}

	/// <summary>
	/// A control in which FindDialog can replace.
	/// </summary>
	public interface IReplaceable
	{
		bool CanReplace { get; }
		bool CanReplaceAll { get; }
		ReplaceResult ReplaceSearchAndSelect(ref object Context, SearchArguments Args, string Replacement);
		ReplaceResult ReplaceAll(SearchArguments Args, string Replacement);
	}
}
