/*
 * Pins the string rules for SharePoint URLs and names: escaping for REST parameters, the
 * normalised form that serves as a cache key, and which file and folder names SharePoint Online
 * accepts.
 */
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Tools;
using Xunit;

namespace Cytefen.Restful.Shenanigans.Tests
{
    public class UrlAndNameRulesTests
    {
        [Fact]
        public void RestParametersAreEncodedQuotesFirstThenPercentEscapes()
        {
            // Single quotes are doubled, and &, # and % are percent-escaped while the space stays
            // as it is; the trailing slash is dropped.
            Assert.Equal("/sites/O''Neil/A%26B %2310%25", "/sites/O'Neil/A&B #10%/".EncodeValueForRestDecodedUrlParameter());
            Assert.Equal("it''s", "it's".EncodeValueForRestStringParameter());
        }

        [Fact]
        public void CacheKeysIgnoreCaseQueryAndTrailingSlash()
        {
            // Lower-cased, with the query and the trailing slash removed and the scheme and host
            // kept.
            Assert.Equal("https://127.0.0.1/sites/s/docs", UrlNormalization.NormalizeAbsoluteUrlForKeyUsage("https://127.0.0.1/sites/S/Docs/?a=1"));
            // The relative form also drops the scheme and host.
            Assert.Equal("/sites/s/docs", UrlNormalization.NormalizeRelativeUrlForKeyUsage("https://127.0.0.1/sites/S/Docs/"));
        }

        /// <summary>
        /// The rejected names are those with a colon, a question mark, a leading space or a ~$
        /// prefix, the device name con, names containing _vti_, and the empty string.
        /// </summary>
        [Theory]
        [InlineData("Report 2024.msg", true)]
        [InlineData("a:b.msg", false)]
        [InlineData("what?.docx", false)]
        [InlineData(" leading.txt", false)]
        [InlineData("~$lock.docx", false)]
        [InlineData("con", false)]
        [InlineData("x_vti_y", false)]
        [InlineData("", false)]
        public void SharePointOnlineNameRules(string name, bool legal)
        {
            Assert.Equal(legal, SharePointOnlineFileFolderNameSanitation.IsNameLegal(name));
        }
    }
}
