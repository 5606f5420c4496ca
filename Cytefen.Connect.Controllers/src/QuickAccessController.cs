using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Cytefen.Connect.WpfControls.Settings.MyLinks;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;

namespace Cytefen.Connect.Controllers
{
    /// <summary>
    /// A class that handles all quick access activities
    /// </summary>
    public class QuickAccessController
    {
        private readonly LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;

        public QuickAccessController() { }

        /// <summary>
        /// A static instance field for Singleton pattern
        /// </summary>
        public static QuickAccessController Instance { get; } = new QuickAccessController();

        /// <summary>
        /// Gets a list of teams
        /// </summary>
        /// <returns>A list of <see cref="Team"/> objects</returns>
        public async Task<List<Team>> GetTeamsAsync()
        {
            return await TeamsController.Instance.GetTeamsAsync();
        }

        /// <summary>
        /// Gets a list of pinned folders
        /// </summary>
        /// <returns>A <see cref="List{T}"/> of <see cref="global::Cytefen.Connect.ViewModel.Location"/> pinned folders</returns>
        public async Task<List<global::Cytefen.Connect.ViewModel.Location>> GetPinnedFoldersAsync(bool refresh = false)
        {
            try
            {
                List<global::Cytefen.Connect.ViewModel.Location> lstPinnedLocations;
                if (refresh)
                {
                    lstPinnedLocations = await PinnedFoldersController.Instance.InvalidateGetSavePinnedFolderCacheAsync();
                }
                else
                {
                    lstPinnedLocations = await PinnedFoldersController.Instance.GetPinnedFoldersAsync();
                }
                //#154049 Bookmark the OneDrive folder, if not available
                var oneDriveUrl = await OneDriveController.Instance.GetOneDriveUrlAsync();
                // "na" in any casing means the user has no OneDrive URL, and then nothing is
                // inserted. The Url match also prevents a duplicate when OneDrive is already
                // pinned.
                if (!lstPinnedLocations.Exists(x => x.Url == oneDriveUrl) && !oneDriveUrl.ToLower().Equals("na"))
                {
                    var loc = new global::Cytefen.Connect.ViewModel.Location
                    {
                        Url = oneDriveUrl,
                        DisplayName = "OneDrive",
                        Type = LocationType.Library,
                        LocationType = nameof(LocationType.Folder),
                        RowKey = string.Empty,
                        WebUrl = string.Empty,
                        Icon = "sp_onedrive",
                        FolderIconBig="sp_onedrive",
                        FolderIcon = "sp_onedrive"
                    };
                    // The OneDrive entry goes at index 0 so it is listed first. Its empty RowKey
                    // means a delete request for it never reaches the service.
                    lstPinnedLocations.Insert(0, loc);
                }
                return lstPinnedLocations;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets a list of recent folders
        /// </summary>
        /// <returns>A <see cref="List{T}"/> of <see cref="FolderViewModel"/> recent folders</returns>
        public async Task<List<FolderViewModel>> GetRecentFoldersAsync()
        {
            try
            {
                return await RecentFoldersController.Instance.GetRecentFoldersAsync();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the list of my links
        /// </summary>
        /// <returns>A <see cref="IMyLinkList"/> list</returns>
        /// <summary>
        /// The most-used folders. The tracking API keeps no separate count, so, as the explorer's
        /// "Most used" list does, they are the user's recent logging folders, given as locations.
        /// </summary>
        public async Task<List<global::Cytefen.Connect.ViewModel.Location>> GetMostUsedFoldersAsync(bool refresh = false)
        {
            var folders = refresh
                ? await RecentFoldersController.Instance.InvalidateGetSaveRecentFolderCacheAsync()
                : await RecentFoldersController.Instance.GetRecentFoldersAsync();

            var locations = new List<global::Cytefen.Connect.ViewModel.Location>();
            foreach (var folder in folders)
            {
                if (folder == null)
                {
                    continue;
                }

                var parentUrl = folder.PinnedFolderData?.ParentLocation;
                locations.Add(new global::Cytefen.Connect.ViewModel.Location
                {
                    ObjectName = folder.LogLocationName,
                    DisplayName = string.IsNullOrEmpty(folder.PinnedFolderData?.FolderName) ? folder.LogLocationName : folder.PinnedFolderData.FolderName,
                    Url = folder.LogLocationPath,
                    WebUrl = folder.RootFolderPath,
                    RowKey = folder.PinnedFolderData?.Rowkey,
                    Icon = folder.PinnedFolderData?.Icon,
                    Type = LocationType.Folder,
                    LocationType = nameof(LocationType.Folder),
                    ParentLocation = string.IsNullOrEmpty(parentUrl)
                        ? null
                        : new global::Cytefen.Connect.ViewModel.Location { Url = parentUrl, DisplayName = parentUrl.TrimEnd('/').Substring(parentUrl.TrimEnd('/').LastIndexOf('/') + 1) }
                });
            }

            return locations;
        }

        public async Task<IMyLinkList> GetMyLinksAsync()
        {
            try
            {
                return await MyLinksController.Instance.LoadMyLinks();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the list of company links
        /// </summary>
        /// <returns>A <see cref="ICompanyLinkList"/> list</returns>
        public async Task<ICompanyLinkList> GetCompanyLinksAsync()
        {
            try
            {
                return await CompanyLinksController.Instance.LoadCompanyLinksAsync();
            }
            catch
            {
                throw;
            }
        }
    }
}
