/*
 * Builds a SharePoint modern-preview link for a file and launches it. OpenFileAsync first calls
 * IsFileSupported, which throws for a blank URL or a host outside .sharepoint.com and returns
 * false for an extension not in the fixed list. After those checks pass, GenerateOpenUrlAsync
 * confirms the file exists, looks up the list that holds it, and fills the three-part URL template
 * from the list's root folder, the file path and its parent path. The finished link goes to
 * ProcessStarter. Instances are shared per CytefenHttpClientProvider through a static cache whose
 * entries expire 24 hours after they are created, and each instance holds only that provider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.FileOpen.Extensions;
using Cytefen.Restful.Shenanigans.FileOpen.Tools;
using Cytefen.Restful.Shenanigans.Information.File;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.FileSystem;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.FileOpen.Web
{
    /// <summary>
    /// Apart from the client provider, an instance keeps no state, so one instance can serve any
    /// number of files opened through that provider. GenerateOpenUrlAsync is public and can be
    /// called on its own, but it does not run IsFileSupported. Called that way, a file with an
    /// unlisted extension or a host outside .sharepoint.com still gets a link, provided the file
    /// and list lookups succeed.
    /// </summary>
    public class ModernPreviewOpenClient
    {
        /// <summary>
        /// This cache is static, so every caller in the process shares it. It is keyed by the
        /// CytefenHttpClientProvider object given to the factory, so callers that pass the same
        /// provider object get the same ModernPreviewOpenClient until the entry expires. A
        /// different provider object gets its own client.
        /// </summary>
        [NotNull]
        private static readonly IAppCache PerCytefenHttpClientProviderInstanceCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        /// <summary>
        /// This lifetime is absolute and is set on each cache entry when that entry is created. An
        /// entry made at hour 0 is dropped at hour 24 however often it was read in between. The
        /// next factory call after that builds and caches a fresh instance. Reads do not extend the
        /// lifetime, because the value goes to AbsoluteExpirationRelativeToNow, not to a sliding
        /// expiration.
        /// </summary>
        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours( 24 );

        /// <summary>
        /// This is the instance's only state. GenerateOpenUrlAsync hands it to the
        /// FileOperationProvider and ListOperationProvider factories, so the file lookup and the
        /// list lookup both use the provider this client was created or cached for.
        /// </summary>
        [NotNull]
        private readonly CytefenHttpClientProvider _clientProvider;

        /// <summary>
        /// IsFileSupported returns true only for extensions in this list. Entries are lowercase and
        /// have no leading dot, so an extension only matches if it arrives in that exact form. For
        /// example, a lookup of "docx" succeeds, while "DOCX" or ".docx" finds nothing. To let
        /// another file type through OpenFileAsync, add it here in the same form.
        /// </summary>
        [NotNull]
        private static readonly IReadOnlyList<string> SupportedReadOnlyModeExtensions = new List<string>
                                                                                        {
                                                                                            "3g2",
                                                                                            "3gp",
                                                                                            "3gpp",
                                                                                            "3mf",
                                                                                            "abap",
                                                                                            "ada",
                                                                                            "adp",
                                                                                            "ahk",
                                                                                            "ai",
                                                                                            "arw",
                                                                                            "as",
                                                                                            "as3",
                                                                                            "asc",
                                                                                            "ascx",
                                                                                            "asf",
                                                                                            "asm",
                                                                                            "asp",
                                                                                            "avi",
                                                                                            "awk",
                                                                                            "bas",
                                                                                            "bash",
                                                                                            "bash_login",
                                                                                            "bash_logout",
                                                                                            "bash_profile",
                                                                                            "bashrc",
                                                                                            "bat",
                                                                                            "bib",
                                                                                            "bsh",
                                                                                            "build",
                                                                                            "builder",
                                                                                            "c",
                                                                                            "c++",
                                                                                            "capfile",
                                                                                            "cbk",
                                                                                            "cc",
                                                                                            "cfc",
                                                                                            "cfm",
                                                                                            "cfml",
                                                                                            "cl",
                                                                                            "clj",
                                                                                            "cmake",
                                                                                            "cmd",
                                                                                            "coffee",
                                                                                            "cool",
                                                                                            "cpp",
                                                                                            "cpt",
                                                                                            "cpy",
                                                                                            "cr2",
                                                                                            "crw",
                                                                                            "cs",
                                                                                            "cshtml",
                                                                                            "cson",
                                                                                            "csproj",
                                                                                            "css",
                                                                                            "csv",
                                                                                            "ctp",
                                                                                            "cur",
                                                                                            "cxx",
                                                                                            "d",
                                                                                            "dcm",
                                                                                            "dcm30",
                                                                                            "ddl",
                                                                                            "di.dif",
                                                                                            "dic",
                                                                                            "dicm",
                                                                                            "dicom",
                                                                                            "diff",
                                                                                            "disco",
                                                                                            "dml",
                                                                                            "dng",
                                                                                            "doc",
                                                                                            "docm",
                                                                                            "docx",
                                                                                            "dotm",
                                                                                            "dotx",
                                                                                            "dtd",
                                                                                            "dtml",
                                                                                            "dwg",
                                                                                            "el",
                                                                                            "emake",
                                                                                            "eml",
                                                                                            "epub",
                                                                                            "erb",
                                                                                            "erf",
                                                                                            "erl",
                                                                                            "f90",
                                                                                            "f95",
                                                                                            "fbx",
                                                                                            "fs",
                                                                                            "fsi",
                                                                                            "fsscript",
                                                                                            "fsx",
                                                                                            "gemfile",
                                                                                            "gemspec",
                                                                                            "gif",
                                                                                            "gitconfig",
                                                                                            "glb",
                                                                                            "gltf",
                                                                                            "go",
                                                                                            "groovy",
                                                                                            "gvy",
                                                                                            "h",
                                                                                            "h++",
                                                                                            "haml",
                                                                                            "handlebars",
                                                                                            "hbs",
                                                                                            "hcp",
                                                                                            "heic",
                                                                                            "heif",
                                                                                            "hrl",
                                                                                            "hs",
                                                                                            "htc",
                                                                                            "htm",
                                                                                            "html",
                                                                                            "html",
                                                                                            "hxx",
                                                                                            "ico",
                                                                                            "icon",
                                                                                            "idl",
                                                                                            "iim",
                                                                                            "inc",
                                                                                            "inf",
                                                                                            "ini",
                                                                                            "inl",
                                                                                            "ipp",
                                                                                            "irbrc",
                                                                                            "jade",
                                                                                            "jav",
                                                                                            "java",
                                                                                            "jpe",
                                                                                            "jpeg",
                                                                                            "jpg",
                                                                                            "js",
                                                                                            "json",
                                                                                            "jsp",
                                                                                            "jsx",
                                                                                            "key",
                                                                                            "l",
                                                                                            "less",
                                                                                            "lhs",
                                                                                            "lisp",
                                                                                            "log",
                                                                                            "log",
                                                                                            "lst",
                                                                                            "ltx",
                                                                                            "lua",
                                                                                            "m",
                                                                                            "m2ts",
                                                                                            "m4a",
                                                                                            "m4v",
                                                                                            "make",
                                                                                            "markdn",
                                                                                            "markdown",
                                                                                            "markdown",
                                                                                            "md",
                                                                                            "md",
                                                                                            "mdown",
                                                                                            "mef",
                                                                                            "mkdn",
                                                                                            "mkv",
                                                                                            "ml",
                                                                                            "mli",
                                                                                            "mll",
                                                                                            "mly",
                                                                                            "mm",
                                                                                            "mov",
                                                                                            "movie",
                                                                                            "mp3",
                                                                                            "mp4",
                                                                                            "mp4v",
                                                                                            "mrw",
                                                                                            "msg",
                                                                                            "mts",
                                                                                            "mud",
                                                                                            "nef",
                                                                                            "nfo",
                                                                                            "nrw",
                                                                                            "obj",
                                                                                            "odp",
                                                                                            "ods",
                                                                                            "odt",
                                                                                            "opml",
                                                                                            "orf",
                                                                                            "osascript",
                                                                                            "out",
                                                                                            "p",
                                                                                            "pages",
                                                                                            "pano",
                                                                                            "pas",
                                                                                            "patch",
                                                                                            "pdf",
                                                                                            "pef",
                                                                                            "php",
                                                                                            "php2",
                                                                                            "php3",
                                                                                            "php4",
                                                                                            "php5",
                                                                                            "pict",
                                                                                            "pl",
                                                                                            "plist",
                                                                                            "ply",
                                                                                            "pm",
                                                                                            "png",
                                                                                            "pod",
                                                                                            "pot",
                                                                                            "potm",
                                                                                            "potx",
                                                                                            "pp",
                                                                                            "pps",
                                                                                            "ppsm",
                                                                                            "ppsx",
                                                                                            "ppt",
                                                                                            "pptm",
                                                                                            "pptx",
                                                                                            "profile",
                                                                                            "properties",
                                                                                            "ps",
                                                                                            "ps1",
                                                                                            "psb",
                                                                                            "psd",
                                                                                            "pt",
                                                                                            "py",
                                                                                            "pyw",
                                                                                            "r",
                                                                                            "rake",
                                                                                            "rb",
                                                                                            "rbx",
                                                                                            "rc",
                                                                                            "re",
                                                                                            "readme",
                                                                                            "reg",
                                                                                            "rest",
                                                                                            "resw",
                                                                                            "resx",
                                                                                            "rhtml",
                                                                                            "rjs",
                                                                                            "rprofile",
                                                                                            "rpy",
                                                                                            "rss",
                                                                                            "rst",
                                                                                            "rtf",
                                                                                            "rw2",
                                                                                            "rxml",
                                                                                            "s",
                                                                                            "sass",
                                                                                            "scala",
                                                                                            "scm",
                                                                                            "sconscript",
                                                                                            "sconstruct",
                                                                                            "script",
                                                                                            "scss",
                                                                                            "sgml",
                                                                                            "sh",
                                                                                            "shtml",
                                                                                            "sketch",
                                                                                            "sltx",
                                                                                            "sml",
                                                                                            "spm",
                                                                                            "sql",
                                                                                            "stl",
                                                                                            "sty",
                                                                                            "tcl",
                                                                                            "tex",
                                                                                            "text",
                                                                                            "textile",
                                                                                            "tif",
                                                                                            "tiff",
                                                                                            "tld",
                                                                                            "tli",
                                                                                            "tmpl",
                                                                                            "tpl",
                                                                                            "ts",
                                                                                            "txt",
                                                                                            "url",
                                                                                            "vb",
                                                                                            "vi",
                                                                                            "vim",
                                                                                            "vsd",
                                                                                            "vsdx",
                                                                                            "wav",
                                                                                            "webm",
                                                                                            "wma",
                                                                                            "wmv",
                                                                                            "wsdl",
                                                                                            "xaml",
                                                                                            "xbm",
                                                                                            "xcf",
                                                                                            "xd",
                                                                                            "xhtml",
                                                                                            "xls",
                                                                                            "xlsb",
                                                                                            "xlsx",
                                                                                            "xml",
                                                                                            "xoml",
                                                                                            "xsd",
                                                                                            "xsl",
                                                                                            "xslt",
                                                                                            "yaml",
                                                                                            "yaws",
                                                                                            "yml",
                                                                                            "z",
                                                                                            "zip",
                                                                                            "zsh"
                                                                                        };

        /// <summary>
        /// GenerateOpenUrlAsync fills these placeholders in order. {0} is the list's root folder as
        /// an absolute URL, {1} is the file's host-relative path and {2} is whatever GetParentUrl
        /// returns for the file. String.Format inserts the values exactly as they come from
        /// CytefenUrl and the list information. Example: with origin O, root folder /sites/a/Docs
        /// and file path /sites/a/Docs/x.pdf, the link is
        /// O/sites/a/Docs/Forms/AllItems.aspx?id=/sites/a/Docs/x.pdf&amp;parent= followed by the
        /// parent value.
        /// </summary>
        private static readonly string _modernPreviewUrlTemplate = "{0}/Forms/AllItems.aspx?id={1}&parent={2}";

        /// <summary>
        /// Use this factory to get a shared instance. Repeated calls with the same provider object
        /// return the cached client until its 24-hour entry expires. A null provider is rejected
        /// before the cache is touched, so null never becomes a cache key.
        /// </summary>
        [NotNull]
        public static ModernPreviewOpenClient GetOrCreateModernPreviewOpenClientForCytefenHttpClientProvider( [NotNull] CytefenHttpClientProvider cytefenHttpClientProvider )
        {
            if (cytefenHttpClientProvider is null)
            {
                throw new ArgumentNullException( nameof(cytefenHttpClientProvider) );
            }

            // The lambda runs only when the cache has no live entry for this provider. It receives
            // the new cache entry as ce, sets the entry's lifetime, then returns the client to
            // store. Because the expiry is set in this lambda and nowhere else, later cache hits
            // do not change it.
            return PerCytefenHttpClientProviderInstanceCache.GetOrAdd( cytefenHttpClientProvider,
                                                                    ce =>
                                                                    {
                                                                        ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                                                                        return new ModernPreviewOpenClient( cytefenHttpClientProvider );
                                                                    } );
        }

        /// <summary>
        /// The constructor is public, so code can create an instance outside the cache. Such an
        /// instance behaves the same way but is not shared with factory callers. Like the factory,
        /// it rejects a null provider with ArgumentNullException.
        /// </summary>
        public ModernPreviewOpenClient( [NotNull] CytefenHttpClientProvider clientProvider )
        {
            _clientProvider = clientProvider ?? throw new ArgumentNullException( nameof(clientProvider) );
        }

        /// <summary>
        /// The method validates, builds the link and launches it, in that order, so a bad URL fails
        /// before any network request. A blank URL or foreign host throws from IsFileSupported. An
        /// unlisted extension makes IsFileSupported return false, which becomes a
        /// NotSupportedException naming the URL. A file that does not exist surfaces later as
        /// FileNotFoundException from GenerateOpenUrlAsync.
        /// </summary>
        public async Task OpenFileAsync( [NotNull] string fileUrl, [CanBeNull] ILogger logger = null )
        {
            // This is the only place that turns IsFileSupported's false result into an exception.
            // The method's other two failure cases already throw inside IsFileSupported itself.
            if (!IsFileSupported( fileUrl ))
            {
                throw new NotSupportedException( "Unable to open file " + fileUrl + ". Extension of file is not supported" );
            }

            // This await has no ConfigureAwait(false), unlike the awaits inside
            // GenerateOpenUrlAsync. StartProcess therefore continues on the caller's
            // synchronization context when there is one. Anything StartProcess throws is not
            // caught here and reaches the caller of OpenFileAsync unchanged.
            var link = await GenerateOpenUrlAsync( fileUrl, logger );
            ProcessStarter.StartProcess(link); //let error be visible directly
        }

        /// <summary>
        /// Returns false only when the extension is not listed. The other two failure cases throw
        /// rather than return false, so a caller that only wants a yes-or-no answer must catch.
        /// Example: a whitespace string throws ArgumentNullException, a URL on any host outside
        /// .sharepoint.com throws a plain Exception, and a .sharepoint.com URL for report.docx
        /// returns true because docx is listed.
        /// </summary>
        public bool IsFileSupported( [NotNull] string fileUrl )
        {
            // Null, empty and whitespace-only strings are all treated alike and raise
            // ArgumentNullException, before any URL parsing is tried.
            if (string.IsNullOrWhiteSpace( fileUrl ))
            {
                throw new ArgumentNullException( nameof(fileUrl) );
            }

            // ReSharper disable once AssignNullToNotNullAttribute
            if (!((CytefenUrl)fileUrl).GetUrlWithoutQueryString().HostName.ToLower().EndsWith( ".sharepoint.com" ))
            {
                // This is reached when the host name, lowercased after the query string is
                // removed, does not end in .sharepoint.com. The test is a suffix match that
                // includes the leading dot, so any subdomain passes and letter case does not
                // matter. A host of exactly sharepoint.com fails, because it lacks the dot before
                // the suffix.
                throw new Exception( "Invalid Modern Preview file url " + fileUrl );
            }

            // The extension is taken from the whole URL string and compared as-is. The true
            // argument is passed to GetFileExtension unchanged. To count as supported, the
            // returned string must equal one of the list entries character for character.
            var extension = FileNameTools.GetFileExtension( fileUrl, true );
            // IReadOnlyList has no Contains of its own, so this is LINQ's Contains. Here it
            // reaches List<string>.Contains, a linear search with the default ordinal,
            // case-sensitive string comparison.
            return SupportedReadOnlyModeExtensions.Contains( extension );
        }

        /// <summary>
        /// Produces the preview link from two lookups: the file must exist, and the list that holds
        /// it supplies the root folder. The file URL must be absolute, because its origin becomes
        /// the start of the returned link. The method does not check the host or extension; that
        /// happens only when it is reached through OpenFileAsync.
        /// </summary>
        public async Task<string> GenerateOpenUrlAsync( [NotNull] string fileUrl, [CanBeNull] ILogger logger = null )
        {
            // The file lookup uses this instance's client provider. The logger passed in reaches
            // only this file lookup; the list lookup below is called without it.
            var fileColl = FileOperationProvider.GetOrCreateFileOperationProviderForClientProvider( _clientProvider );

            var fileInfo = await fileColl.GetFileInformationAsync( fileUrl, logger )
                                         .ConfigureAwait( false );

            // Checked before the list lookup, so a missing file fails with FileNotFoundException
            // carrying the URL instead of going on to build a link.
            if (!fileInfo.Exists)
            {
                throw new FileNotFoundException( "File " + fileUrl + " does not exist" );
            }

            // This provider comes from the same client provider as the file lookup, so both
            // requests go through the provider this client belongs to.
            var listOperationProvider = ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider( _clientProvider );

            // The list is found from the file URL itself. Only list.RootFolder.ServerRelativeUrl
            // is used from the result, as the tail of the link's first placeholder.
            ListInformation list = await listOperationProvider.GetListInformationAsync( fileUrl )
                                                              .ConfigureAwait( false );

            var url = (CytefenUrl)fileUrl;
            // Origin and root folder are joined by plain string concatenation, with no separator
            // added, so the server-relative URL's own leading slash provides it. Example: origin O
            // and root folder /sites/a/Docs give O/sites/a/Docs.
            string sharepointUrlAuthority = url.GetOrigin() + list.RootFolder.ServerRelativeUrl;
            // The file path and its parent path both come from the same parsed CytefenUrl. They
            // become the id and parent values in the link's query string.
            var fileHostRelativeSlashSep = url.GetHostRelativeUrl();
            var fileParentHostRelativeSlashSep = url.GetParentUrl();

            // The argument order must match the template's {0}, {1} and {2}: list root first, then
            // the file path, then the parent path.
            var link = String.Format( _modernPreviewUrlTemplate,
                                      sharepointUrlAuthority,
                                      fileHostRelativeSlashSep,
                                      fileParentHostRelativeSlashSep );

            // The link is returned, not launched, so callers can show, store or open it
            // themselves; only OpenFileAsync passes it to StartProcess.
            return link;
        }
    }
}
