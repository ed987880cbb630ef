/*
 * Data holders for search and replace: one search's options, a replace's count and outcome, and
 * event wrappers carrying those results.
 */
namespace galroBex.eDX
{
    public class ReplaceResult
    {
        public int Count = 0;
        public MatchResult MatchResult = MatchResult.None;
    }

    public class SearchArguments
    {
        /// <summary>
        /// The text or pattern to find; the flags below default to a case-insensitive, downward,
        /// literal search.
        /// </summary>
        public string Expression;
        public bool CaseSensitive = false;
        public bool WholeWords = false;
        public bool RegExp = false;
        public bool Up = false;
    }

    public class SearchCompleteEventArgs
    {
        public MatchResult Result;

        public SearchCompleteEventArgs(MatchResult Result)
        {
            this.Result = Result;
        }
    }

    public class ReplaceCompleteEventArgs
    {
        public ReplaceResult Result;

        public ReplaceCompleteEventArgs(ReplaceResult Result)
        {
            this.Result = Result;
        }
    }
}
