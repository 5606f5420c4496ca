using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// The home screen's quick-access panel (TopBarAndContainer.ucQuickAccess). Its view is not in the first
    /// commit: written from the container's and the pane's calls. LoadTabItems fills its tabs from
    /// QuickAccessAddInController (recent folders, pinned folders, teams, company links, my links);
    /// ClearPinnedCacheAndReload reads the pinned folders again past the cache. Its events have no trigger of
    /// their own here and stay declared.
    /// </summary>
    public partial class QuickAccessPanel : UserControl
    {
        public event EventHandler FailureMessageEvent;
        public event EventHandler HideAllAndShowOpenFolderViewEvent;
        public event EventHandler HideAllAndShowOpenFolderViewEventCompanyLinksDoubleClick;
        public event EventHandler HideAllAndShowOpenFolderViewEventDoubleClick;
        public event EventHandler HideAllAndShowOpenFolderViewEventMyLinksDoubleClick;
        public event EventHandler HideAllAndShowOpenFolderViewEventRecent;
        public event EventHandler HideAllAndShowOpenFolderViewEventRecentDoubleClick;
        public event EventHandler HideAllAndShowOpenFolderViewEventTeamsClick;
        public event EventHandler MostUsedFolderDropEvent;
        public event EventHandler PinnedFolderDropEvent;
        public event EventHandler RecentFolderDropEvent;
        public event EventHandler RefreshHomeScreenEvent;
        public event EventHandler SelectNotificationBottomBarEvent;
        public event EventHandler SuccessMessageEvent;

        public QuickAccessPanel()
        {
            InitializeComponent();
        }

        /// <summary>Which quick-access tabs show (the pane sets TeamsVisibility from the settings).</summary>
        public QuickAccessTabsViewModel QuickAccessTabsViewModel { get; } = new QuickAccessTabsViewModel();

        public PanelHeaderViewModel PanelHeaderViewModel { get; } = new PanelHeaderViewModel();

        public NavigateQuickAccessViewModel NavigateQuickAccessViewModel { get; } = new NavigateQuickAccessViewModel();

        public ObservableCollection<Cytefen.Connect.ViewModel.Location> PinnedFolders { get; } = new ObservableCollection<Cytefen.Connect.ViewModel.Location>();

        public async Task LoadTabItems()
        {
            var controller = QuickAccessAddInController.Instance;
            var recent = await controller.GetRecentFoldersAsync().ConfigureAwait(false);
            var pinned = await controller.GetPinnedFoldersAsync().ConfigureAwait(false);
            var teams = await controller.GetTeamsAsync().ConfigureAwait(false);
            var companyLinks = await controller.LoadCompanyLinksAsync().ConfigureAwait(false);
            var myLinks = await controller.LoadMyLinksAsync().ConfigureAwait(false);

            await Dispatcher.InvokeAsync(() =>
            {
                Refill(NavigateQuickAccessViewModel.RecentFolders, recent);
                Refill(PinnedFolders, pinned);
                Refill(NavigateQuickAccessViewModel.Teams, teams);
                Refill(NavigateQuickAccessViewModel.CompanyLinks, companyLinks);
                Refill(NavigateQuickAccessViewModel.MyLinks, myLinks);
            });
        }

        public async Task ClearPinnedCacheAndReload()
        {
            var pinned = await QuickAccessAddInController.Instance.GetPinnedFoldersAsync(refresh: true).ConfigureAwait(false);
            await Dispatcher.InvokeAsync(() => Refill(PinnedFolders, pinned));
        }

        private static void Refill<T>(ObservableCollection<T> target, IEnumerable<T> items)
        {
            target.Clear();
            foreach (var item in items ?? Enumerable.Empty<T>())
            {
                target.Add(item);
            }
        }
    }
}
