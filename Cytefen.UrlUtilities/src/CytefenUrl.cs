/*
 * Parses a URL string into separately editable parts (protocol, host, port, folders, file name and
 * extension, query parameters) and rebuilds text from them on demand. The constructor cuts the
 * string from the front: host and port first, then the query, then the file after the last '/',
 * and the rest goes through the FolderPath setter into Folders. ToString, which also backs the
 * implicit string conversion and Equals, rebuilds text through UrlTools.CombineUrls. The Get...
 * helpers build new instances from rebuilt text, so parts edited after construction show up in
 * their output. A private flag recorded at parse time decides whether a host-less path is written
 * with a leading '/'.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;

namespace Cytefen.UrlUtilities
{
    [PublicAPI]
    public class CytefenUrl
    {
        private const char FolderSeparator = '/';
        #region Protocol

        private const string ProtocolSeparator = "://";

        #endregion Protocol

        #region HostName

        private const char PortSeparator = ':';
        private const string DefaultProtocol = "https";
        /// <summary>
        /// Port value that FullHost leaves out of its text; it is the initial Port and the value
        /// the FullHost setter assigns when no port is given.
        /// </summary>
        private const ushort DefaultPort = 80;

        #endregion HostName

        #region File

        private string _fileWithoutExtension;
        private string _fileExtension;
        private const char FileExtensionSeparator = '.';

        #endregion File

        /// <summary>
        /// Set when the parsed text has no "://" and does not start with '/', e.g. "a/b". While it
        /// is set, FolderPath omits its leading '/' and ToString strips one, so such paths
        /// round-trip without gaining a slash. GetUrlRelativeTo also sets it on results that shared
        /// a leading segment.
        /// </summary>
        private bool _isNonHostRelativeUrl;

        #region QueryString

        private const char QueryStringStart = '?';
        private const char QueryStringSeparator = '&';
        private const char QueryStringKeyValueSeparator = '=';

        #endregion

        #region Constructors

        public CytefenUrl()
        {
        }

        public CytefenUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return;

            var protocolIndex = url.IndexOf(ProtocolSeparator);
            if (protocolIndex >= 0)
            {
                // The host ends at the first '/' after "://". A numeric ":port" is moved out of
                // HostName into Port.
                var firstSlashAfterProtocol = url.IndexOf(FolderSeparator, protocolIndex + ProtocolSeparator.Length);
                if (firstSlashAfterProtocol >= 0)
                {
                    var hostNameAndPort = url.Substring(0, firstSlashAfterProtocol);
                    HostName = hostNameAndPort.Substring(protocolIndex + ProtocolSeparator.Length);
                    Protocol = hostNameAndPort.Substring(0, protocolIndex);
                    SplitPortFromHostName();

                    // The remainder drops the slash after the host; FolderPath puts a leading '/'
                    // back later because the relative flag stays unset.
                    url = url.Substring(firstSlashAfterProtocol + 1);
                }
                else
                {
                    var queryAfterHost = url.IndexOf(QueryStringStart, protocolIndex + ProtocolSeparator.Length);
                    var hostEnd = queryAfterHost >= 0 ? queryAfterHost : url.Length;
                    HostName = url.Substring(protocolIndex + ProtocolSeparator.Length, hostEnd - protocolIndex - ProtocolSeparator.Length);
                    Protocol = url.Substring(0, protocolIndex);
                    SplitPortFromHostName();
                    url = url.Substring(hostEnd);
                }
            }
            else if (url.First() != FolderSeparator)
                _isNonHostRelativeUrl = true;

            // The query is cut off before file and folders are looked for, so a '/' inside the
            // query cannot move the file boundary.
            var indexOfQueryStart = url.IndexOf(QueryStringStart);
            if (indexOfQueryStart >= 0)
            {
                QueryString = url.Substring(indexOfQueryStart);
                url = url.Substring(0, indexOfQueryStart);
            }

            // A trailing '/' means no file. Otherwise the text after the last '/' is the File, or
            // the whole remainder when there is no '/' (e.g. "f.txt"); an empty remainder reaches
            // the File setter as blank and clears it.
            if (url.LastOrDefault() != FolderSeparator)
            {
                var fileIndex = url.LastIndexOf(FolderSeparator);
                if (fileIndex >= 0)
                {
                    File = url.Substring(fileIndex + 1);
                    url = url.Substring(0, fileIndex + 1);
                }
                else
                {
                    File = url;
                    url = string.Empty;
                }
            }

            // The FolderPath setter splits on '/' and drops empty pieces, so leading, trailing and
            // doubled slashes leave no empty folder.
            FolderPath = url;
        }

        /// <summary>
        /// Must run after HostName is assigned. Only a suffix after the last ':' that parses as a
        /// ushort (0 to 65535) moves to Port; anything else, e.g. "h:abc" or "h:70000", stays in
        /// HostName and Port keeps its current value.
        /// </summary>
        private void SplitPortFromHostName()
        {
            var portStart = HostName.LastIndexOf(PortSeparator);
            if (portStart >= 0 && ushort.TryParse(HostName.Substring(portStart + 1), out var port))
            {
                Port = port;
                HostName = HostName.Substring(0, portStart);
            }
        }

        #endregion Constructors

        #region Implicit Stuff

        /// <summary>
        /// Null converts to null; otherwise the rebuilt ToString text is returned.
        /// </summary>
        public static implicit operator string(CytefenUrl cytefenUrl)
        {
            #region Sanity

            if (cytefenUrl is null) return null;

            #endregion Sanity

            return cytefenUrl.ToString();
        }

        /// <summary>
        /// Null or blank strings give an empty instance rather than null.
        /// </summary>
        public static implicit operator CytefenUrl(string url) => new CytefenUrl(url);

        #endregion

        #region Properties

        #region Protocol

        public string Protocol { get; set; }

        #endregion Protocol

        #region HostName

        public ushort Port { get; set; } = DefaultPort;

        public string HostName { get; set; }

        public string FullHost
        {
            get
            {
                var hostName = HostName?.Trim();
                if (string.IsNullOrWhiteSpace(hostName))
                    return null;

                var protocol = Protocol?.Trim();
                if (string.IsNullOrWhiteSpace(protocol))
                    protocol = DefaultProtocol;

                var port = Port;
                var url = protocol + ProtocolSeparator + hostName;
                if (port != DefaultPort)
                    url += string.Format("{0}{1}", PortSeparator, port);

                return url;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    HostName = null;
                    Protocol = DefaultProtocol;
                    Port = DefaultPort;
                    return;
                }

                var hostNameActual = value;
                string url = value;
                var protocol = DefaultProtocol;
                ushort port = DefaultPort;
                var protocolEnd = url.IndexOf(ProtocolSeparator);
                // The ':' is searched only after "://" so the protocol's colon is not taken as a
                // port. Everything after it goes to Convert.ToUInt16, which throws FormatException
                // for non-digits, any path after the port included, and OverflowException above
                // 65535.
                var portStart = url.IndexOf(PortSeparator, protocolEnd >= 0 ? protocolEnd + ProtocolSeparator.Length : 0);
                if (portStart >= 0)
                {
                    url = url.Substring(0, portStart);
                    port = Convert.ToUInt16(value.Substring(portStart + 1));
                }

                hostNameActual = url;
                var protocolSplitter = hostNameActual.IndexOf(ProtocolSeparator);
                if (protocolSplitter >= 0)
                {
                    protocol = hostNameActual.Substring(0, protocolSplitter);
                    url = hostNameActual.Substring(protocolSplitter + ProtocolSeparator.Length);
                }

                Protocol = protocol;
                HostName = url;
                Port = port;
            }
        }

        #endregion HostName

        #region Folder

        private static readonly char[] FolderSeparatorInAnArray = { FolderSeparator };
        private static readonly string FolderSeparatorAsString = string.Format("{0}", FolderSeparator);

        /// <summary>
        /// May be null until the constructor or FolderPath setter assigns it; FolderPath and
        /// GetFoldersAndFile accept null. Items are stored as given, while FolderPath trims them
        /// and skips blanks.
        /// </summary>
        public IList<string> Folders { get; set; }

        public string FolderPath
        {
            get
            {
                // Example: Folders ["a", " b ", ""] gives "/a/b/", or "a/b/" when the relative
                // flag is set; no usable folders give "" with no slash at all.
                var validFolders = (Folders ?? Enumerable.Empty<string>())
                                    .Select(f => f?.Trim())
                                    .Where(f => !string.IsNullOrWhiteSpace(f));

                var thingWoFile = string.Join(FolderSeparatorAsString, validFolders) ?? "";

                if (thingWoFile.Length > 0)
                {
                    thingWoFile += string.Format("{0}", FolderSeparator);

                    // relative urls should not have this at start. eg: ex/api
                    if (!_isNonHostRelativeUrl)
                    {
                        thingWoFile = string.Format("{0}{1}", FolderSeparator, thingWoFile);
                    }
                }

                return thingWoFile;
            }

            set
            {
                // Null is treated as empty and yields an empty list, not null; "/a//b/" yields
                // ["a","b"].
                var folders = (value ?? string.Empty).Split(FolderSeparatorInAnArray, StringSplitOptions.RemoveEmptyEntries);
                Folders = folders.ToList();
            }
        }

        #endregion Folder

        #region File

        public string File
        {
            get
            {
                // Rejoins name and extension with '.' and returns null when both are blank, e.g.
                // "report" and "pdf" give "report.pdf".
                var fileWoExt = FileWithoutExtension;
                var extension = FileExtension;
                var file = fileWoExt;

                if (!string.IsNullOrWhiteSpace(extension))
                    file += string.Format("{0}{1}", FileExtensionSeparator, extension);

                if (string.IsNullOrWhiteSpace(file))
                    return null;

                return file.Trim();
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    FileWithoutExtension = null;
                    FileExtension = null;
                    return;
                }

                // Splits at the last '.', so "a.tar.gz" stores "a.tar" and "gz", ".htaccess"
                // stores "" and "htaccess", and "file." stores "file" and "", which the getter
                // rebuilds as "file".
                var name = value;
                string extension = null;
                var extensionSplitter = value.LastIndexOf(FileExtensionSeparator);
                if (extensionSplitter >= 0)
                {
                    name = value.Substring(0, extensionSplitter);
                    extension = value.Substring(extensionSplitter + 1);
                }

                FileWithoutExtension = name;
                FileExtension = extension;
            }
        }

        public string FileWithoutExtension
        {
            get => _fileWithoutExtension;
            set => _fileWithoutExtension = value?.TrimStart();
        }

        public string FileExtension
        {
            get => _fileExtension;
            set => _fileExtension = value?.TrimEnd();
        }

        #endregion File

        #region QueryString

        private static readonly string QueryStringSeparatorAsString = string.Format("{0}", QueryStringSeparator);
        private static readonly char[] QueryStringSeparatorInAnArray = { QueryStringSeparator };

        public string QueryString
        {
            get
            {
                // Rebuilds "?k1=v1&k2=v2" in list order with no escaping; a null or empty list
                // gives null, and a null value is written as "key=" because null concatenates as
                // empty.
                var queryParameters = QueryParameters;
                if ((queryParameters?.Count ?? 0) <= 0) return null;

                return string.Format(
                    "{0}{1}",
                    QueryStringStart,
                    string.Join(QueryStringSeparatorAsString, queryParameters.Select(p => p.Item1 + "=" + p.Item2)));
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    QueryParameters = null;
                    return;
                }

                // Leading '?' characters are all trimmed, empty pieces between '&' are dropped,
                // and each piece splits at its first '=', so "?a=b=c&&d" gives [("a","b=c"), ("d",
                // null)]. Nothing is unescaped.
                var query = new List<(string key, string value)>();
                value = value.TrimStart(QueryStringStart);
                foreach (var eachQueryParameter in value.Split(QueryStringSeparatorInAnArray, StringSplitOptions.RemoveEmptyEntries))
                {
                    var keyValueSplitter = eachQueryParameter.IndexOf(QueryStringKeyValueSeparator);
                    string key;
                    string parameterValue = null;
                    if (keyValueSplitter >= 0)
                    {
                        key = eachQueryParameter.Substring(0, keyValueSplitter);
                        parameterValue = eachQueryParameter.Substring(keyValueSplitter + 1);
                    }
                    else
                    {
                        key = eachQueryParameter;
                    }

                    query.Add((key, parameterValue));
                }

                QueryParameters = query;
            }
        }

        /// <summary>
        /// Order and duplicate keys are kept; null and an empty list both mean no query string.
        /// </summary>
        public IList<(string key, string value)> QueryParameters { get; set; }

        #endregion

        #region RootPathStatus

        /// <summary>
        /// Checks the rebuilt ToString text with Uri.IsWellFormedUriString, as absolute when a host
        /// is present and as relative otherwise.
        /// </summary>
        public bool IsValid => Uri.IsWellFormedUriString(ToString(), IsAbsolute ? UriKind.Absolute : UriKind.Relative);

        public bool IsRelative => !IsAbsolute;

        public bool IsHostRelative { get; private set; }
        /// <seealso cref="IsRelative"/>>
        public bool IsAbsolute => !string.IsNullOrWhiteSpace(FullHost);

        #endregion RootPathStatus

        #endregion Properties

        #region Casts & Conversions

        public override string ToString()
        {
            var url = UrlTools.CombineUrls(FullHost ?? FolderSeparatorAsString, FolderPath, File);

            if (_isNonHostRelativeUrl)
            {
                // Relative URLs like "a/b" lose the '/' that the "/" base put in front.
                if (url.FirstOrDefault() == FolderSeparator)
                {
                    url = url.Substring(1);
                }
            }

            var query = QueryString;
            if (!string.IsNullOrWhiteSpace(query))
            {
                url = url + query;
            }

            return url;
        }

        #endregion Casts & Conversions

        #region Helpers

        /// <summary>
        /// Returns a new instance holding only the folders, file and query, without protocol, host
        /// or port.
        /// </summary>
        [NotNull, Pure]
        public CytefenUrl GetHostRelativeUrl()
        {
            var relativeUrl = FolderPath + File;
            // /a/b/c -> /a/b/c
            // a/t/k  -> /a/t/k
            // a/t/k/ -> /a/t/k/
            // .
            // /a/b/c -> a/b/c
            // a/t/k  -> a/t/k
            // a/t/k/ -> a/t/k/
            var firstCharacter = relativeUrl.FirstOrDefault();
            if (firstCharacter == FolderSeparator && _isNonHostRelativeUrl)
            {
                relativeUrl = relativeUrl.Substring(1);
            }
            else if (firstCharacter != FolderSeparator && !_isNonHostRelativeUrl)
            {
                relativeUrl = string.Format("{0}{1}", FolderSeparator, relativeUrl);
            }

            var query = QueryString;
            if (!string.IsNullOrWhiteSpace(query))
            {
                relativeUrl = relativeUrl + QueryStringStart + query;
            }

            return new CytefenUrl(relativeUrl);
        }

        /// <summary>
        /// Same text as ToString minus the query, reparsed into a new instance.
        /// </summary>
        [NotNull, Pure]
        public CytefenUrl GetUrlWithoutQueryString()
        {
            var url = UrlTools.CombineUrls(FullHost ?? FolderSeparatorAsString, FolderPath, File);

            if (_isNonHostRelativeUrl)
            {
                if (url.FirstOrDefault() == FolderSeparator)
                {
                    url = url.Substring(1);
                }
            }
            return new CytefenUrl(url);
        }

        /// <summary>
        /// Rebuilds only host and folders, so file and query are both dropped; a relative "a/f.txt"
        /// gives "a/".
        /// </summary>
        [NotNull, Pure]
        public CytefenUrl GetUrlWithoutFile()
        {
            var url = UrlTools.CombineUrls(FullHost ?? FolderSeparatorAsString, FolderPath);

            if (_isNonHostRelativeUrl)
            {
                if (url.FirstOrDefault() == FolderSeparator)
                {
                    url = url.Substring(1);
                }
            }
            return new CytefenUrl(url);
        }

        /// <summary>
        /// Compares the folder-and-file segments of this URL's host-relative form with those of url
        /// from the start and keeps what follows the shared prefix; hosts are not compared and the
        /// query is not carried over. Example: "/a/b/c/f.txt" against "/a/b/" shares [a, b] and
        /// gives "c/f.txt". A null url, or one with no segments, returns the host-relative form.
        /// </summary>
        [NotNull, Pure]
        public CytefenUrl GetUrlRelativeTo(CytefenUrl url)
        {
            var hostRelativeUrl = GetHostRelativeUrl();
            if (url == null) return hostRelativeUrl;

            var myFiles = hostRelativeUrl.GetFoldersAndFile();
            var theirFiles = url.GetFoldersAndFile();

            if (theirFiles.Count <= 0) return hostRelativeUrl;

            var last = Math.Min(myFiles.Count, theirFiles.Count);
            var commonAtStart = 0;

            for (var index = 0; index < last; index++)
            {
                var mine = myFiles[index];
                var theirs = theirFiles[index];
                if (AreUrlPartsEqual(mine, theirs))
                {
                    commonAtStart++;
                }
                else
                {
                    break;
                }
            }

            // Segments are rejoined without a trailing '/', so on reparse the last remaining
            // segment becomes the File even if it was a folder.
            var result = new CytefenUrl(string.Join("/", myFiles.Skip(commonAtStart)));
            // When every segment matched, the joined text is empty and the constructor leaves the
            // flag unset; setting it makes ToString return "" instead of "/", which
            // UrlTools.AreEqual tests for.
            if (commonAtStart > 0)
            {
                result._isNonHostRelativeUrl = true;
            }

            return result;
        }

        // this function decodes the escaped URL parts -> and then compares them ignoring case.
        // so even specifying 2 url parts that contain differently escaped data, and have different cased values will be considered the same.
        private static bool AreUrlPartsEqual(string partA, string partB)
        {
            if (partA == null && partB == null) return true;
            if (partA == null || partB == null) return false;

            // Example: "%41b" and "AB" unescape to "Ab" and "AB" and count as equal.
            var unescapedMinePart = Uri.UnescapeDataString(partA);
            var unescapedTheirsPart = Uri.UnescapeDataString(partB);
            var mineMatchesTheirs = string.Equals(unescapedMinePart, unescapedTheirsPart, StringComparison.OrdinalIgnoreCase);

            return mineMatchesTheirs;
        }

        public override bool Equals(object obj)
        {
            #region Sanity

            if ((obj == null) || (GetType() != obj.GetType()))
            {
                return false;
            }

            #endregion Sanity

            var other = (CytefenUrl)obj;
            return ToString().Equals(other.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Hashes the lower-cased rebuilt text so URLs differing only in letter case hash alike.
        /// </summary>
        public override int GetHashCode() => ToString().ToLower().GetHashCode();

        #endregion Helpers
    }
}
