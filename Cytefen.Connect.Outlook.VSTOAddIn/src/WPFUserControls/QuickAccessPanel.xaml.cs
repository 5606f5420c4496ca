using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// The home screen's quick-access panel (TopBarAndContainer.ucQuickAccess). Its view is not in the first
    /// commit: written from the container's and the pane's calls. LoadTabItems fills its tabs from
    /// QuickAccessAddInController (recent, most used and pinned folders, teams, company links, my links);
    /// ClearPinnedCacheAndReload reads the pinned folders again past the cache. A click or double click on an
    /// item of a list raises that list's open-folder event with the mouse args, whose OriginalSource carries the
    /// item as DataContext (the pane opens its folder); a mail dropped on the recent, most used or pinned list
    /// raises that list's drop event; the message and refresh events have no trigger of their own here and stay
    /// declared.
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

        public ObservableCollection<Cytefen.Connect.ViewModel.Location> MostUsedFolders { get; } = new ObservableCollection<Cytefen.Connect.ViewModel.Location>();

        public async Task LoadTabItems()
        {
            var controller = QuickAccessAddInController.Instance;
            var recent = await controller.GetRecentFoldersAsync().ConfigureAwait(false);
            var pinned = await controller.GetPinnedFoldersAsync().ConfigureAwait(false);
            var mostUsed = await controller.GetMostUsedFoldersAsync().ConfigureAwait(false);
            var teams = await controller.GetTeamsAsync().ConfigureAwait(false);
            var companyLinks = await controller.LoadCompanyLinksAsync().ConfigureAwait(false);
            var myLinks = await controller.LoadMyLinksAsync().ConfigureAwait(false);

            await Dispatcher.InvokeAsync(() =>
            {
                Refill(NavigateQuickAccessViewModel.RecentFolders, recent);
                Refill(PinnedFolders, pinned);
                Refill(MostUsedFolders, mostUsed);
                Refill(NavigateQuickAccessViewModel.Teams, teams);
                Refill(NavigateQuickAccessViewModel.CompanyLinks, companyLinks);
                Refill(NavigateQuickAccessViewModel.MyLinks, myLinks);
            });
        }

        private void Recent_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) => RaiseOnItemClick(HideAllAndShowOpenFolderViewEventRecent, sender, e);

        private void Recent_MouseDoubleClick(object sender, MouseButtonEventArgs e) => RaiseOnItem(HideAllAndShowOpenFolderViewEventRecentDoubleClick, sender, e);

        private void Recent_Drop(object sender, DragEventArgs e) => RecentFolderDropEvent?.Invoke(this, e);

        private void MostUsed_Drop(object sender, DragEventArgs e) => MostUsedFolderDropEvent?.Invoke(this, e);

        private void Pinned_Drop(object sender, DragEventArgs e) => PinnedFolderDropEvent?.Invoke(this, e);

        private void Pinned_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) => RaiseOnItemClick(HideAllAndShowOpenFolderViewEvent, sender, e);

        private void Pinned_MouseDoubleClick(object sender, MouseButtonEventArgs e) => RaiseOnItem(HideAllAndShowOpenFolderViewEventDoubleClick, sender, e);

        private void Teams_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) => RaiseOnItemClick(HideAllAndShowOpenFolderViewEventTeamsClick, sender, e);

        private void CompanyLinks_MouseDoubleClick(object sender, MouseButtonEventArgs e) => RaiseOnItem(HideAllAndShowOpenFolderViewEventCompanyLinksDoubleClick, sender, e);

        private void MyLinks_MouseDoubleClick(object sender, MouseButtonEventArgs e) => RaiseOnItem(HideAllAndShowOpenFolderViewEventMyLinksDoubleClick, sender, e);

        /// <summary>A single click only: the second release of a double click leaves it to the double-click event.</summary>
        private void RaiseOnItemClick(EventHandler handler, object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                RaiseOnItem(handler, sender, e);
            }
        }

        /// <summary>Raises the event only when the mouse is on an item of the list (not its scroll bar or empty space).</summary>
        private void RaiseOnItem(EventHandler handler, object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is DependencyObject source && ItemsControl.ContainerFromElement((ItemsControl)sender, source) != null)
            {
                handler?.Invoke(this, e);
            }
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
