/*
 * Keeps the add-in's locally cached data current by re-running a fixed chain of cache refreshes on
 * a timer. StartBackgroundSettingsRefresher creates the single instance, and its constructor
 * starts the timer at the first configured interval. Each tick refreshes teams and the views that
 * show them, then switches the timer to the second interval, then refreshes language, license,
 * settings, pinned and recent folders and case sites in turn. The shared state is read from
 * Globals.ThisAddIn and CytefenConnectContext.Instance, so both must be set up before the first
 * tick.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    using System;
    using JetBrains.Annotations;
    using LoggerHelp;
    using Cytefen.Connect.Lormenex.Logging;
    using Cytefen.Connect.Context;
    using Microsoft.Extensions.Logging;

    public class BackgroundSettingsRefresher
    {
        private static readonly ILogger LocalFileLogger = FileLoggerCreator.CreateFileLogger<BackgroundSettingsRefresher>();
        private static readonly ILogger Logger = SerilogLogger.CreateLogger<BackgroundSettingsRefresher>();
        /// <summary>
        /// Holds the one running refresher, which keeps its timer reachable for as long as the
        /// add-in runs.
        /// </summary>
        private static BackgroundSettingsRefresher _currentRefresher;

        [NotNull] private static readonly object OnlyOneRefresherLock = new object();

        private readonly System.Timers.Timer _timer;

        public BackgroundSettingsRefresher()
        {
            _timer = new System.Timers.Timer();
            // With no intervals configured, the first tick comes after 2 minutes; a FirstInterval
            // of 5 gives 300000 ms below.
            var minutes = Globals.ThisAddIn.QuickAccessCacheCheckIntervals != null ?
                Globals.ThisAddIn.QuickAccessCacheCheckIntervals.FirstInterval : 2;

            _timer.Interval = TimeSpan.FromMinutes(minutes).TotalMilliseconds;
            _timer.Elapsed += UpdateAllLocalSettingsCacheOnTimeIntervalAsync;
            // The timer keeps firing at each interval, on a thread-pool thread rather than the UI
            // thread.
            _timer.Start();
        }

        public static void StartBackgroundSettingsRefresher()
        {
            // The unlocked check skips the lock once an instance exists; the check inside the lock
            // stops two first callers from both creating a refresher.
            if (_currentRefresher == null)
            {
                lock (OnlyOneRefresherLock)
                {
                    // ReSharper disable once ConvertIfStatementToNullCoalescingExpression
                    if (_currentRefresher == null)
                    {
                        _currentRefresher = new BackgroundSettingsRefresher();
                    }
                }
            }
        }

        private void SetSecondIntervalForLocalCacheUpdate()
        {
            var minutes = Globals.ThisAddIn.QuickAccessCacheCheckIntervals != null ?
                         Globals.ThisAddIn.QuickAccessCacheCheckIntervals.SecondInterval : 60;
            // Setting Interval on a running timer restarts its countdown; without configuration,
            // later ticks come every 60 minutes.
            _timer.Interval = TimeSpan.FromMinutes(minutes).TotalMilliseconds;
        }

        /// <summary>
        /// The handler is async void, so failures are caught here: an exception ends the pass at
        /// the failing step and is logged, and a failure before
        /// SetSecondIntervalForLocalCacheUpdate leaves the timer on the shorter first interval.
        /// </summary>
        private async void UpdateAllLocalSettingsCacheOnTimeIntervalAsync(object sender, EventArgs e)
        {
            try
            {
                // The teams list returned here is reused below to rebuild the teams tree, so this
                // step must come first.
                var teamsList = await Cytefen.Connect.Controllers.TeamsController.Instance.InvalidateGetSaveTeamsCacheAsync();


                await Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.ucQuickAccess.LoadTabItems().ConfigureAwait(false);

                var teamsResponse = new System.Collections.ObjectModel.ObservableCollection<Connect.ViewModel.Team>(teamsList);
                Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.LoadTeamsTreeView(teamsResponse);

                await Cytefen.Connect.WpfControls.ConnectWpfAppTools.GetCurrentDispatcher().InvokeAsync(() => Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.ShowTeams(true));

                SetSecondIntervalForLocalCacheUpdate();
                var userDetails = Cytefen.Connect.Controllers.SettingsController.GetUserDetails(CytefenConnectContext.Instance.UserEmailId);
                // ClientId is overwritten with the context's customer id, and that value is what
                // the admin and user settings refreshes receive.
                userDetails.ClientId = CytefenConnectContext.Instance.CustomerId;

                await Cytefen.Connect.Controllers.Controllers.LanguageController.Instance.InvalidateGetSaveLanguageCacheAsync();

                await Cytefen.Connect.Controllers.LicenseController.Instance.InvalidateGetSaveUserLicenseCacheAsync();
                await Cytefen.Connect.Controllers.SettingsController.Instance.InvalidateGetSaveAdminSettingsCacheAsync(userDetails.ClientId);
                await Cytefen.Connect.Controllers.SettingsController.Instance.InvalidateGetSaveUserSettingsCacheAsync(userDetails.ClientId, userDetails.UserId);
                await Cytefen.Connect.Controllers.PinnedFoldersController.Instance.InvalidateGetSavePinnedFolderCacheAsync();
                await Cytefen.Connect.Controllers.RecentFoldersController.Instance.InvalidateGetSaveRecentFolderCacheAsync();

                //refresh case sites in background
                await OverweightSettingsLoader.LoadCaseSitesAndRegExAsync(Globals.ThisAddIn.CaseBucketListObject, refresh: true);

            }
            catch (Exception exception)
            {
                LoggerUtility.LogError(exception, "MainWindow", "UpdateAllLocalSettingsCacheOnTimeIntervalAsync", LocalFileLogger, Logger);
            }
        }




    }
}
