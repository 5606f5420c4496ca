using System.Windows;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.Explorer.Modal;

namespace Cytefen.Connect.Explorer
{
    /// <summary>
    /// The Explorer's window: hosts CytefenExplorerModal and holds the SharePoint data source
    /// provider that the screen and its controllers share.
    /// </summary>
    public class CytefenExplorerWindow : Window
    {
        /// <summary>
        /// Set by QuickAccessExplorerController (GlobalDataSourceProvider.SharePointProviderObjectAsync)
        /// on first use.
        /// </summary>
        public static DataSourceProvider DataSourceProvider { get; set; }

        public CytefenExplorerWindow()
        {
            Title = "Cytefen Connect Explorer";
            var explorerModal = new CytefenExplorerModal();
            explorerModal.CloseEvent += (sender, e) => Close();
            Content = explorerModal;
        }
    }
}
