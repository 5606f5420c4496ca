/*
 * Supplies a lookup from file extension to the icon name used for it, such as mdb to accdb, tgz to
 * archive, md to code and jpeg to photo. The data is written as icon name to a list of extensions
 * and flattened once, on first use, into the reverse dictionary. IconByCdnProvider reads it after
 * lowercasing an extension and stripping its dot, and uses genericfile when the extension is not
 * present. An icon name need not be an extension itself: zip maps to zip, but neither archive nor
 * code appears in any extension list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cytefen.Restful.Shenanigans.Browsing.Icons
{
    /// <summary>
    /// Entries must be lowercase and carry no leading dot. The dictionary uses the default
    /// case-sensitive string comparer, and callers look up lowercased, dot-free text, so an entry
    /// written as DOCX or .docx would never be matched. A new icon name placed here is used as is
    /// to fill the CDN template.
    /// </summary>
    internal class IconExtensionMappingList
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safety mode runs the factory once, even under
        /// concurrent first reads, and keeps the result. If the factory throws, the same exception
        /// is rethrown on every later read. SelectMany turns each icon entry into one
        /// extension-to-icon pair per listed extension, and ToDictionary collects them. Example:
        /// the accdb entry with accdb and mdb yields accdb to accdb and mdb to accdb. ToDictionary
        /// throws ArgumentException if one extension appears under two icons, so a new extension
        /// must not already be listed elsewhere.
        /// </summary>
        private static readonly Lazy<Dictionary<string, string>> LazyExtensionMappings =
            new(() => new Dictionary<string, List<string>>
            {
                { "accdb", new[] { "accdb", "mdb" }.ToList() },
                {
                    "archive", new[] { "7z", "ace", "arc", "arj", "dmg", "gz", "iso", "lzh", "pkg", "rar", "sit", "tgz", "tar", "z" }.ToList()
                },
                {
                    "audio",
                    new[]
                        {
                            "aif", "aiff", "aac", "alac", "amr", "ape", "au", "awb", "dct", "dss", "dvf", "flac", "gsm", "m4a", "m4p",
                            "mid", "mmf", "mp3", "oga", "ra", "rm", "wav", "wma", "wv"
                        }.ToList()
                },
                {
                    "calendar", new[] { "ical", "icalendar", "ics", "ifb", "vcs" }.ToList()
                },
                {
                    "classifier", new[] { "classifier" }.ToList()
                },
                {
                    "clipchamp", new[] { "clipchamp" }.ToList()
                },
                {
                    "code",
                    new[]
                        {
                            "abap", "ada", "adp", "ahk", "as", "as3", "asc", "ascx", "asm", "asp", "awk", "bash", "bash_login", "bash_logout",
                            "bash_profile", "bashrc", "bat", "bib", "bsh", "build", "builder", "c", "cbl", "c++", "capfile", "cc", "cfc",
                            "cfm", "cfml", "cl", "clj", "cls", "cmake", "cmd", "coffee", "config", "cpp", "cpt", "cpy", "cs", "cshtml",
                            "cson", "csproj", "css", "ctp", "cxx", "d", "ddl", "di", "disco", "dml", "dtd", "dtml", "el", "emakefile", "erb",
                            "erl", "f", "f90", "f95", "fs", "fsi", "fsscript", "fsx", "gemfile", "gemspec", "gitconfig", "go", "groovy",
                            "gvy", "h", "h++", "haml", "handlebars", "hbs", "hcp", "hh", "hpp", "hrl", "hs", "htc", "hxx", "idl", "iim",
                            "inc", "inf", "ini", "inl", "ipp", "irbrc", "jade", "jav", "java", "js", "json", "jsp", "jsproj", "jsx", "l",
                            "less", "lhs", "lisp", "log", "lst", "ltx", "lua", "m", "mak", "make", "manifest", "master", "md", "markdn",
                            "markdown", "mdown", "mkdn", "ml", "mli", "mll", "mly", "mm", "mud", "nfo", "opml", "osascript", "p", "pas",
                            "patch", "php", "php2", "php3", "php4", "php5", "phtml", "pl", "pm", "pod", "pp", "profile", "ps1", "ps1xml",
                            "psd1", "psm1", "pss", "pt", "py", "pyw", "r", "rake", "rb", "rbx", "rc", "rdf", "re", "reg", "rest", "resw",
                            "resx", "rhtml", "rjs", "rprofile", "rpy", "rss", "rst", "ruby", "rxml", "s", "sass", "scala", "scm", "sconscript",
                            "sconstruct", "script", "scss", "sgml", "sh", "shtml", "sml", "svn-base", "swift", "sql", "sty", "tcl", "tex",
                            "textile", "tld", "tli", "tmpl", "tpl", "vb", "vi", "vim", "vmg", "webpart", "wsp", "wsdl", "xhtml", "xoml",
                            "xsd", "xslt", "yaml", "yaws", "yml", "zsh"
                        }.ToList()
                },
                {
                    "csv", new[] { "csv" }.ToList()
                },
                {
                    "docx", new[] { "doc", "docm", "docx", "docb" }.ToList()
                },
                {
                    "dotx", new[] { "dot", "dotm", "dotx" }.ToList()
                },
                {
                    "exe",
                    new[] { "application", "appref-ms", "apk", "app", "appx", "exe", "ipa", "msi", "xap" }.ToList()
                },
                {
                    "font", new[] { "ttf", "otf", "woff" }.ToList()
                },
                {
                    "html", new[] { "htm", "html", "mht" }.ToList()
                },
                {
                    "ipynb", new[] { "nnb", "ipynb" }.ToList()
                },
                {
                    "link", new[] { "lnk", "link", "url", "website", "webloc" }.ToList()
                },
                {
                    "loop", new[] { "fluid", "loop", "note" }.ToList()
                },
                {
                    "officescript", new[] { "osts" }.ToList()
                },
                {
                    "mpp", new[] { "mpp" }.ToList()
                },
                {
                    "mpt", new[] { "mpt" }.ToList()
                },
                {
                    "one", new[] { "one" }.ToList()
                },
                {
                    "onetoc", new[] { "ms-one-stub", "onetoc", "onetoc2", "onepkg" }.ToList()
                },
                {
                    "pdf", new[] { "pdf" }.ToList()
                },
                {
                    "photo",
                    new[]
                        {
                            "arw", "bmp", "cr2", "crw", "dic", "dicm", "dcm", "dcm30", "dcr", "dds", "dib", "dng", "erf", "gif", "heic",
                            "heif", "ico", "jfi", "jfif", "jif", "jpe", "jpeg", "jpg", "jxr", "kdc", "mrw", "nef", "orf", "pct", "pict",
                            "png", "pns", "psb", "psd", "raw", "tga", "tif", "tiff", "wdp"
                        }.ToList()
                },
                {
                    "potx",
                    new[] { "pot", "potm", "potx" }.ToList()
                },
                {
                    "powerbi", new[] { "pbids", "pbix" }.ToList()
                },
                {
                    "ppsx",
                    new[] { "pps", "ppsm", "ppsx" }.ToList()
                },
                {
                    "pptx",
                    new[] { "ppt", "pptm", "pptx", "sldx", "sldm" }.ToList()
                },
                {
                    "presentation",
                    new[] { "odp", "gslides", "key" }.ToList()
                },
                {
                    "pub",
                    new[] { "pub" }.ToList()
                },
                {
                    "spo",
                    new[] { "aspx" }.ToList()
                },
                {
                    "spreadsheet",
                    new[] { "odc", "ods", "gsheet", "numbers", "tsv" }.ToList()
                },
                {
                    "rtf", new[] { "epub", "gdoc", "odt", "rtf", "wri", "pages" }.ToList()
                },
                {
                    "sysfile",
                    new[]
                        {
                            "bak", "bin", "cab", "cache", "cat", "cer", "class", "dat", "db", "dbg", "dl_", "dll", "ithmb", "jar", "kb",
                            "ldt", "lrprev", "pkpass", "ppa", "ppam", "pdb", "rom", "thm", "thmx", "vsl", "xla", "xlam", "xlb", "xll"
                        }.ToList()
                },
                {
                    "txt", new[] { "dif", "diff", "readme", "out", "plist", "properties", "text", "txt" }.ToList()
                },
                {
                    "vector",
                    new[]
                        {
                            "ai", "ait", "cvs", "dgn", "gdraw", "pd", "emf", "eps", "fig", "ind", "indd", "indl", "indt", "indb", "ps", "svg",
                            "svgz", "wmf", "oxps", "xps", "xd", "sketch"
                        }.ToList()
                },
                {
                    "video",
                    new[]
                        {
                            "3g2", "3gp", "3gp2", "3gpp", "asf", "avi", "dvr-ms", "flv", "m1v", "m4v", "mkv", "mod", "mov", "mm4p", "mp2",
                            "mp2v", "mp4", "mp4v", "mpa", "mpe", "mpeg", "mpg", "mpv", "mpv2", "mts", "ogg", "qt", "swf", "ts", "vob", "webm",
                            "wlmp", "wm", "wmv", "wmx"
                        }.ToList()
                },
                {
                    "vsdx",
                    new[] { "vdx", "vsd", "vsdm", "vsdx", "vsw", "vdw" }.ToList()
                },
                {
                    "vssx", new[] { "vss", "vssm", "vssx" }.ToList()
                },
                {
                    "vstx", new[] { "vst", "vstm", "vstx", "vsx" }.ToList()
                },
                {
                    "whiteboard", new[] { "whiteboard", "wbtx" }.ToList()
                },
                {
                    "xlsx",
                    new[] { "xlc", "xls", "xlsb", "xlsm", "xlsx", "xlw" }.ToList()
                },
                {
                    "xltx",
                    new[] { "xlt", "xltm", "xltx" }.ToList()
                },
                {
                    "xml", new[] { "xaml", "xml", "xsl" }.ToList()
                },
                {
                    "xsn", new[] { "xsn" }.ToList()
                },
                {
                    "zip", new[] { "zip" }.ToList()
                }
            }
                .SelectMany(iconMapping => iconMapping.Value.Select(@extension => new KeyValuePair<string, string>(@extension, iconMapping.Key)))
                .ToDictionary(keyPair => keyPair.Key, keyPair => keyPair.Value));

        /// <summary>
        /// Every read returns the same Dictionary instance, so a change made through it is seen by
        /// all later lookups, including those in IconByCdnProvider. The indexer throws
        /// KeyNotFoundException for a key that is not listed, which is why the provider checks
        /// ContainsKey first. For example, Mappings["tgz"] is archive, while TGZ and .tgz are
        /// absent.
        /// </summary>
        public static Dictionary<string, string> Mappings => LazyExtensionMappings.Value;
    }
}
