/*
 * Declares pure string transforms for site, web and list context URLs, which take and return
 * non-null strings, plus registration of context URL information at each of those levels.
 */
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.ContextInformation
{
    [PublicAPI]
    public interface IContextUrlReducer
    {
        [Pure]
        [NotNull]
        string ReduceSiteContextUrl([NotNull] string contextUrl);

        [Pure]
        [NotNull]
        string ReduceWebContextUrl([NotNull] string contextUrl);
        
        [Pure]
        [NotNull]
        string ReduceListContextUrl([NotNull] string contextUrl);

        void RegisterContextInfo([NotNull] IContextSiteUrlInformation siteUrlInfo);

        void RegisterContextInfo([NotNull] IContextSiteAndWebUrlInformation webUrlInfo);

        /// <summary>
        /// For a list-level argument, overload resolution picks this overload over the two narrower
        /// ones that it also matches.
        /// </summary>
        void RegisterContextInfo([NotNull] IContextSiteAndWebAndListUrlInformation listUrlInfo);
    }
}
