/*
 * Exposes the explorer's quick-access lists by forwarding to QuickAccessController. For personal
 * links, it replaces each link's stored location XML with a freshly loaded and serialized
 * container location. That lookup needs CytefenExplorerWindow.DataSourceProvider, and if it is
 * still null the SharePoint provider is registered into it on first use, where
 * FileController.GetFileItemAsync also finds it later. Company links, recent and pinned folders
 * and teams are passed through unchanged.
 */
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Cytefen.Connect.WpfControls.Settings.MyLinks;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.LocationInfo;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Explorer
{
    public class QuickAccessExplorerController
    {
        public static QuickAccessExplorerController Instance { get; } = new QuickAccessExplorerController();
        private readonly LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;
        public async Task<IMyLinkList> LoadMyLinks()
        {
            var lstMyLinks = await QuickAccessController.Instance.GetMyLinksAsync();
            // The list is changed in place, and the same instance is returned.
            await SerializeAllLocations(lstMyLinks);

            return lstMyLinks;
        }
        private async Task SerializeAllLocations(IMyLinkList myLinkList)
        {
            // All lookups run concurrently, and WhenAll waits for every one. Each link's Location
            // is overwritten, so a link whose URL is missing or whose lookup fails ends up with a
            // null Location.
            await Task.WhenAll(myLinkList.Select(async myLink =>
            {
                // A missing Location or a missing LocationUrl child gives null, which the next
                // call turns into a null result.
                var locationPath = myLink.Location?.Element("LocationUrl")?.Value;
                var serializedLocation = await GetSerializedLocation(locationPath);
                myLink.Location = serializedLocation;
            }));
        }



        private async Task<XElement> GetSerializedLocation(string locationUrl)
        {
            if (string.IsNullOrEmpty(locationUrl))
                return null;

            try
            {

                var locationInformation = new SharePointLocationInformation(locationUrl);
                if (CytefenExplorerWindow.DataSourceProvider == null)
                {
                    await RegisterDataSourcesAsync();
                }

                // If registration failed the provider is still null, so this throws and the catch
                // below returns null.
                var dataProvider = CytefenExplorerWindow.DataSourceProvider.GetDataSourceByLocationInformation(locationInformation);
                var location = await dataProvider.GetContainerLocation(locationInformation);

                return location.Serialize();
            }
            catch
            {
                // Any failure, from a malformed URL to an error in the data source, is reported
                // only as a null result.
                return null;
            }

        }

        private async Task RegisterDataSourcesAsync()
        {
            try
            {
                // Errors are swallowed, leaving the provider null. ConfigureAwait(false) lets the
                // assignment run off the caller's synchronisation context.
                CytefenExplorerWindow.DataSourceProvider = await GlobalDataSourceProvider.SharePointProviderObjectAsync().ConfigureAwait(false);
            }
            catch
            {
            }
        }

        public async Task<ICompanyLinkList> LoadCompanyLinks()
        {
            // Unlike LoadMyLinks, company links come back as loaded, with no location
            // re-serialization.
            var lstCompanyLinks = await QuickAccessController.Instance.GetCompanyLinksAsync();

            return lstCompanyLinks;
        }

        public async Task<List<FolderViewModel>> GetRecentFoldersAsync()
        {
            var lstRecentFolders = await QuickAccessController.Instance.GetRecentFoldersAsync();

            return lstRecentFolders;
        }

        public async Task<List<global::Cytefen.Connect.ViewModel.Location>> GetPinnedFoldersAsync(bool refresh = false)
        {
            return await QuickAccessController.Instance.GetPinnedFoldersAsync(refresh);
        }

        public async Task<List<Team>> GetTeamsAsync()
        {
            return await QuickAccessController.Instance.GetTeamsAsync();
        }
    }
}
