using System;
using Cytefen.UrlUtilities;

namespace Cytefen.LocationData.SharePoint.Tools
{
    /// <summary>
    /// URL helpers for SharePoint locations: the authority ("https://host") of an absolute URL, the
    /// server-relative rest of it, and the two put back together.
    /// </summary>
    internal static class UrlHelperMethods
    {
        /// <summary>
        /// Scheme, host and port without a trailing slash, e.g. "https://host/sites/a" gives
        /// "https://host".
        /// </summary>
        public static string GetAuthority(this string url) => UrlTools.GetHostUrl(url);

        /// <summary>
        /// The URL without its authority, e.g. "https://host/sites/a" gives "/sites/a" and
        /// "https://host" gives "". A relative URL is returned unchanged.
        /// </summary>
        public static string TrimAuthority(string url)
        {
            if (!url.IsAbsoluteUrl())
                return url;

            return url.Substring(GetAuthority(url).Length);
        }

        /// <summary>
        /// Puts a server-relative URL on the authority of baseUrl; an absolute url is returned as
        /// it is, and an empty one gives the authority alone.
        /// </summary>
        public static string CombineUrl(string baseUrl, string url)
        {
            if (!string.IsNullOrEmpty(url) && url.IsAbsoluteUrl())
                return url;

            var authority = GetAuthority(baseUrl);
            if (string.IsNullOrWhiteSpace(url))
                return authority;

            return authority + "/" + url.TrimStart('/');
        }

        public static bool IsAbsoluteUrl(this string url) => UrlTools.IsAbsolute(url);

        /// <summary>
        /// The unescaped server-relative path, as SharePoint stores it in FileRef, e.g.
        /// "https://host/sites/a/My%20Docs" gives "/sites/a/My Docs".
        /// </summary>
        public static string GetLocalPath(this string url)
        {
            if (url.IsAbsoluteUrl())
                return new Uri(url).LocalPath;

            return Uri.UnescapeDataString(url);
        }
    }
}
