/*
 * Narrows a web's lists to user-created ones by dropping hidden lists and lists whose path ends in
 * a built-in URL ending. On top of that it keeps only document libraries, and then counts them.
 * Each method calls the one above it, so every call ends in exactly one GetListsAsync request.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Diagnostics;
using Cytefen.SharePoint.Abstractions.Model.Lists;
using Cytefen.SharePoint.Abstractions.Services.WebInformation;
using JetBrains.Annotations;
using System.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Web
{
    [PublicAPI]
    public static class ListsReaderExtensions
    {
        /// <summary>
        /// Matched case-insensitively against the end of a list's AbsolutePath. Because each ending
        /// has a trailing slash, a path like ".../sitepages/" is excluded, but ".../SitePages"
        /// without the slash is kept.
        /// </summary>
        [ItemNotNull, NotNull]
        private static IReadOnlyCollection<string> UrlEndingsThatAreBuiltInLists = new[]
        {
            /*  0 */ "/_catalogs/design/",
            /*  1 */ "/_catalogs/masterpage/",
            /*  2 */ "/SiteAssets/",
            /*  3 */ "/SitePages/",
            /*  4 */ "/_catalogs/wte/",
            /*  5 */ "/Lists/PublishedFeed/",
        };

        [Pure, NotNull, ItemNotNull]
        public static async Task<IReadOnlyCollection<IMinimalListInformation>> GetNonDefaultListsAsync(
            [NotNull] this IListsReader listsReader,
            [NotNull] string absoluteWebPath)
        {
            Guard.IsNotNull(listsReader, nameof(listsReader));

            var allHiddenVisibilityLists = await listsReader.GetListsAsync(absoluteWebPath)
                .ConfigureAwait(false);

            // A list survives only if it is not hidden and its path ends in none of the six
            // endings; the result is materialised into a list.
            return allHiddenVisibilityLists
                .Where(l => !l.Hidden)
                .Where(l => !UrlEndingsThatAreBuiltInLists.Any(badEnding =>
                    l.AbsolutePath.EndsWith(badEnding, System.StringComparison.OrdinalIgnoreCase)
                ))
                .ToList();
        }

        [Pure, NotNull, ItemNotNull]
        public static async Task<IReadOnlyCollection<IMinimalListInformation>> GetNonDefaultLibrariesAsync(
            [NotNull] this IListsReader listsReader,
            [NotNull] string absoluteWebPath)
        {
            var allNonDefaultLists = await listsReader.GetNonDefaultListsAsync(absoluteWebPath)
                .ConfigureAwait(false);

            // Filters the already-reduced set, so built-in libraries such as the site pages
            // library stay excluded even though they are document libraries.
            return allNonDefaultLists
                .Where(l => l.BaseType == ListBaseType.DocumentLibrary)
                .ToList();
        }

        public static async Task<int> GetNonDefaultLibrariesCountAsync(
            [NotNull] this IListsReader listsReader,
            [NotNull] string absoluteWebPath)
        {
            var all = await listsReader.GetNonDefaultLibrariesAsync(absoluteWebPath)
                .ConfigureAwait(false);

            // Returns zero when the web has no qualifying libraries.
            return all.Count();
        }
    }
}
