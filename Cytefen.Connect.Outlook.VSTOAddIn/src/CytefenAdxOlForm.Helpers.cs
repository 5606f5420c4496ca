using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Helpers of the pane that its pieces call: the unlogged sent mails last read, running work on
    /// the WPF thread, and which quick-access list (quick access, recent and most used, favourites,
    /// company links, Teams) the navigate view shows (the button of the shown list has the selected
    /// background, the others none).
    /// </summary>
    public partial class CytefenAdxOlForm
    {
        /// <summary>
        /// The unlogged sent mails as last read from the notification file.
        /// </summary>
        public List<UnloggedEmails> RefreshUnloggedMails { get; set; }

        /// <summary>
        /// Runs <paramref name="action"/> on the WPF thread of the pane with the given
        /// <see cref="DispatcherPriority"/> (as a number) and completes when it has run.
        /// </summary>
        private Task ExecuteInUiAsync(int priority, Action action)
        {
            return mainWindow.Dispatcher.InvokeAsync(action, (DispatcherPriority)priority).Task;
        }

        private void ResetQuickAccessButtonSelection()
        {
            OpenFolder openFolder = mainWindow.ucOpenFolder;
            foreach (Button button in new[] { openFolder.btnQuickAccess, openFolder.btnRecentAndMostUsed, openFolder.btnFavorites, openFolder.btnCompanylinks, openFolder.btnTeams })
            {
                button.Background = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Whether the location is one of the pinned folders last loaded (LoadPinned).
        /// </summary>
        private bool IsPinned(Cytefen.Connect.ViewModel.Location location)
        {
            return NavigateQuickAccessViewModel.PinnedFolders.Any(pinned =>
                string.Equals(pinned.PinnedFolderData?.Location?.TrimEnd('/'), location.Url?.TrimEnd('/'), System.StringComparison.OrdinalIgnoreCase));
        }

        private static void QuickAccessButtonSelection(Button button)
        {
            button.Background = System.Windows.Application.Current?.TryFindResource("ButtonSelected") as SolidColorBrush;
        }
    }
}
