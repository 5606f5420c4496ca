using System;
using System.Windows;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.Explorer.Modal;
using Cytefen.Connect.LoggerHelp;
using Microsoft.Extensions.Logging;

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

            // The context (user, customer, settings) is filled first; the quick access lists are
            // asked for that user and customer.
            Loaded += async (sender, e) =>
            {
                try
                {
                    await ExplorerContextLoader.LoadAsync();
                }
                catch (Exception ex)
                {
                    SerilogLogger.CreateLogger<CytefenExplorerWindow>().LogError(ex.ToString());
                }

                await explorerModal.LoadQuickAccessListsAsync();
            };
        }
    }
}
