/*
 * Rebuilds every local cache for one customer and user in one call. The language cache is
 * refreshed first and awaited alone. Then the license, admin and user settings, OneDrive, Teams,
 * pinned folder, recent folder and case regex-and-site refreshes all start at once and run
 * concurrently until Task.WhenAll completes.
 */
using System;
using System.Threading.Tasks;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.Settings.Case;
using Cytefen.Connect.Controllers.DataSource;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.Controllers.Controllers
{
    public class LocalFileCacheController
    {
        private readonly DataSourceProvider _dataSourceProvider;
        private readonly ICaseBucketList _caseBucketList;
        private readonly string _customerId;
        private readonly string _userMail;
        private readonly ILogger _logger;
        /// <summary>
        /// Rejects an empty customer ID or user mail and any null dependency, including the logger.
        /// These values are passed on to the settings and case controllers.
        /// </summary>
        public LocalFileCacheController(DataSourceProvider dataSourceProvider, ICaseBucketList caseBucketList, string customerId, string userMail, ILogger logger)
        {
            if (string.IsNullOrEmpty(customerId))
                throw new ArgumentException($"'{nameof(customerId)}' cannot be null or empty.", nameof(customerId));

            if (string.IsNullOrEmpty(userMail))
                throw new ArgumentException($"'{nameof(userMail)}' cannot be null or empty.", nameof(userMail));

            _dataSourceProvider = dataSourceProvider ?? throw new ArgumentNullException(nameof(dataSourceProvider));
            _caseBucketList = caseBucketList ?? throw new ArgumentNullException(nameof(caseBucketList));
            _customerId = customerId;
            _userMail = userMail;
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        #region Refresh/Invalidate/Create Local File Cache
        public async Task RefreshAllLocalFileCacheAsync()
        {
            try
            {
                //first remove old cache and then get the data
                await LanguageController.Instance.InvalidateGetSaveLanguageCacheAsync();
                // Each call starts its refresh immediately and returns a task, so these run side
                // by side after the language refresh has finished.
                var invalidateUserLicenseTask = LicenseController.Instance.InvalidateGetSaveUserLicenseCacheAsync();
                var invalidateAdminSettingTask = SettingsController.Instance.InvalidateGetSaveAdminSettingsCacheAsync(_customerId);
                var invalidateUserSettingTask = SettingsController.Instance.InvalidateGetSaveUserSettingsCacheAsync(_customerId, _userMail);
                var invalidateOneDriveTask = OneDriveController.Instance.InvalidateGetSaveOneDriveCacheAsync();
                var invalidateTeamsTask = TeamsController.Instance.InvalidateGetSaveTeamsCacheAsync();
                var invalidatePinnedFoldersTask = PinnedFoldersController.Instance.InvalidateGetSavePinnedFolderCacheAsync();
                var invalidateRecentFoldersTask = RecentFoldersController.Instance.InvalidateGetSaveRecentFolderCacheAsync();

                // Unlike the singletons above, this controller is built per refresh from this
                // instance's data source provider and logger.
                var caseRegExAndSiteController = new CaseRegExAndSiteController(_dataSourceProvider, _logger);
                var invalidateRegExAndSitesTask = caseRegExAndSiteController.InvalidateGetSaveCaseRegExAndSitesAsync(_caseBucketList);

                // If several refreshes fail, awaiting rethrows only the first exception and the
                // rest stay on the combined task. No started refresh is cancelled.
                await Task.WhenAll(new Task[]
                {
                        invalidateUserLicenseTask, invalidateAdminSettingTask, invalidateUserSettingTask, invalidateOneDriveTask,
                        invalidateTeamsTask, invalidatePinnedFoldersTask, invalidateRecentFoldersTask, invalidateRegExAndSitesTask
                }).ConfigureAwait(false);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
