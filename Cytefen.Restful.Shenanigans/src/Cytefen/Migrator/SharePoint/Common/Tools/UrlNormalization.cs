/*
 * Turns URLs into lowercase strings without a query or trailing slash, so that different spellings
 * of one address compare equal as dictionary keys. One method keeps only the host-relative path
 * and the other keeps the full URL.
 */
#nullable enable
using System;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Migrator.SharePoint.Common.Tools
{
    public static class UrlNormalization
    {
        /// <summary>
        /// Normalizes a given url, primarily used for within keys in e.g. dictionaries
        /// </summary>
        [NotNull]
        internal static string NormalizeRelativeUrlForKeyUsage([NotNull] string url)
        {
            if (url == null) throw new ArgumentNullException(nameof(url));

            var cytefenUrl = new CytefenUrl(url);
            // The query is removed before lowercasing and trimming, so a slash that stood just
            // before the query is trimmed as well.
            url = cytefenUrl.GetHostRelativeUrl().GetUrlWithoutQueryString().ToString().ToLowerInvariant().TrimEnd('/');
            return url;
        }

        [NotNull]
        internal static string NormalizeAbsoluteUrlForKeyUsage([NotNull] string url)
        {
            if (url == null) throw new ArgumentNullException(nameof(url));

            var cytefenUrl = new CytefenUrl(url);
            url = cytefenUrl.GetUrlWithoutQueryString().ToString().ToLowerInvariant().TrimEnd('/');
            return url;
        }

    }
}
