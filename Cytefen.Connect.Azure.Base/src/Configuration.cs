/*
 * Holds the fixed sign-in settings for a multi-tenant Azure AD app registration, the file names of
 * the local caches, the full paths of the token cache files, and the resource IDs and scopes
 * requested. Every value is a static field set when the type is first used. Several fields are
 * built from fields declared above them, so their textual order matters. Nothing here reads or
 * writes files; it only supplies names and paths.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Identity.Client;

namespace Cytefen.Connect.Azure.Base
{
    public static class Configuration
    {
        public static readonly string AadInstance = "https://login.microsoftonline.com/{0}";

        public static readonly AadAuthorityAudience Tenant = AadAuthorityAudience.AzureAdMultipleOrgs;
        public static readonly string ClientId = "00000000-0000-0000-0000-000000000000";
        /// <summary>
        /// The enum value is formatted by name into the {0} slot, so the authority ends in
        /// "/AzureAdMultipleOrgs". This works only because AadInstance and Tenant are declared
        /// above, and static initializers run in declaration order.
        /// </summary>
        public static readonly string Authority = String.Format(CultureInfo.InvariantCulture, AadInstance, Tenant);

        // provided by the sample, when you register the application, you need to match this url
        public static readonly string RedirectUrl = "http://localhost:44356";

        /// <summary>
        /// Resolves to the current user's roaming application data folder with two subfolders
        /// appended. It is public and writable, but the PathAndFileName fields below copy its value
        /// once at type initialization, so reassigning it later does not move them.
        /// </summary>
        public static string UserAppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cytefen AS", "Cytefen Connect");

        public static string GraphTokenCacheFileName = @"CytefenConnectTokenCache.Graph.msalcache.bin3";
        public static string SPTokenCacheFileName = @"CytefenConnectTokenCache.SP.msalcache.bin3";
        public static string CaseModuleTokenCacheFileName = @"CytefenConnectTokenCache.Case.msalcache.bin3";
        public static string EmailTrackingTokenCacheFileName = @"CytefenConnectTokenCache.EmailTracking.msalcache.bin3";
        /// <summary>
        /// The doubled braces stay literal in this verbatim string and are carried unchanged into
        /// GenericTokenCachePathAndFileName; nothing in this class substitutes them.
        /// </summary>
        public static string GenericTokenCacheFileName = @"CytefenConnectTokenCache.{{domain}}.bin3";
        public static string CytefenTokenCacheFileName = @"CytefenConnectTokenCache.msalcache.bin3";
        public static string MailGraphTokenCacheFileName = @"CytefenConnectTokenCache.MailGraph.msalcache.bin3";
        public static string QuickAccessTeamsCacheFileName = @"CytefenConnectQuickAccessTeamsCache.bin3";
        public static string EmailInlineAttachmentsCacheFileName = @"CytefenConnectEmailInlineAttachmentsCache.bin3";
        /// <summary>
        /// Holds two placeholders, which, like the other doubled-brace names, are left unfilled
        /// here.
        /// </summary>
        public static string SettingsCacheFileName = @"CytefenConnectSettingsCache.{{type}}.{{customerId}}.bin3";
        public static string QuickAccessPinnedFoldersCacheFileName = @"CytefenConnectQuickAccessPinnedFoldersCache.{{customerId}}.bin3";
        public static string QuickAccessRecentFoldersCacheFileName = @"CytefenConnectQuickAccessRecentFoldersCache.{{customerId}}.bin3";
        public static string UserLicenseCacheFileName = @"CytefenConnectUserLicenseCache.bin3";
        public static string QuickAccessMyOneDriveCacheFileName = @"CytefenConnectQuickAccessOneDriveCache.{{customerId}}.bin3";
        public static string LanguageCacheFileName = @"CytefenConnectLanguageCache.bin3";
        public static string CytefenConnectLoggedStatusFileName = @"CytefenConnectLoggedStatusCache.bin3";
        public static string CaseRegexSettingsCacheFileName = @"CaseRegexSettingsCache.{{customerId}}.bin3";
        public static string CaseSitesSettingsCacheFileName = @"CaseSitesSettingsCache.{{customerId}}.bin3";


        /// <summary>
        /// Each path joins folder and name with a backslash rather than Path.Combine. If these
        /// lines were moved above the fields they read, those fields would still be null and each
        /// result would be just a backslash.
        /// </summary>
        public static string GraphTokenCachePathAndFileName = UserAppDataFolder + "\\" + GraphTokenCacheFileName;
        public static string SPTokenCachePathAndFileName = UserAppDataFolder + "\\" + SPTokenCacheFileName;
        public static string CaseModuleTokenCachePathAndFileName = UserAppDataFolder + "\\" + CaseModuleTokenCacheFileName;
        public static string EmailTrackingTokenCachePathAndFileName = UserAppDataFolder + "\\" + EmailTrackingTokenCacheFileName;
        public static string GenericTokenCachePathAndFileName = UserAppDataFolder + "\\" + GenericTokenCacheFileName;
        public static string CytefenTokenCachePathAndFileName = UserAppDataFolder + "\\" + CytefenTokenCacheFileName;
        public static string MailGraphTokenCachePathAndFileName = UserAppDataFolder + "\\" + MailGraphTokenCacheFileName;

        public static string EmailServiceResourceID = "https://cytefen.onmicrosoft.com/EMAIL_SERVICE_APP_ID";
        public static string EmailServiceScopes = ".default";
        /// <summary>
        /// Scope lists are kept as single comma-separated strings, not arrays.
        /// </summary>
        public static string SPServiceScopes = "AllSites.Read,AllSites.Write";
        /// <summary>Microsoft Graph's address, from the "GraphBaseUrl" app setting.</summary>
        public static string GraphBaseUrl = System.Configuration.ConfigurationManager.AppSettings["GraphBaseUrl"];
        public static string GraphServiceScopes = "Sites.Read.All,Sites.ReadWrite.All,User.Read.All";
        public static string MailGraphKey = "MailGraph";
        public static string SettingsServiceResourceID = "https://cytefen.onmicrosoft.com/SETTINGS_SERVICE_APP_ID";
    }
}
