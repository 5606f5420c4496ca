/*
 * Checks CytefenUrl's split of a URL into protocol, host, folders, file and query, its port
 * handling, and UrlTools' helpers for combining, relativising and cutting URLs.
 */
using Cytefen.UrlUtilities;
using Cytefen.UrlUtilities.Exceptions;
using Xunit;

namespace Cytefen.UrlUtilities.Tests
{
    public class UrlTests
    {
        [Fact]
        public void CytefenUrlSplitsIntoItsParts()
        {
            var url = new CytefenUrl("https://tenant.example/sites/team/Shared%20Documents/report.final.docx?web=1&a=b");

            Assert.Equal("https", url.Protocol);
            Assert.Equal("tenant.example", url.HostName);
            // Folders keep their percent-encoding. The extension is taken after the last dot, so
            // report.final.docx gives docx.
            Assert.Equal(new[] { "sites", "team", "Shared%20Documents" }, url.Folders);
            Assert.Equal("report.final.docx", url.File);
            Assert.Equal("docx", url.FileExtension.TrimStart('.'));
            Assert.Contains(("web", "1"), url.QueryParameters);
            Assert.True(url.IsAbsolute);
            Assert.Equal("/sites/team/Shared%20Documents/report.final.docx", url.GetUrlWithoutQueryString().GetHostRelativeUrl().ToString());
        }

        [Fact]
        public void PortIsSplitFromTheHostName()
        {
            // Setting Port replaces the URL's 8080 when the URL is written out, and HostName never
            // includes the port.
            var url = new CytefenUrl("http://127.0.0.1:8080/sites/a") { Port = 9090 };

            Assert.Equal("127.0.0.1", url.HostName);
            Assert.Equal("http://127.0.0.1:9090/sites/a", url.ToString());
        }

        [Fact]
        public void CombinesAndRelativisesUrls()
        {
            // Surrounding spaces and slashes are trimmed, the null part is dropped, and the parts
            // are joined with single slashes.
            Assert.Equal("https://t/sites/a/b/c", UrlTools.CombineUrls("https://t/sites/ ", "/a/", "b/", null, "/c"));
            // The base's "/A" matches "/a" despite the case difference, and the relative result
            // has no leading slash.
            Assert.Equal("b/c", UrlTools.MakeUrlRelativeToBaseUrl("https://t/A/x", "https://t/a/b/c"));
            Assert.Equal("https://t:81", UrlTools.GetHostUrl("https://t:81/a/b"));
            // The trailing slash ends the last segment, so the parent of a/b/ is a/, keeping its
            // slash.
            Assert.Equal("https://t/a/", UrlTools.GetParentFolderUrl("https://t/a/b/"));
        }

        [Fact]
        public void RelativeUrlIsRejectedWhereAbsoluteIsNeeded()
        {
            // GetHostUrl needs a host, so a relative URL throws instead of returning an empty
            // host.
            Assert.Throws<OnlySupportsAbsoluteUrlsException>(() => UrlTools.GetHostUrl("/sites/a"));
        }
    }
}
