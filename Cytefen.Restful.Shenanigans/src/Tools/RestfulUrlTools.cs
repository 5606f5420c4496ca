/*
 * String helpers for building and taking apart REST API URLs. They escape values placed inside
 * quoted path or query parameters, split absolute URLs into host and host-relative parts, and cut
 * file or page URLs back to their folder or web. They also derive a list item's REST URL from an
 * entry element of a REST XML response. Most helpers return an empty string for blank input, and
 * some throw through Guard or custom exceptions. EncodeValueForRestDecodedUrlParameter doubles
 * quotes before percent-encoding, and DetermineListItemRestUrlFromEntryElement reuses it to
 * rewrite a decodedurl segment.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;
using CommunityToolkit.Diagnostics;

namespace Cytefen.Restful.Shenanigans.Tools
{
    internal static class RestfulUrlTools
    {
        [NotNull]
        private static readonly Regex HasHttpEncodedCharactersRegex = new Regex("%[0-9][0-9]", RegexOptions.Compiled);
        /// <summary>
        /// These two lengths bound the quoted URL inside a DecodedUrlParameterRegex match and must
        /// change with the regex's literal prefix or suffix.
        /// </summary>
        private static int LengthOfDecodedUrlMatchBeforeActualUrl = 13;
        private static int lengthOfMatchAfterUrl = 2;
        [NotNull]
        private static readonly Regex DecodedUrlParameterRegex = new Regex(@"\(decodedurl='(.*?)'\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        [PureAttribute, NotNull]
        public static string EncodeETagForRequestHeader(string eTag)
        {
            if (eTag == null) throw new ArgumentNullException(nameof(eTag));
            // Braces are removed and letters lowercased, e.g. "{A1B2}" becomes "a1b2"; ToLower
            // uses the current culture.
            eTag = eTag.ToLower().Replace("{", "").Replace("}", "");
            return eTag;
        }

        [PureAttribute, NotNull]
        public static string EncodeCharactersForResourcePath(this string url)
        {
            url = url ?? string.Empty;
            // % is replaced first so the % signs introduced for #, & and + are not encoded again;
            // e.g. "50% A&B" becomes "50%25 A%26B", and null becomes "".
            url = url.Replace("%", "%25").Replace("#", "%23").Replace("&", "%26").Replace("+", "%2B");
            return url;
        }

        /// <summary>
        /// Encodes a value (usually a string), so it's safe to use as a decodedUrl parameter in a RestApi path (SharePoint rules for path must be applied)
        /// </summary>
        [PureAttribute]
        public static string EncodeValueForRestDecodedUrlParameter(this string value)
        {
            // Example: "/sites/a/O'Neil #1/" becomes "/sites/a/O''Neil %231". Null survives the
            // first step but becomes "" in the second, so the result is "" rather than null.
            value = EncodeValueForRestStringParameter(value);
            value = EncodeCharactersForResourcePath(value);
            value = value?.TrimEnd('/');
            return value;
        }


        /// <summary>
        /// Encodes a value (usually a string), so it's safe to use as a parameter in a RestApi/Rest-like url (SharePoint rules for parameters in query string arguments or in /ParamName(ParamValue) syntax must be applied)
        /// </summary>
        [PureAttribute]
        public static string EncodeValueForRestStringParameter(this string value)
        {
            if (value == null)
            {
                return null;
            }
            // Quotes are doubled because the value ends up inside a single-quoted parameter, so
            // "O'Neil" becomes "O''Neil"; null is returned unchanged.
            value = value.Replace("'", "''");
            return value;
        }

        /// <summary>
        /// Gets the host-part of a url which includes scheme and host.
        /// NOTE: url like: http://server.com/somefolder/ -> http://server.com
        /// </summary>
        internal static string GetHostPartOfUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return string.Empty;
            }

            var pos = url.IndexOf("://", StringComparison.OrdinalIgnoreCase);
            if (pos > -1)
            {
                var posOfFirstSlashAfterSchemaAndHost = url.IndexOf("/", pos + 3, StringComparison.OrdinalIgnoreCase);
                if (posOfFirstSlashAfterSchemaAndHost > -1)
                {
                    return url.Substring(0, posOfFirstSlashAfterSchemaAndHost);
                }
            }

            return url;
        }

        internal static string GetHostNameFromAbsoluteUrl(string url)
        {
            try
            {
                // Relative or malformed input, and null, make the Uri constructor throw, which is
                // mapped to an empty string.
                var urlObject = new Uri(url, UriKind.Absolute);
                return urlObject.Host;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        internal static string CreateHostRelativeUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return string.Empty;
            }

            var pos = url.IndexOf("://", StringComparison.OrdinalIgnoreCase);
            if (pos > -1)
            {
                var posOfFirstSlashAfterSchemaAndHost = url.IndexOf("/", pos + 3, StringComparison.OrdinalIgnoreCase);
                if (posOfFirstSlashAfterSchemaAndHost > -1)
                {
                    return url.Substring(posOfFirstSlashAfterSchemaAndHost);
                }
                return "/";
            }

            return url;
        }

        internal static string StripFileAndLastSlash(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return string.Empty;
            }

            // The query is cut first so that dots or slashes inside it cannot be taken for a file
            // extension.
            var questionMarkPosition = url.IndexOf('?');
            if (questionMarkPosition > -1)
            {
                url = url.Substring(0, questionMarkPosition);
            }

            #region Check for file by looking for extension (and last slash)

            var fileExtensionDotPosition = url.LastIndexOf('.');

            if (fileExtensionDotPosition > -1)
            {
                var slashPosition = url.LastIndexOf('/');

                // Any last path segment containing a dot is treated as a file name:
                // "/sites/a/doc.docx" becomes "/sites/a", while "/sites/v1.2/lib" is kept.
                if (slashPosition > -1 && fileExtensionDotPosition > slashPosition)
                {
                    url = url.Substring(0, slashPosition);
                }
            }

            #endregion Check for file by looking for extension (and last slash)

            // Trailing slashes are trimmed last, so "/sites/a/" and "/sites/a" give the same
            // result.
            url = url.TrimEnd('/');
            return url;
        }

        //// Used by RetrieveSiteUrlAsync Would be similar to: http://servername/site/subsite + overviewPage -> http://servername/site/subsite/lists/listnamefolder/ <- to make the next RESTful request more robust
        internal static string CreateHostRelativeListUrl(string webUrl, string listUrl)
        {
            // Both URLs are made host-relative so they compare by prefix even when only one was
            // absolute; only the web URL is also cut back to its folder.
            webUrl = StripFileAndLastSlash(CreateHostRelativeUrl(webUrl));
            listUrl = CreateHostRelativeUrl(listUrl);

            if (!listUrl.StartsWith(webUrl, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("Given webUrl does not match beginning of listUrl");
            }

            listUrl = listUrl.Substring(webUrl.Length).TrimStart('/');

            var startFolderNamePos = 0;
            // This check ignores case, so "Lists/tasks/x" keeps "Lists/tasks".
            if (listUrl.StartsWith("lists/", StringComparison.OrdinalIgnoreCase))
            {
                // 6 is the length of "lists/", so the search for the next slash starts after it
                // and one more segment is kept.
                startFolderNamePos = 6;
            }

            var posOfFirstInFolderSlash = listUrl.IndexOf('/', startFolderNamePos);
            if (posOfFirstInFolderSlash > -1)
            {
                listUrl = listUrl.Substring(0, posOfFirstInFolderSlash);
            }

            // Continuing the example gives "/sites/a/Lists/Tasks", while a library URL such as
            // "/sites/a/Docs/Sub/f.docx" gives "/sites/a/Docs".
            listUrl = webUrl + "/" + listUrl;
            return listUrl;
        }

        internal static string EnsureFullUrl(string someFullUrl, string someUrlThatNeedsToBeFullButMostLikelyIsHostRelative)
        {
            // Only a path starting with "/" paired with a base starting with "http" is rewritten;
            // any other pairing, including an already absolute second argument, returns the second
            // argument unchanged.
            if (string.IsNullOrWhiteSpace(someFullUrl) ||
                string.IsNullOrWhiteSpace(someUrlThatNeedsToBeFullButMostLikelyIsHostRelative) ||
                !someUrlThatNeedsToBeFullButMostLikelyIsHostRelative.StartsWith("/") ||
                !someFullUrl.StartsWith("http"))
            {
                return someUrlThatNeedsToBeFullButMostLikelyIsHostRelative;
            }

            var full = new Uri(someFullUrl);
            var portPart = full.IsDefaultPort ? "" : $":{full.Port}";
            return full.Scheme + "://" + full.Host + portPart + someUrlThatNeedsToBeFullButMostLikelyIsHostRelative;
        }
        
        private static string GetBaseUrl(XElement entryElement)
        {
            // The base attribute is looked for on the entry itself, then on the document root, or
            // on the topmost ancestor when the element has no document.
            var d = ItemInformation.RestXmlFactory.XmlNames.XmlNameSpace;
            var baseUrl = entryElement.Attribute(d + "base")?.Value;
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                if (entryElement.Document != null)
                {
                    baseUrl = entryElement.Document?.Root?.Attribute(d + "base")?.Value;
                }
                else
                {
                    baseUrl = entryElement.AncestorsAndSelf().Last()?.Attribute(d + "base")?.Value;
                }
            }
            return baseUrl;
        }

        public static string DetermineListItemRestUrlFromEntryElement(XElement entryElement)
        {
            if (entryElement == null)
            {
                throw new ArgumentException(nameof(entryElement));
            }

            var rootDataNamespace = ItemInformation.RestXmlFactory.XmlNames.RootNameSpace;

            var baseUrl = GetBaseUrl(entryElement);

            // Without a base URL no absolute result can be formed, so null is returned before the
            // type is examined.
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                return null;
            }
            // The type comes from the term attribute of the entry's category element.
            var spType = entryElement.Element(rootDataNamespace + "category")?.Attribute("term")?.Value ?? @"SP.Data.Item";   // Default to SP.Data.Item just like Sharepoint does

            //// NOTE:
            //// This list had: .SP.Data.Item_x0020_UploadItem
            //// The Url for those that are in SP.Data.xxxxItem (is weird)
            //// Lists that are generic items: .SP.Data.Item
            //// SP.File                       is a file in which case the right url is described below 
            var itemUrlPostFix = string.Empty;
            if (spType == "SP.File")
            {
                // For files the href of the link titled ListItemAllFields becomes the postfix.
                var item = entryElement.Elements(rootDataNamespace + "link").FirstOrDefault(elm => elm.Attribute("title")?.Value == @"ListItemAllFields");
                itemUrlPostFix = item?.Attribute("href")?.Value;
            }
            else if ((spType.StartsWith("SP.Data.", StringComparison.Ordinal) && spType.EndsWith(@"Item")) || string.Equals(spType, @"SP.Attachment"))
            {
                // Data items and attachments use the href of the link whose rel is "edit".
                var item = entryElement.Elements(rootDataNamespace + "link").FirstOrDefault(elm => elm.Attribute("rel")?.Value == "edit");
                itemUrlPostFix = item?.Attribute("href")?.Value;

                if (itemUrlPostFix != null)
                {
                    // A decodedurl segment is unescaped, re-encoded with the quote and
                    // reserved-character rules and spliced back, while the rest of the href is
                    // kept unchanged.
                    var match = DecodedUrlParameterRegex.Match(itemUrlPostFix);
                    if (match.Success)
                    {
                        //quick workaround to prevent overwriting unnecessary data
                        var iPos = match.Index + LengthOfDecodedUrlMatchBeforeActualUrl; ////13 is the length of the string: @"(decodedurl='"
                        var iCount = match.Length - LengthOfDecodedUrlMatchBeforeActualUrl - lengthOfMatchAfterUrl; ////2st the lenght of $"')"
                        // Example: in "...(decodedurl='/a%20b')" the match is 21 characters long,
                        // iPos skips the 13-character prefix and iCount = 21 - 13 - 2 = 6,
                        // covering "/a%20b".
                        var iPosEnd = iPos + iCount;

                        ////match.Groups[1].Value; gets the wrong backslash

                        var singleRealDecodedUrlMatch = itemUrlPostFix.Substring(iPos, iCount);
                        // Unescaping first keeps existing %XX sequences from becoming %25XX, so
                        // "/a%20b" is re-encoded as "/a b".
                        var escapedUrl = EncodeValueForRestDecodedUrlParameter(Uri.UnescapeDataString(singleRealDecodedUrlMatch));

                        itemUrlPostFix = itemUrlPostFix.Substring(0, iPos) + escapedUrl + itemUrlPostFix.Substring(iPosEnd);
                    }
                }
            }

            // An unrecognised type, or a missing link or href, leaves the postfix empty or null,
            // and null is returned.
            if (!string.IsNullOrWhiteSpace(itemUrlPostFix))
            {
                return UrlTools.CombineUrls(baseUrl, itemUrlPostFix);
            }
            return null;
        }

        [NotNull]
        public static string GetWebUrlFromRestApiUrl([NotNull] string objectRestUrl)
        {
            if (objectRestUrl == null) throw new ArgumentNullException(nameof(objectRestUrl));
            var positionOfRestApiPart = objectRestUrl.IndexOf("/_api/", StringComparison.InvariantCultureIgnoreCase);
            if (positionOfRestApiPart < 0)
            {
                throw new NotAValidRestApiUrlException(objectRestUrl);
            }
            return objectRestUrl.Substring(0, positionOfRestApiPart);
        }

        [NotNull]
        public static string ReplaceEverythingAfterLastSlash([NotNull] string url, [NotNull] string replaceWith)
        {
            Guard.IsNotNullOrWhiteSpace(url);
            var lastSlashPosition = url.LastIndexOf('/');
            if (lastSlashPosition < 0)
            {
                throw new NoSlashInUrlException();
            }

            if (lastSlashPosition > 0)
            {
                if (url[lastSlashPosition - 1] == '/')
                {
                    throw new NoSlashInUrlException();
                }
            }

            return UrlTools.CombineUrls(url.Substring(0, lastSlashPosition), replaceWith);
        }

        public static string TrimQueryStringAndPagePartOfUrl(string url)
        {
            Guard.IsNotNullOrWhiteSpace(url);
            var urlWithoutQueryString = ((CytefenUrl)url).GetUrlWithoutQueryString().ToString();

            ////Make sure that a .aspx page-reference isn't part of the construded URL (as Sharepoint supports web-urls of using "?" and real pages of the same name)
            if (!urlWithoutQueryString.ToLower().EndsWith(".aspx"))
            {
                return urlWithoutQueryString;
            }
            var lastSlashPosition = urlWithoutQueryString.LastIndexOf('/');
            if (lastSlashPosition < 0)
            {
                throw new NoSlashInUrlException();
            }

            return urlWithoutQueryString.Substring(0, lastSlashPosition);
        }
    }

    /// <summary>
    /// Raised when a URL has no usable slash: none at all, or only the scheme's "//" in
    /// ReplaceEverythingAfterLastSlash.
    /// </summary>
    internal class NoSlashInUrlException : Exception
    {
        public NoSlashInUrlException()
            : base("No slash found in url. Either invalid or otherwise unsupported")
        { }
    }
}
