/*
 * Immutable skip/take pair rendered as the paging part of a REST query string.
 */
using Cytefen.Restful.Shenanigans.Information.Query;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Operations
{
    public class RestQueryPagingToken
    {
        public readonly int Skip;
        public readonly int Take;

        public RestQueryPagingToken(int skip, int take)
        {
            Skip = skip;
            Take = take;
        }

        /// <summary>
        /// Asks for one extra row, so Skip 0, Take 100 becomes Take 101; receiving that extra row
        /// signals another page.
        /// </summary>
        public RestQueryPagingToken WithPlusOneTake()
        {
            return new(Skip, Take + 1);
        }

        public override string ToString()
        {
            return $"{RestFilterNames.Skip}={Skip}&{RestFilterNames.Take}={Take}";
        }
    }
}
