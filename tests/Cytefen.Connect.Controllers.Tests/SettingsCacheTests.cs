using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.ViewModel.Model;
using Newtonsoft.Json;
using Xunit;

namespace Cytefen.Connect.Controllers.Tests
{
    /// <summary>
    /// Admin settings and the licence as the controllers keep them in the user's cache folder.
    /// </summary>
    public class SettingsCacheTests
    {
        [Fact]
        public async Task XmlParserReadsElementsOfAnEscapedAdminSettingsTag()
        {
            // The tag value as the settings API stores it: a quoted string with escaped quotes
            // and literal \n pairs.
            var tagValue = "\"<Root><A x=\\\"1\\\" />\\n<A x=\\\"2\\\" /></Root>\"";
            var settingXml = new XElement("Settings", new XElement("SearchSettings", new XAttribute("Value", tagValue))).ToString();
            UserCache.Write(Configuration.SettingsCacheFileName, JsonConvert.SerializeObject(new Setting { SettingXml = settingXml }), "admin");

            var second = await XmlParser.LoadElementFromCytefenSettings("SearchSettings", "/Root/A[@x='2']");
            var all = await XmlParser.LoadMultipleElementsFromCytefenSettings("SearchSettings", "/Root/A");
            var missingTag = await XmlParser.LoadElementFromCytefenSettings("NoSuchTag", "/Root/A");

            Assert.Equal("2", (string)second.Attribute("x"));
            Assert.Equal(new[] { "1", "2" }, all.Select(a => (string)a.Attribute("x")));
            Assert.Null(missingTag);
        }

        [Fact]
        public async Task CachedLicenceIsUsedOnlyWhileItHasNotExpired()
        {
            var valid = new CheckUserLicenseResponse { IsValid = true, ResponseCode = 101, CustomerId = 42, EndDate = DateTimeOffset.Now.AddDays(30) };
            UserCache.Write(Configuration.UserLicenseCacheFileName, JsonConvert.SerializeObject(valid));
            Assert.Equal(101, (await LicenseController.Instance.GetLicenseAsync()).ResponseCode);

            // Code 106 is exempt from the expiry test.
            var exempt = new CheckUserLicenseResponse { IsValid = true, ResponseCode = 106, EndDate = DateTimeOffset.Now.AddDays(-1) };
            UserCache.Write(Configuration.UserLicenseCacheFileName, JsonConvert.SerializeObject(exempt));
            Assert.Equal(106, (await LicenseController.Instance.GetLicenseAsync()).ResponseCode);

            // An expired licence is not trusted: it is asked for again at the licence service,
            // which refuses, so the expired one is never handed out.
            var expired = new CheckUserLicenseResponse { IsValid = true, ResponseCode = 101, EndDate = DateTimeOffset.Now.AddDays(-1) };
            UserCache.Write(Configuration.UserLicenseCacheFileName, JsonConvert.SerializeObject(expired));
            Assert.False((await LicenseController.Instance.GetLicenseAsync()).IsValid);
        }
    }
}
