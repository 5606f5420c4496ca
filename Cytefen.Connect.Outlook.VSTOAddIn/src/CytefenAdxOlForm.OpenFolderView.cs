/*
 * Handlers that switch the task pane to the open-folder view in four situations: an empty
 * navigation view, a search result's location, a target folder for mail upload, and a company
 * link. Each handler makes ucOpenFolder visible and reloads the quick access data (pinned, recent,
 * teams, company and personal links). Where it applies, a handler then refreshes the
 * multiple-file-upload panel with mail ids and opens a container. Each handler casts its EventArgs
 * to a specific type (MultipleMailUploadEventArgs or a RoutedEventArgs from a menu item), so
 * callers must pass the matching kind. Some handlers await the loaders and others only start them,
 * so those loads can overlap with OpenContainer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using AddinExpress.OL;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class CytefenAdxOlForm : ADXOlForm
    {
        /// <summary>
        /// Shows the navigation view with no folder open. If e is not a
        /// MultipleMailUploadEventArgs, the cast throws, and the outer catch logs it and skips the
        /// rest of the setup.
        /// </summary>
        private async Task ShowEmptyOpenFolderView(EventArgs e, bool fromHomeSearch = false)
        {
            try
            {
                mainWindow.MainContent.Visibility = Visibility.Visible;
                Globals.ThisAddIn.TpControl.ShowLoader();
                MultipleMailUploadEventArgs uploadEventArgs = (MultipleMailUploadEventArgs)e;
                mainWindow.ucOpenFolder.InitializeState();

                // A global search runs only for non-empty text coming from the home search. In
                // every other case the text is only copied into the search box near the end.
                if (!string.IsNullOrEmpty(uploadEventArgs.SearchText) && fromHomeSearch)
                {
                    await mainWindow.ucOpenFolder.GlobalSeaarch(uploadEventArgs.SearchText, fromHomeSearch);
                }

                // The ShowTeamsTab setting is fetched once, guarded by IsShowTeamsSet. Quotes are
                // stripped before parsing, e.g. "\"true\"" becomes "true" and then true. A value
                // that is not a boolean makes Convert.ToBoolean throw before the flag is set, so
                // the next call fetches it again.
                if (!CytefenConnectSettings.Instance.IsShowTeamsSet)
                {
                    global::Cytefen.Connect.ViewModel.Model.UserDetail userDetail = SettingsController.GetUserDetails(CytefenConnectContext.Instance.UserEmailId);
                    userDetail.ClientId = CytefenConnectContext.Instance.CustomerId;
                    string text = await SettingsController.Instance.GetSettingTagValueAsync(userDetail, true, "ShowTeamsTab");
                    text = text.Replace("\"", "");
                    CytefenConnectSettings.Instance.ShowTeams = Convert.ToBoolean(text);
                    CytefenConnectSettings.Instance.IsShowTeamsSet = true;
                }

                mainWindow.ucOpenFolder.LoadQuickAccessTreeView(true);
                await LoadPinned();
                await LoadRecent();
                // The teams list is loaded only when the stored setting allows it.
                if (CytefenConnectSettings.Instance.ShowTeams)
                {
                    await LoadTeams();
                }

                LoadMyLinksData();
                LoadCompanyLinksData();
                Globals.ThisAddIn.PreviousBottomBarButtonSelection = "navigate";
                mainWindow.ucOpenFolder.grdFolderSelectMenu.Visibility = Visibility.Collapsed;
                mainWindow.ucOpenFolder.grdMultiSelectMenu.Visibility = Visibility.Collapsed;
                mainWindow.ucOpenFolder.grdSingleSelectMenu.Visibility = Visibility.Collapsed;
                mainWindow.ucOpenFolder.txtBlockNoItem.Visibility = Visibility.Collapsed;
                mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
                mainWindow.ucOpenFolder.trvFolderView.Visibility = Visibility.Collapsed;
                mainWindow.ucOpenFolder.StackSearchRefiner.Visibility = Visibility.Collapsed;
                // An empty CurrentFolderUrl with IsSite set to true marks the view as showing
                // sites rather than an open folder.
                mainWindow.ucOpenFolder.CurrentFolderUrl = string.Empty;
                mainWindow.ucOpenFolder.IsSite = true;
                // The width change is marshalled through Invoke onto the form's thread. The same
                // width is stored as PreviousTaskPaneWidth.
                Invoke(new Action(delegate
                {
                    Globals.ThisAddIn.TpControl.Width = SizeController.GetCompletelyExpandedTaskPaneWidth();
                }));
                Globals.ThisAddIn.PreviousTaskPaneWidth = SizeController.GetCompletelyExpandedTaskPaneWidth();

                ClearUi();
                Globals.ThisAddIn.TpControl.HideLoader();
                // Neither task is awaited, so this method can finish before they complete, and
                // exceptions inside them are not caught by the catch below.
                Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.RefreshMultipleFileUploadView(uploadEventArgs.MailIds).ConfigureAwait(false);
                mainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer(5).ConfigureAwait(false);
                if (!string.IsNullOrEmpty(uploadEventArgs.SearchText))
                {
                    mainWindow.ucOpenFolder.SearchTermTextBox.Text = uploadEventArgs.SearchText;
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Exception in ShowEmptyOpenFolderView");
            }
        }

        /// <summary>
        /// Expects RoutedEventArgs whose OriginalSource is a MenuItem bound to a SearchViewModel.
        /// Being async void, any exception escapes to the caller's synchronization context.
        /// </summary>
        private async void OpenSearchResultLocation(EventArgs e)
        {
            mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
            SearchViewModel searchViewModel = (SearchViewModel)((MenuItem)((RoutedEventArgs)(object)e).OriginalSource).DataContext;
            string text = searchViewModel.LocationLink;
            // For a file, the parent folder is taken by cutting at the last '/', e.g.
            // "/sites/a/Docs/report.docx" becomes "/sites/a/Docs". A link with no '/' makes
            // Substring throw because LastIndexOf returns -1.
            if (searchViewModel.IsFile)
            {
                text = searchViewModel.LocationLink.Substring(0, searchViewModel.LocationLink.LastIndexOf('/'));
                text = text.Replace("/Forms/AllItems.aspx", string.Empty);
            }

            // Removes the list view page so the link points at the library itself, e.g.
            // "/sites/a/Docs/Forms/AllItems.aspx" becomes "/sites/a/Docs".
            if (text.Contains("/Forms/AllItems.aspx"))
            {
                text = text.Replace("/Forms/AllItems.aspx", string.Empty);
            }

            mainWindow.ucOpenFolder.LoadQuickAccessTreeView(false);
            // These loaders are started without awaiting, so they run alongside the OpenContainer
            // call below.
            LoadPinned();
            LoadRecent();
            LoadTeams();
            LoadCompanyLinksData();
            LoadMyLinksData();
            // Null mail ids refresh the upload panel with no selected mails.
            Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.RefreshMultipleFileUploadView(null);
            mainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer(5);
            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(text, "folderview", null, true, false, false, false, "");
        }

        /// <summary>
        /// Opens an upload target folder without reloading quick access data. The panel expansion
        /// is awaited first, and ConfigureAwait(true) keeps later steps on the UI context, since
        /// they touch controls.
        /// </summary>
        private async void UploadMailsToFolder(EventArgs e)
        {
            mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
            Invoke(new Action(delegate
            {
                Globals.ThisAddIn.TpControl.Width = SizeController.GetCompletelyExpandedTaskPaneWidth();
            }));
            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer(15).ConfigureAwait(true);
            MultipleMailUploadEventArgs uploadEventArgs = (MultipleMailUploadEventArgs)e;
            // The fourth argument is false here, while the handler below, which reloads quick
            // access first, passes true.
            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(uploadEventArgs.FolderUrl, uploadEventArgs.FolderUrl, null, false, false, false, false, "");
            // Passes null mail ids, whereas LoadViewAndUploadMailsToFolder passes the mail ids
            // from the event args.
            mainWindow.ucOpenFolder.UploadSelectedMailsFolder(uploadEventArgs.FolderUrl, uploadEventArgs.WebUrl, null);
        }

        /// <summary>
        /// Like UploadMailsToFolder, but it first rebuilds the quick access data, awaiting each
        /// loader in turn, and it uploads the mail ids carried by the event args.
        /// </summary>
        private async void LoadViewAndUploadMailsToFolder(EventArgs e)
        {
            mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
            Invoke(new Action(delegate
            {
                Globals.ThisAddIn.TpControl.Width = SizeController.GetCompletelyExpandedTaskPaneWidth();
            }));
            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer(15).ConfigureAwait(true);
            MultipleMailUploadEventArgs uploadEventArgs = (MultipleMailUploadEventArgs)e;
            mainWindow.ucOpenFolder.LoadQuickAccessTreeView(false);
            await LoadPinned();
            await LoadRecent();
            await LoadTeams();
            LoadCompanyLinksData();
            LoadMyLinksData();
            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(uploadEventArgs.FolderUrl, uploadEventArgs.FolderUrl, null, true, false, false, false, "");
            mainWindow.ucOpenFolder.UploadSelectedMailsFolder(uploadEventArgs.FolderUrl, uploadEventArgs.WebUrl, uploadEventArgs.MailIds);
        }

        /// <summary>
        /// Accepts either the RoutedEventArgs from the clicked link, or a
        /// MultipleMailUploadEventArgs that wraps it in OriginalEventArgs along with mail ids.
        /// </summary>
        private async void OpenCompanyLink(EventArgs e)
        {
            try
            {
                mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
                mainWindow.ucOpenFolder.LoadQuickAccessTreeView(false);
                LoadPinned();
                LoadRecent();
                LoadTeams();
                LoadCompanyLinksData();
                LoadMyLinksData();
                List<string> mailIds = null;
                EventArgs originalEventArgs = e;
                if (e is MultipleMailUploadEventArgs multipleMailUploadEventArgs)
                {
                    mailIds = multipleMailUploadEventArgs.MailIds;
                    originalEventArgs = multipleMailUploadEventArgs.OriginalEventArgs;
                }

                Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.RefreshMultipleFileUploadView(mailIds);
                mainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer(5);
                ICompanyLink companyLink = null;
                // The catch repeats the same cast, so a second failure reaches the outer catch and
                // shows the invalid-link notice.
                try
                {
                    companyLink = (ICompanyLink)((FrameworkElement)((RoutedEventArgs)(object)originalEventArgs).OriginalSource).DataContext;
                }
                catch
                {
                    companyLink = (ICompanyLink)((FrameworkElement)((RoutedEventArgs)(object)originalEventArgs).OriginalSource).DataContext;
                }

                Favorite favorite = new Favorite(companyLink.Title, companyLink.Icon, companyLink.Location, companyLink.Settings, companyLink.Type, null, companyLink.ShowSitesType);
                XElement location = companyLink.Location;
                // The URL comes from the LocationUrl child of the link's Location XML. If that
                // element is missing, null is passed on.
                string locationUrl = location.Element((XName)"LocationUrl")?.Value;
                SharePointLocationInformation locationInformation = new SharePointLocationInformation(locationUrl);
                // The returned location is not used. An exception from resolving the data source
                // or the location sends control to the catch, which shows the invalid-link notice
                // instead of opening the container.
                await Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(locationInformation).GetContainerLocation(locationInformation);
                await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(locationUrl, companyLink.Title, favorite, true, false, false, false, "");
            }
            catch (Exception ex)
            {
                // Shows a light pink notification with the invalid-link text on the form's thread,
                // then starts the timer through OpenFolderStartTimer.
                Invoke(new Action(delegate
                {
                    mainWindow.ucOpenFolder.GrdMessageNotification.Visibility = Visibility.Visible;
                    mainWindow.ucOpenFolder.GrdMessageNotification.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(byte.MaxValue, 192, 203));
                    mainWindow.ucOpenFolder.txtMessageNotification.Text = CytefenResource.InvalidLink;
                }));
                OpenFolderStartTimer();
                _logger.LogError(ex.ToString());
            }
        }
    }
}
