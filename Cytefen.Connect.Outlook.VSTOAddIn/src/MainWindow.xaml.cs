/*
 * Runs the task pane's startup sequence when this control loads. It collapses the pane width, then
 * starts fetching the tenant URL and the magic-mail step at the same time. After both finish, it
 * loads contact details, data sources, settings, cached attachments, metadata error counts and
 * links one after another, then starts a background settings refresher. Any failure in that
 * sequence is logged to both loggers, and the loading overlay is hidden either way. A connectivity
 * and license check then runs on its own, whatever happened before it. Two dependency properties
 * expose a loader view model and a blur flag for XAML bindings.
 */
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Cytefen.Connect.WpfControls.Settings.MyLinks;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Tools.Outlook;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.Lormenex.Logging;
using Cytefen.Connect.Controllers.Authentication;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : UserControl
    {
        /// <summary>
        /// Created once for the type and shared by every instance; it is the only logger used for
        /// connectivity-check failures.
        /// </summary>
        private static readonly ILogger LocalFileLogger = FileLoggerCreator.CreateFileLogger<MainWindow>();
        /// <summary>
        /// Static but reassigned in each constructor, so all instances log through whichever logger
        /// was created last.
        /// </summary>
        private static ILogger _logger;

        /// <summary>
        /// Defaults to null until a binding or caller sets a view model.
        /// </summary>
        public static readonly DependencyProperty LoaderViewModelProperty =
            DependencyProperty.Register("LoaderViewModel", typeof(LoaderViewModel), typeof(MainWindow),
                new PropertyMetadata(null));

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty ShowBlurProperty =
            DependencyProperty.Register("ShowBlur", typeof(bool), typeof(MainWindow),
                new UIPropertyMetadata(false));

        public LoaderViewModel LoaderViewModel
        {
            get { return (LoaderViewModel) GetValue(LoaderViewModelProperty); }
            set { SetValue(LoaderViewModelProperty, value); }
        }

        public bool ShowBlur
        {
            get => (bool) GetValue(ShowBlurProperty);
            set => SetValue(ShowBlurProperty, value);
        }

        public MainWindow()
        {
            // Set before InitializeComponent, so the logger already exists if loading starts.
            _logger = SerilogLogger.CreateLogger<MainWindow>();
            InitializeComponent();
        }


        /// <summary>
        ///     This method will be used to scan and settings changes initially
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ((System.Windows.Forms.Control) Globals.ThisAddIn.TpControl).Width = SizeController.GeCollapsedTaskPaneWidth();
                // Get tenant
                Task<string> tenantUrlTask = CytefenConnectHttpClientsProvider.Instance.GetTenantUrl();
                // Get Provide and set the magic meail
                Task magicMailTask =
                    CytefenConnectHttpClientsProvider.Instance.SetMagicUserEmailIdValueAndPreLoadSharePointHttpClientAsync();
                // Get username
                MagicSettingsAndSuchHandlerOutlookEdition.GetCurrentUserName();

                // Both tasks were started before either is awaited, so they run concurrently; the
                // tenant URL is stored in the shared context before any later step runs.
                CytefenConnectContext.Instance.TenantUrl = await tenantUrlTask.ConfigureAwait(false);
                await magicMailTask.ConfigureAwait(false);
               
                // Runs only after magicMailTask has completed, so any email value that task set on
                // the context is already there.
                await MagicSettingsAndSuchHandlerOutlookEdition.GetCurrentUserContactDetailsAsync(CytefenConnectContext.Instance
                    .UserEmailId).ConfigureAwait(false);
                await MagicSettingsAndSuchHandlerOutlookEdition.RegisterDataSourcesAsync().ConfigureAwait(false);

                await OverweightSettingsLoader.LoadSettingsAsync().ConfigureAwait(false);

                MagicSettingsAndSuchHandlerOutlookEdition.CheckUpdateAsync();
                EmailController.GetEmailInlineAttachmentsFromCache();

                // This creats a ConfigFile if not exists

                await MagicSettingsAndSuchHandlerOutlookEdition.CreateConfigFileBlobAsync().ConfigureAwait(false);
                await EmailController.PopulateMetadataErrorCountAsync().ConfigureAwait(false);

                await QuickAccessAddInController.Instance.LoadCompanyLinksAsync().ConfigureAwait(false);

                await QuickAccessAddInController.Instance.LoadMyLinksAsync().ConfigureAwait(false);
                // Load user adsettings
                BackgroundSettingsRefresher.StartBackgroundSettingsRefresher();

                // The earlier ConfigureAwait(false) calls may leave this code off the UI thread,
                // so the width is set again through the Dispatcher.
                Dispatcher.Invoke(() => ((System.Windows.Forms.Control) Globals.ThisAddIn.TpControl).Width = SizeController.GeCollapsedTaskPaneWidth());
            }
            catch (Exception logException)
            {
                LoggerUtility.LogError(logException, nameof(MainWindow), nameof(UserControl_Loaded), LocalFileLogger,
                    _logger);
            }
            finally
            {
                // Runs whether the sequence succeeded or threw, so the loading overlay never stays
                // on screen.
                Globals.ThisAddIn.TpControl.HideSuperLoader();
            }

            // A separate try block, so the check still runs after a startup failure.
            try
            {
                Globals.ThisAddIn.CheckConnectivityAndLicenseValidity(e);
            }
            catch (Exception e1)
            {
                // Logged only to the local file logger, unlike startup errors.
                LocalFileLogger.LogError($"CheckConnectivityAndLicenseValidity failed with an error: {e1}");
            }
        }
    }
}
