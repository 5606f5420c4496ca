/*
 * Checks the scopes that ScopeUtilities.GetScope returns for each ApiName. A product API gets
 * exactly one scope, which is the tenant address followed by its app id and "/.default". Graph
 * gets its configured URL list passed on unchanged, with no "/.default" suffix added. An API that
 * needs no token gets an empty list.
 */
using System.Linq;
using Cytefen.Connect.Common.Constants;
using Xunit;
using ApiName = Cytefen.Connect.Common.Constants.CytefenCommonConstants.ApiName;

namespace Cytefen.Connect.Common.Tests
{
    public class ScopeUtilitiesTests
    {
        // The APIs the controllers' HTTP clients ask scopes for (their other names are aliases of these values).
        [Theory]
        [InlineData(ApiName.Customer, "CONTACTS_API_APP_ID")]
        [InlineData(ApiName.Logging, "EMAIL_TRACKING_API_APP_ID")]
        [InlineData(ApiName.Settings, "SETTINGS_API_APP_ID")]
        [InlineData(ApiName.License, "LICENSE_API_APP_ID")]
        public void ProductApiScopeIsItsAppIdDefault(ApiName api, string appId)
        {
            var scope = Assert.Single(ScopeUtilities.GetScope(api));

            Assert.Equal("https://tenant.example/" + appId + "/.default", scope);
        }

        [Fact]
        public void GraphScopesAreHandedOnWithoutDefaultSuffix()
        {
            var scopes = ScopeUtilities.GetScope(ApiName.Graph);

            Assert.Equal(CytefenCommonConstants.AzureAuthentication.GraphUrl, scopes);
            Assert.Contains("https://graph.microsoft.com/User.Read.All", scopes);
            Assert.DoesNotContain(scopes, s => s.EndsWith("/.default"));
        }

        [Fact]
        public void ApiWithoutTokenGetsNoScopes()
        {
            Assert.Empty(ScopeUtilities.GetScope(ApiName.Lormenex));
        }
    }
}
