/*
 * Maps an API name to the scope strings requested for it. Custom APIs get their application ID URI
 * with any trailing slash removed and "/.default" appended. Graph scopes come from a shared
 * constant and pass through untouched. An unlisted API value yields an empty list.
 */
using System;
using System.Collections.Generic;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Common.Constants;

namespace Cytefen.Connect.Common
{
    public static class ScopeUtilities
    {
        private static LoggerHelpSingleton logger = LoggerHelpSingleton.Instance;

        public static List<string> GetScope(CytefenCommonConstants.ApiName apitype)
        {
            logger.LogInformation("Entered in method {File}", logger.GetCallingMemberDetailsWithFilePath());
            logger.LogVerbose("[ScopeUtilities][GetScope] getting the scope for {Key}",apitype);
            // Capacity 1 is only the starting size, and the Graph branch may add more entries.
            List<string> collection = new List<string>(1);
            switch (apitype)
            {
                case CytefenCommonConstants.ApiName.Contacts:
                    collection.Add("https://tenant.example/CONTACTS_API_APP_ID");
                    break;
                case CytefenCommonConstants.ApiName.EmailTracking:
                    collection.Add("https://tenant.example/EMAIL_TRACKING_API_APP_ID");
                    break;
                case CytefenCommonConstants.ApiName.settings:
                    collection.Add("https://tenant.example/SETTINGS_API_APP_ID");
                    break;
                case CytefenCommonConstants.ApiName.License:
                    collection.Add("https://tenant.example/LICENSE_API_APP_ID");
                    break;
                case CytefenCommonConstants.ApiName.Graph:
                    collection.AddRange(CytefenCommonConstants.AzureAuthentication.GraphUrl);
                    break;
                // Unlisted values leave the list empty, which falls through to the empty return at
                // the end.
                default:
                    break;
            }
            if (collection.Count > 0)
            {
                logger.LogVerbose("[ScopeUtilities][GetScope] scope url collection count is greater than zero");
                List<string> scopeCollection = new List<string>();
                if (apitype != CytefenCommonConstants.ApiName.Graph)
                {
                    logger.LogVerbose("[ScopeUtilities][GetScope] scope url is not for graph");
                    foreach (string url in collection)
                    {
                        scopeCollection.Add(url.Trim().TrimEnd(new char[] { '/' }) + "/.default");
                    }
                }
                else
                {
                    logger.LogVerbose("[ScopeUtilities][GetScope] scope url is for graph");
                    // Graph entries are used as given, with no "/.default" added here.
                    scopeCollection.AddRange(collection);
                }
                logger.LogVerbose("[ScopeUtilities][GetScope] returning scopecollection {@ScopeCollection}", scopeCollection);
                return scopeCollection;
            }
            // Reached only when no scope was found; the success path returns earlier.
            logger.LogInformation("method exited {File}", logger.GetCallingMemberDetailsWithFilePath());
            return new List<string>();
        }
    }
}
