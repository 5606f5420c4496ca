/*
 * Static string-level URL helpers. Most of them parse their input into a CytefenUrl, rebuild or
 * compare it there, and return text through its implicit string conversion; GetHostUrl, the slash
 * helpers and CombineUrls work on the string alone. CombineUrls is also what CytefenUrl.ToString
 * uses to join its parts. Most methods reject null or blank arguments up front with
 * CommunityToolkit Guard or ArgumentNullException.
 */
using CommunityToolkit.Diagnostics;
using Cytefen.UrlUtilities.Exceptions;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Exception = System.Exception;

namespace Cytefen.UrlUtilities
{
    [PublicAPI]
    public static class UrlTools
    {
        /// <summary>
        /// Base that CreateEnsuredAbsoluteLowerCaseUri resolves relative input against, so its
        /// results are absolute.
        /// </summary>
        [NotNull]
        private static readonly Uri FakeHostUri = new Uri("https://fakehost.no", UriKind.Absolute);

        [NotNull, ItemNotNull]
        public static IReadOnlyList<string> CreateParentFolderUrlList([NotNull] string url)
        {
            Guard.IsNotNullOrWhiteSpace(url, nameof(url));

            var result = new List<string> { url };

            var trimmedParent = TrimFileOrLastFolderInternal(url);
            while (trimmedParent.isValid)
            {
                var trimmed = trimmedParent.trimmed;
                result.Add(trimmed);
                trimmedParent = TrimFileOrLastFolderInternal(trimmed);
            }

            return result;
        }

        /// <summary>
        /// Returns the shortened URL and the removed segment. A file is removed before any folder;
        /// the file branch also drops the query string, while the folder branch keeps it. isValid
        /// is false when there is neither, which ends the loop above.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [NotNull]
        private static (bool isValid, string trimmed, string extracted) TrimFileOrLastFolderInternal([NotNull] string url)
        {
            var cytefenUrl = new CytefenUrl(url);
            if (cytefenUrl.File != null)
            {
                return (true, cytefenUrl.GetUrlWithoutFile(), cytefenUrl.File);
            }

            if (cytefenUrl.Folders?.Count > 0)
            {
                var lastFolder = cytefenUrl.Folders.Last();
                cytefenUrl.Folders = cytefenUrl.Folders.Take(cytefenUrl.Folders.Count - 1).ToList();

                return (true, cytefenUrl, lastFolder);
            }

            return (false, cytefenUrl, null);
        }

        [NotNull]
        public static string TrimFileOrLastFolder([NotNull] string url)
        {
            Guard.IsNotNullOrWhiteSpace(url, nameof(url));

            var (isValid, trimmed, _) = TrimFileOrLastFolderInternal(url);
            if (!isValid)
                throw new NoFileOrLastFolderException();

            return trimmed;
        }

        [NotNull]
        public static string GetFileOrLastFolder([NotNull] this string url)
        {
            Guard.IsNotNullOrWhiteSpace(url, nameof(url));

            var (isValid, _, extracted) = TrimFileOrLastFolderInternal(url);
            if (!isValid)
                throw new NoFileOrLastFolderException();

            return extracted;
        }

        /// <summary>
        /// Example: " A/B%20C" is lower-cased and trimmed to "a/b%20c", given one trailing '/',
        /// unescaped to "a/b c/", and, being relative, resolved under FakeHostUri.
        /// </summary>
        [NotNull, Pure]
        internal static Uri CreateEnsuredAbsoluteLowerCaseUri([NotNull] string someUrl)
        {
            someUrl = someUrl.ToLowerInvariant().Trim();
            someUrl = someUrl.TrimEnd('/') + "/"; // url processing deals with '/' as end delimiter. make sure we don't process "hosturl" as folder path.
            someUrl = Uri.UnescapeDataString(someUrl);
            var oddUri = new Uri(someUrl, UriKind.RelativeOrAbsolute);
            if (!oddUri.IsAbsoluteUri)
            {
                oddUri = new Uri(FakeHostUri, oddUri);
            }

            return oddUri;
        }

        public static bool IsRootUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return false;

            var uri = new CytefenUrl(url);
            var hostRelativeUrl = uri.GetHostRelativeUrl();
            var foldersAndFile = hostRelativeUrl.GetFoldersAndFile();

            return foldersAndFile.Count == 0;
        }

        [NotNull, Pure]
        public static string TrimFileFromUrl(string url)
        {
            if (url is null) throw new ArgumentNullException(nameof(url));
            #region Sanity

            url = url.Trim();

            #endregion Sanity

            var h = new CytefenUrl(url);
            return h.GetUrlWithoutFile().ToString();
        }

        [NotNull, Pure]
        public static string MakeUrlRelativeToBaseUrl(string baseUrl, string url)
        {
            if (baseUrl is null) throw new ArgumentNullException(nameof(baseUrl));
            if (url is null) throw new ArgumentNullException(nameof(url));

            var cytefenUrl = new CytefenUrl(url);
            var base_uri = new CytefenUrl(baseUrl);

            return (string)cytefenUrl.GetUrlRelativeTo(base_uri);
        }

        [NotNull, Pure]
        public static string UnEscapeUrl(string url)
        {
            if (url is null) throw new ArgumentNullException(nameof(url));

            return Uri.UnescapeDataString(url);
        }

        [NotNull, Pure]
        public static string CombineUrls(this string baseUrl, string url, params string[] additionalUrls)
        {
            if (url is null) throw new ArgumentNullException(nameof(url));
            if (baseUrl is null) throw new ArgumentNullException(nameof(baseUrl));
            #region Sanity

            additionalUrls = additionalUrls ?? Array.Empty<string>();

            #endregion Sanity

            var combined = CombineUrlsInternal(baseUrl, url);
            foreach (var additionalUrl in additionalUrls)
            {
                if (additionalUrl is null) continue;
                combined = CombineUrlsInternal(combined, additionalUrl);
            }
            return combined;
        }

        [NotNull]
        private static string CombineUrlsInternal([NotNull] string a, [NotNull] string b)
        {
            // Whitespace is trimmed before the slashes, so " a/ " and " /b" join as "a/b".
            return a.Trim().TrimEnd('/') + '/' + b.Trim().TrimStart('/');
        }

        /// <summary>
        /// Keeps everything before the first '/' after "://", port included; with no such '/' the
        /// input comes back unchanged, query and all. Blank input throws ArgumentNullException and
        /// input without "://" throws OnlySupportsAbsoluteUrlsException.
        /// </summary>
        [NotNull, Pure]
        public static string GetHostUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                throw new ArgumentNullException(nameof(url));

            var prefixSplitIndex = url.IndexOf("://", StringComparison.OrdinalIgnoreCase);
            if (prefixSplitIndex < 0)
                throw new OnlySupportsAbsoluteUrlsException(url);

            var folderSplitIndex = url.IndexOf("/", prefixSplitIndex + 3, StringComparison.OrdinalIgnoreCase);

            return folderSplitIndex < 0 ? url : url.Substring(0, folderSplitIndex);
        }

        [NotNull, Pure]
        public static string GetParentFolderUrl(string url)
        {
            if (url is null) throw new ArgumentNullException(nameof(url));
            #region Sanity

            var folderUrl = TrimFileFromUrl(url).TrimEnd('/');

            #endregion


            var currentPosition = folderUrl.IndexOf("://", StringComparison.OrdinalIgnoreCase);
            // With no protocol, IndexOf gives -1, so the search floor becomes 0.
            var prefixIndex = currentPosition < 0 ? 0 : currentPosition + 3;

            // Searches backwards from the last character over the text after the protocol only, so
            // the slashes of "://" are not found.
            var lastForwardSlashIndex = folderUrl.LastIndexOf('/', folderUrl.Length - 1, folderUrl.Length - prefixIndex);
            if (lastForwardSlashIndex < 0)
                throw new IsHostUrlException(url, "Can't get Parent Folder of a HostUrl.");

            return folderUrl.Substring(0, lastForwardSlashIndex) + "/";
        }

        [NotNull, Pure]
        public static string EnsureEndsWithSlash([NotNull] this string url)
        {
            Guard.IsNotNull(url, nameof(url));

            // Whitespace-only input returns "", not "/".
            if (string.IsNullOrWhiteSpace(url))
                return string.Empty;

            if (url.Last() == '/')
                return url;

            return url + "/";
        }


        [NotNull, Pure]
        public static string TrimTrailingSlash([NotNull] this string url)
        {
            Guard.IsNotNull(url, nameof(url));

            // Removes at most one trailing '/'; whitespace-only input returns "".
            if (string.IsNullOrWhiteSpace(url))
                return string.Empty;

            if (url.Last() != '/')
                return url;

            return url.Substring(0, url.Length - 1);
        }

        [NotNull, Pure]
        public static string GetFullHost([NotNull] this string url)
        {
            Guard.IsNotNullOrWhiteSpace(url, nameof(url));

            var hostUrl = new CytefenUrl(url);
            if (!hostUrl.IsAbsolute)
                throw new OnlySupportsAbsoluteUrlsException(url);

            return hostUrl.FullHost;
        }

        [NotNull]
        public static string GetUrlDifference([NotNull] string urlA, [NotNull] string urlB)
        {
            Guard.IsNotNull(urlA, nameof(urlA));
            Guard.IsNotNull(urlB, nameof(urlB));

            #region Sanity

            CytefenUrl greaterUrl, lesserUrl;
            if (urlA.Length > urlB.Length)
            {
                greaterUrl = (CytefenUrl)EnsureEndsWithSlash(urlA);
                lesserUrl = (CytefenUrl)EnsureEndsWithSlash(urlB);
            }
            else
            {
                greaterUrl = (CytefenUrl)EnsureEndsWithSlash(urlB);
                lesserUrl = (CytefenUrl)EnsureEndsWithSlash(urlA);
            }

            #endregion

            return (string)greaterUrl.GetUrlRelativeTo(lesserUrl);
        }

        public static bool IsAbsolute([NotNull] string url)
        {
            Guard.IsNotNull(url, nameof(url));

            return new CytefenUrl(url).IsAbsolute;
        }

        /// <summary>
        /// True when the difference is empty, which happens when every segment of the longer URL
        /// matches the leading segments of the other, ignoring case and escaping.
        /// </summary>
        public static bool AreEqual([NotNull] string urlA, [NotNull] string urlB)
        {
            return GetUrlDifference(urlA, urlB).Length <= 0;
        }

        [NotNull]
        public static string EnsureAbsoluteUrl([NotNull] this string absoluteUrlContainingHostToBeUsedIfMissing,
                                               string urlToEnsureHasAsFull)
        {
            Guard.IsNotNullOrWhiteSpace(urlToEnsureHasAsFull, nameof(urlToEnsureHasAsFull));

            if (IsAbsolute(urlToEnsureHasAsFull))
                return urlToEnsureHasAsFull;

            if (!IsAbsolute(absoluteUrlContainingHostToBeUsedIfMissing))
                throw new ArgumentUrlMustBeAbsoluteException(nameof(absoluteUrlContainingHostToBeUsedIfMissing));

            return CombineUrls(GetFullHost(absoluteUrlContainingHostToBeUsedIfMissing), urlToEnsureHasAsFull);
        }
    }
}
