using System.Collections.Generic;
using System.Linq;
using Cytefen.Connect.Azure.Base;

namespace Cytefen.Connect.Common.Constants
{
    /// <summary>
    /// Names of the product's web APIs and the sign-in values shared by the authentication code.
    /// </summary>
    public static class CytefenCommonConstants
    {
        /// <summary>
        /// One value per API. The code names some APIs in more than one way; those names are
        /// aliases of one value, so they get the same client, base address and scopes.
        /// </summary>
        public enum ApiName
        {
            /// <summary>Lormenex: plain client, no base address and no token.</summary>
            Lormenex,

            Graph,

            /// <summary>Contacts and companies API ("ApiServiceHostUrl").</summary>
            Customer,
            Contacts = Customer,
            Application = Customer,
            ContactApi = Customer,
            BauContactsApi = Customer,
            CytefenIntelligentApi = Customer,
            CytefenConnect = Customer,
            OutlookAddIn = Customer,

            /// <summary>Settings API ("SettingsServiceBaseAddress").</summary>
            Settings,
            settings = Settings,
            Api = Settings,

            /// <summary>Licence API ("LicenseApiBaseUrl").</summary>
            License,
            AdminLicensing = License,

            /// <summary>E-mail tracking API ("EmailTrackingServiceBaseAddress").</summary>
            Logging,
            EmailTracking = Logging,
        }

        public static class AzureAuthentication
        {
            /// <summary>
            /// Comma-separated; each scope is put after SettingsEmailServiceResourceID.
            /// </summary>
            public static readonly string SettingsServiceScopes = Configuration.EmailServiceScopes;

            public static readonly string SettingsEmailServiceResourceID = Configuration.SettingsServiceResourceID;

            /// <summary>
            /// Microsoft Graph scopes, each a full scope URL, so they are used as they are.
            /// </summary>
            public static readonly IReadOnlyList<string> GraphUrl = Configuration.GraphServiceScopes
                .Split(',')
                .Select(scope => "https://graph.microsoft.com/" + scope.Trim())
                .ToList();
        }
    }
}
