using System;
using System.IO;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Authentication;
using CytefenServices;
using Microsoft365;
using SignIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cytefen.Connect.Controllers.Tests
{
    /// <summary>
    /// Signs UserCache's user in (stubs/SignIn writes the token cache before the provider is created), starts the
    /// Microsoft 365 stand-in (Graph) on 5745 and the services stand-in on App.config's four addresses, and sets the
    /// context as the program's start does: the e-mail from Graph, the tenant from Graph's root site. The customer and
    /// user ids, which the licence check gives, are set as they stand behind that check.
    /// </summary>
    internal static class SignedInServices
    {
        internal const string GraphUrl = "http://127.0.0.1:5745/";
        internal const string TenantUrl = "http://127.0.0.1:5745";
        internal const int CompanyId = 42;

        private static readonly string[] Prefixes = { "http://127.0.0.1:5901/", "http://127.0.0.1:5902/", "http://127.0.0.1:5903/", "http://127.0.0.1:5904/" };

        private static CytefenServicesServer _services;

        internal static string StateFolder { get; private set; }

        /// <summary>The services' state, as the stand-in keeps it.</summary>
        internal static Store Store => _services.Store;

        internal static void Start()
        {
            var folder = Path.Combine(Configuration.UserAppDataFolder, "servers");
            Directory.CreateDirectory(Path.Combine(folder, "tenant"));
            File.WriteAllText(Path.Combine(folder, "tenant", "tenant.json"),
                "{ \"users\": [ { \"id\": \"u1\", \"displayName\": \"Ann\", \"mail\": \"" + UserCache.Email + "\", \"userPrincipalName\": \"" + UserCache.Email + "\", \"oneDrive\": \"/personal/ann_contoso_com\" } ] }");
            StateFolder = Path.Combine(folder, "services");
            Directory.CreateDirectory(Path.Combine(StateFolder, "versions"));
            File.WriteAllText(Path.Combine(StateFolder, "customers.json"),
                "[ { \"CustomerId\": 42, \"Name\": \"Contoso\", \"TenantId\": \"" + TenantUrl + "\" }, { \"CustomerId\": 43, \"Name\": \"Contoso Legal\", \"TenantId\": \"" + TenantUrl + "\" }, { \"CustomerId\": 50, \"Name\": \"Fabrikam\", \"TenantId\": \"http://127.0.0.1:5999\" } ]");

            Configuration.CytefenTokenCachePathAndFileName = Path.Combine(Configuration.UserAppDataFolder, Configuration.CytefenTokenCacheFileName);
            SignedInUser.WriteCache(UserCache.Email, GraphUrl, Configuration.CytefenTokenCachePathAndFileName);
            new Microsoft365Server(Path.Combine(folder, "tenant"), GraphUrl).Start();
            StartServices();

            CytefenConnectContext.Instance.UserEmailId = CytefenConnectHttpClientsProvider.Instance.GetLoggedInUserEmail().GetAwaiter().GetResult();
            CytefenConnectContext.Instance.TenantUrl = CytefenConnectHttpClientsProvider.Instance.GetTenantUrl().GetAwaiter().GetResult();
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
