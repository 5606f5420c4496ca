using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Cytefen.Connect.WpfControls.Settings.MyLinks;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.LocationInfo;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    /// <summary>
    /// Controller that supports quick access logic
    /// </summary>
    public class QuickAccessAddInController
    {
        public static QuickAccessAddInController Instance { get; } = new QuickAccessAddInController();
        private readonly LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// Load my links of the logged in user
        /// </summary>
        public async Task<IMyLinkList> LoadMyLinksAsync()
        {
            var lstMyLinks = await QuickAccessController.Instance.GetMyLinksAsync();
            // The list returned to the caller is the same instance, with every link's Location
            // replaced in place.
            await SerializeAllLocationsAsync(lstMyLinks);
            return lstMyLinks;
        }

        /// <summary>
        /// Serialize the locations of all links in the specified list
        /// </summary>
        [NotNull]
        private Task SerializeAllLocationsAsync(IMyLinkList myLinkList)
        {
            // Links are refreshed concurrently, and the returned task completes only after every
            // link has been processed. An empty list completes at once.
            return Task.WhenAll(myLinkList.Select(async myLink =>
            {
                // A link with no stored location, or with no "LocationUrl" element, yields a null
                // url. Its Location is then set to null, not left as it was.
                var url = myLink.Location?.Element("LocationUrl")?.Value;
                // Each link's Location is always overwritten. A failed lookup therefore clears the
                // previously stored location instead of keeping it.
                myLink.Location = await GetSerializedLocationAsync(url);
            }));
        }

        /// <summary>
        /// Get the serialized version of the location belonging to the specified location url
        /// </summary>
        private async Task<System.Xml.Linq.XElement> GetSerializedLocationAsync(string locationUrl)
        {
            try
            {
                // An empty url returns null without building location information or contacting a
                // data source.
                if (string.IsNullOrEmpty(locationUrl)) return null;

                var locationInformation = new SharePointLocationInformation(locationUrl);
                var location = await Globals.ThisAddIn.DataSourceProvider
                    .GetDataSourceByLocationInformation(locationInformation)
                    .GetContainerLocation(locationInformation);

                // Serialize is called inside the try block, so any exception it throws is also
                // logged and turned into a null location.
                return location.Serialize();
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed rather than rethrown. One bad url therefore
                // cannot fault the whole batch started by the Task.WhenAll above.
                _logger.LogError(exception.ToString(),
                    "Something went wrong in {methodName}", nameof(GetSerializedLocationAsync));
                return null;
            }
        }

        /// <summary>
        /// Load all company links
        /// </summary>
        public async Task<ICompanyLinkList> LoadCompanyLinksAsync()
        {
            return await QuickAccessController.Instance.GetCompanyLinksAsync();
        }

        /// <summary>
        /// Get a list of recently accessed folders
        /// </summary>
        [NotNull]
        public Task<List<FolderViewModel>> GetRecentFoldersAsync()
        {
            return QuickAccessController.Instance.GetRecentFoldersAsync();
        }

        /// <summary>
        /// Get a list of pinned folders
        /// </summary>
        public async Task<List<Cytefen.Connect.ViewModel.Location>> GetPinnedFoldersAsync(bool refresh = false)
        {
            return await QuickAccessController.Instance.GetPinnedFoldersAsync(refresh);
        }

        /// <summary>
        /// Get a list of the most used folders
        /// </summary>
        public Task<List<Cytefen.Connect.ViewModel.Location>> GetMostUsedFoldersAsync(bool refresh = false)
        {
            return QuickAccessController.Instance.GetMostUsedFoldersAsync(refresh);
        }

        /// <summary>
        /// Get teams the current user is a member of
        /// </summary>
        [NotNull]
        public Task<List<Team>> GetTeamsAsync()
        {
            return QuickAccessController.Instance.GetTeamsAsync();
        }
    }
}
