using System;
using System.IO;
using System.Linq;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Authentication;
using CytefenServices;
using Microsoft365;
using SignIn;

namespace Cytefen.Connect.Controllers.Tests
{
    /// <summary>
    /// Signs a user in (stubs/SignIn writes the token cache in Configuration.UserAppDataFolder before the provider is
    /// created), starts the Microsoft 365 stand-in (Graph) at App.config's GraphBaseUrl and the services stand-in on
    /// App.config's four service addresses, and sets the context as the program's start does: the e-mail from Graph,
    /// the tenant from Graph's root site. The customer and user ids, which the licence check gives, are set as they
    /// stand behind that check. Shared by the test projects that use the services (linked).
    /// </summary>
    internal static class SignedInServices
    {
        internal const int CompanyId = 42;

        private static readonly string[] Prefixes = new[] { "SettingsServiceBaseAddress", "LicenseApiBaseUrl", "ApiServiceHostUrl", "EmailTrackingServiceBaseAddress" }
            .Select(key => System.Configuration.ConfigurationManager.AppSettings[key]).Distinct().ToArray();

        /// <summary>The tenant's root site: the Microsoft 365 stand-in's address.</summary>
        internal static string TenantUrl { get; } = System.Configuration.ConfigurationManager.AppSettings["GraphBaseUrl"].Replace("/v1.0", string.Empty);

        private static CytefenServicesServer _services;

        internal static string StateFolder { get; private set; }

        /// <summary>The services' state, as the stand-in keeps it.</summary>
        internal static Store Store => _services.Store;

        internal static void Start(string email, string customerId)
        {
            var folder = Path.Combine(Configuration.UserAppDataFolder, "servers");
            Directory.CreateDirectory(Path.Combine(folder, "tenant"));
            File.WriteAllText(Path.Combine(folder, "tenant", "tenant.json"),
                "{ \"users\": [ { \"id\": \"u1\", \"displayName\": \"Ann\", \"mail\": \"" + email + "\", \"userPrincipalName\": \"" + email + "\", \"oneDrive\": \"/personal/ann_contoso_com\" } ] }");
            StateFolder = Path.Combine(folder, "services");
            Directory.CreateDirectory(Path.Combine(StateFolder, "versions"));
            File.WriteAllText(Path.Combine(StateFolder, "customers.json"),
                "[ { \"CustomerId\": 42, \"Name\": \"Contoso\", \"TenantId\": \"" + TenantUrl + "\" }, { \"CustomerId\": 43, \"Name\": \"Contoso Legal\", \"TenantId\": \"" + TenantUrl + "\" }, { \"CustomerId\": 50, \"Name\": \"Fabrikam\", \"TenantId\": \"http://127.0.0.1:5999\" } ]");

            Configuration.CytefenTokenCachePathAndFileName = Path.Combine(Configuration.UserAppDataFolder, Configuration.CytefenTokenCacheFileName);
            SignedInUser.WriteCache(email, TenantUrl + "/", Configuration.CytefenTokenCachePathAndFileName);
            new Microsoft365Server(Path.Combine(folder, "tenant"), TenantUrl + "/").Start();
            StartServices();

            CytefenConnectContext.Instance.UserEmailId = CytefenConnectHttpClientsProvider.Instance.GetLoggedInUserEmail().GetAwaiter().GetResult();
            CytefenConnectContext.Instance.TenantUrl = CytefenConnectHttpClientsProvider.Instance.GetTenantUrl().GetAwaiter().GetResult();
            CytefenConnectContext.Instance.CustomerId = customerId;
            CytefenConnectContext.Instance.ConnectedCompanyId = CompanyId;
            CytefenConnectContext.Instance.UserId = 1;
        }

        private static void StartServices()
        {
            _services = new CytefenServicesServer(StateFolder, Prefixes);
            _services.Start();
        }

        /// <summary>Runs a call while the services are down (stopped), then starts them again on the same state.</summary>
        internal static T WhileDown<T>(Func<T> call)
        {
            _services.Dispose();
            try
            {
                return call();
            }
            finally
            {
                StartServices();
            }
        }
    }
}
