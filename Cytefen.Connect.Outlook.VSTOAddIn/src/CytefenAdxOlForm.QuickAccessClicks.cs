/*
 * Handles the task pane's quick access clicks and drops. Search result and Teams clicks open a
 * folder location in the open-folder view. The quick access button shows the quick access pane and
 * hides every other panel. A drop on a recommended folder uploads mails to that folder, taking
 * them either from the task pane's unlogged-mail list or from the Outlook selection, and reports
 * each result through ProcessUploadResults. A small container pane class at the end returns fixed
 * padding edges.
 */
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.WpfControls.Recommendations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Cytefen.Connect.Context;
using Action = System.Action;
using Exception = System.Exception;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using DataGrid = System.Windows.Controls.DataGrid;
using DragEventArgs = System.Windows.DragEventArgs;
using Image = System.Windows.Controls.Image;
using TextBox = System.Windows.Controls.TextBox;
using Point = System.Drawing.Point;
using View = Microsoft.Office.Interop.Outlook.View;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Telerik.Windows.Controls;
using ListView = System.Windows.Controls.ListView;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    using AddinExpress.OL;
    using DataProvider;
    using Dispatcher = System.Windows.Threading.Dispatcher;
    using Button = System.Windows.Controls.Button;
    using CheckBox = System.Windows.Controls.CheckBox;
    using Clipboard = System.Windows.Clipboard;
    using Cursors = System.Windows.Input.Cursors;
    using Grid = System.Windows.Controls.Grid;
    using MessageBox = System.Windows.MessageBox;
    using Telerik.Windows;
    using UserControl = System.Windows.Controls.UserControl;
    using Timer = System.Windows.Forms.Timer;
    using Cytefen.Connect.OutlookEmailParser;


    /// <summary>
    /// Inherited ADXOutlook From for all TaskPane
    /// </summary>
    public partial class CytefenAdxOlForm : ADXOlForm
    {
        #region Event Handlers
        #region Tree_Grid View's Click event
        /// <summary>
        /// Navigate the location from seaarch result
        /// 
        /// Changes: The explorer container didn't show quick access folder view. Navigate the location.
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void TvSearchView_Click_Navigate(object sender, EventArgs e)
        {
            // Before any navigation, the open-folder view is shown and refilled: the quick access
            // tree, the pinned, recent, Teams, company and personal link lists, and the multi-file
            // upload view, which is refreshed with null and then expanded on a timer.
            mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
            mainWindow.ucOpenFolder.LoadQuickAccessTreeView();
            LoadPinned();
            LoadRecent();
            LoadTeams();
            LoadCompanyLinksData();
            LoadMyLinksData();
            Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.RefreshMultipleFileUploadView(null);
            mainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer();
            // If the clicked element's type matches no case below, location stays empty and
            // nothing is opened.
            var location = string.Empty;
            // The switch is on the runtime type name of OriginalSource, the innermost element that
            // was hit. Each case casts e to RoutedEventArgs and the element's DataContext to
            // SearchViewModel, so both casts must hold. A click that lands on any other element
            // type falls through without navigating.
            switch (((RoutedEventArgs)e).OriginalSource.GetType().Name)
            {
                case "TextBlock":
                    var clickedTextBlock = (TextBlock)((RoutedEventArgs)e).OriginalSource;
                    var textBlockSearchItem = (ViewModel.SearchViewModel)clickedTextBlock.DataContext;
                    // Removing "/Forms/AllItems.aspx" turns a library view page link into the
                    // library's own URL; for example ".../Shared Documents/Forms/AllItems.aspx"
                    // becomes ".../Shared Documents". Replace removes every occurrence, not just a
                    // trailing one.
                    location = textBlockSearchItem.LocationLink.Replace("/Forms/AllItems.aspx", "");
                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(location, textBlockSearchItem.Title, null, true);
                    break;

                // The Grid, Border and Image cases repeat the TextBlock steps and differ only in
                // the element type cast.
                case "Grid":
                    var clickedGrid = (Grid)((RoutedEventArgs)e).OriginalSource;
                    var gridSearchItem = (ViewModel.SearchViewModel)clickedGrid.DataContext;
                    location = gridSearchItem.LocationLink.Replace("/Forms/AllItems.aspx", "");
                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(location, gridSearchItem.Title, null, true);
                    break;
                case "Border":
                    var clickedBorder = (Border)((RoutedEventArgs)e).OriginalSource;
                    var borderSearchItem = (ViewModel.SearchViewModel)clickedBorder.DataContext;
                    location = borderSearchItem.LocationLink.Replace("/Forms/AllItems.aspx", "");
                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(location, borderSearchItem.Title, null, true);
                    break;
                case "Image":
                    var clickedImage = (Image)((RoutedEventArgs)e).OriginalSource;
                    var imageSearchItem = (ViewModel.SearchViewModel)clickedImage.DataContext;
                    location = imageSearchItem.LocationLink.Replace("/Forms/AllItems.aspx", "");
                    await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(location, imageSearchItem.Title, null, true);
                    break;
            }


        }

        #endregion
        #region Teams Panel' Event

        /// <summary>
        /// Open Teams panel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void LstTeamsView_Click(object sender, EventArgs e)
        {
            // openFolderPart is made visible before the await and set again after it, alongside
            // the other parts shown there.
            mainWindow.ucOpenFolder.openFolderPart.Visibility = Visibility.Visible;
            // The Team comes from the DataContext of the routed Source element; the "as" cast
            // gives null if that context is not a Team.
            Cytefen.Connect.ViewModel.Team data = ((FrameworkElement)((RoutedEventArgs)e).Source).DataContext as Cytefen.Connect.ViewModel.Team;
            var folderToLoadUrl = data.LibraryUrl;
            // A LibraryUrl that starts with "/" is treated as relative and gets the team's WebUrl
            // prepended; any other value is used unchanged.
            if (folderToLoadUrl.StartsWith("/"))
            {
                folderToLoadUrl = data.WebUrl + folderToLoadUrl;
            }
            // if non then navigate to specific folder.
            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(folderToLoadUrl, data.Name);

            // Once the container is open, the folder part, the location strip and the folder tree
            // are shown and the search result grid is collapsed, so the tree takes the place of
            // any search results.
            mainWindow.ucOpenFolder.openFolderPart.Visibility = Visibility.Visible;
            mainWindow.ucOpenFolder.StackLocation.Visibility = Visibility.Visible;
            mainWindow.ucOpenFolder.trvFolderView.Visibility = Visibility.Visible;
            mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility = Visibility.Collapsed;
        }

        #endregion
        #region Quick access's event

        /// <summary>
        /// Open quick access view as default when press on the Quick access button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private async void QuickAccessButton_Click(object sender, EventArgs e)
        {
            // The previous selection is recorded as "search", and DoYouWantToShowSearchResult is
            // set to true, before the panes below are switched.
            Globals.ThisAddIn.PreviousBottomBarButtonSelection = "search";
            ObjMainWindow.ucOpenFolder.IsNavigateFromSearch = true; // to identify navigate from button's click

            Globals.ThisAddIn.DoYouWantToShowSearchResult = true;

            // Invoke runs the width change on the form's own thread and blocks until it has
            // finished.
            Invoke(new Action(() =>
            {
                Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth();
            }));

            // The order is: show the main content chain down to the search control, show the
            // bottom bar and clear its selection, hide each other panel, then show the quick
            // access top bar and expand it before loading its data.
            mainWindow.MainContent.Visibility = Visibility.Visible;
            mainWindow.ucContainer.Visibility = Visibility.Visible;
            mainWindow.ucContainer.ucSearch.Visibility = Visibility.Visible;

            ShowBottomBar();
            BottomBarClearSelection();

            HideUnloggedEmailPanel();
            HideRecommendationsView();
            HideLogEmailView();
            HideEmailLogStatusView();
            HideNavigateView();
            HideConversationView();
            HideLogHistoryView();
            HideSideBar();
            HideSettingPane();
            HideOpenFolderView();

            ShowQuickAccessTopBar();
            ExpandQuickAccess();
            // Because of ConfigureAwait(false), code placed after this await would not resume on
            // the UI thread; nothing follows it now.
            await LoadQuickAccessData().ConfigureAwait(false);
        }

        #endregion




        #region Recommended Folder DataGrid drag and drop events
        /// <summary>
        /// Handles the OnDrop event when user drops an email in the treeview.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void GrdRecommendedFolderDrop_OnDrop(object sender, EventArgs e)
        {
            // The finally block hides the progress bar on every exit, including the early return
            // for a multiple selection and any exception logged by the catch.
            try
            {
                ShowProgressBar();
                string WebUrl = string.Empty;
                string FolderUrl = string.Empty;
                // The target comes from the sender. A recommendation TreeView supplies it through
                // its FolderViewModel DataContext. A Button supplies it through a TreeView in its
                // DataContext, whose FolderName must be a FolderViewModel. For any other sender,
                // both URLs stay empty strings.
                if (sender is Cytefen.Connect.WpfControls.Recommendations.TreeView)
                {
                    var folder = ((Cytefen.Connect.WpfControls.Recommendations.TreeView)sender).DataContext as Cytefen.Connect.ViewModel.FolderViewModel;
                    WebUrl = folder.RootFolderPath;
                    FolderUrl = folder.LogLocationPath;
                }
                else if (sender is Button)
                {
                    var button = (Button)sender;
                    var folder = ((Cytefen.Connect.WpfControls.Recommendations.TreeView)button.DataContext).FolderName as Cytefen.Connect.ViewModel.FolderViewModel;
                    WebUrl = folder.RootFolderPath;
                    FolderUrl = folder.LogLocationPath;
                }
                // The Explorer selection is read at drop time but is used only on the path for
                // mails that were not dragged from the task pane.
                Selection selection = Globals.ThisAddIn.Application.ActiveExplorer().Selection;
                NameSpace outlookNameSpace = Globals.ThisAddIn.Application.GetNamespace("MAPI");
                bool hasEmailDraggedInTaskPanel = false;
                // The dragged id is added to the list that ListUnloggedMaildIds returns, and that
                // same list is then looped over for the upload.
                var selectedEmailid = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds;

                #region check for drag event initialized from task panel
                var dragArgs = e as DragEventArgs;


                // A DragEventArgs that carries the "dragEmailID" format marks a drag from the task
                // pane, and its id is added only if it is not already listed. A plain
                // RoutedEventArgs, such as from a gesture, counts as a task pane drag only when
                // the previous bottom bar selection was "notification".
                if (dragArgs != null)
                {
                    if (dragArgs.Data.GetDataPresent("dragEmailID"))
                    {
                        hasEmailDraggedInTaskPanel = true;
                        var selectedEmailId = Convert.ToString(dragArgs.Data.GetData("dragEmailID"));
                        if (!selectedEmailid.Contains(selectedEmailId))
                        {
                            selectedEmailid.Add(selectedEmailId);
                        }
                    }
                }
                else if (e is RoutedEventArgs)
                {
                    /* for scense whene user use gesture to drag email (rfom task panel not possible to undrag) */
                    if (Globals.ThisAddIn.PreviousBottomBarButtonSelection == "notification")
                    {
                        hasEmailDraggedInTaskPanel = true;
                    }
                }

                // list that holds references to files uploaded to sharepoint
                List<IUploadStatus> uploadStatusResults = new List<IUploadStatus>();


                #endregion
                // The task pane path uploads every id in selectedEmailid. The else branch works
                // from the Outlook selection instead.
                if (hasEmailDraggedInTaskPanel)
                {
                    //get web Url from grid item
                    if (selectedEmailid != null && selectedEmailid.Count > 0)
                    {
                        MAPIFolder sentMailFolder = Globals.ThisAddIn.Application.GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderSentMail);

                        foreach (var emailId in selectedEmailid)
                        {
                            // GetItemFromID returns non-mail items as null through the "as" cast;
                            // such ids are skipped so the remaining mails are still uploaded.
                            var mailItem = outlookNameSpace.GetItemFromID(emailId, Type.Missing) as MailItem;
                            if (mailItem == null) continue;
                            // Each mail is stored under its subject plus ".eml". Whether
                            // attachments are uploaded as well follows the
                            // SettingUploadAttachments setting, and no attachment subset is given.
                            var uploadResult = await EmailController.UploadMailAndAttachmentAsync(mailItem,
                                WebUrl, FolderUrl, mailItem.Subject + ".eml",
                                uploadAttachments: CytefenConnectSettings.Instance.SettingUploadAttachments,
                                selectedAttachments: null);
                            uploadStatusResults.AddRange(uploadResult);
                            // Failures in ProcessUploadResults are caught and logged for each
                            // mail, so the loop goes on with the remaining ids.
                            try
                            {
                                // The second argument is true on this task pane path and false on
                                // the selection path below.
                                EmailLogEventArgs _event = new EmailLogEventArgs(emailId, true);
                                ProcessUploadResults(uploadResult, _event);
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError(ex, "Failed to upload results or get status of upload result", "GrdRecommendedFolderDrop_OnDrop");
                            }
                        }

                        #region This is becuase there is some issue with the notification's datagrid view to refresh

                        // The unlogged list is read once here. The local function then assigns it
                        // to RefreshUnloggedMails on the form's thread through Invoke.
                        var refreshUnloggedMaill = NotificationController.GetUnloggedMailsXmlToList();

                        void RefreshUnloggedMailList()
                        {
                            try
                            {
                                Globals.ThisAddIn.TpControl.RefreshUnloggedMails = refreshUnloggedMaill;
                                var trial = NotificationController.GetUnloggedMailsXmlToList();
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError(ex, "Failed to show unlogged emails", "GrdRecommendedFolderDrop_OnDrop");
                            }
                        }

                        Invoke(new Action(RefreshUnloggedMailList));

                        // After the refresh, the notification icon highlight handler is called
                        // directly with this form as sender.
                        NotificationIconHighlight(this, EventArgs.Empty);
                        #endregion
                    }
                }
                else
                {
                    // we want to log the <>current selection.Email whether is contained in unlogged notification list or not
                    if (selection.Count > 1)
                    {
                        /*
                         * For this scenarion number mail item upload status will not sshow in RecentEmailLog pane because of already uploaded mail showing error to upload again
                         */
                        UcContainer_MultipleMailUploadEvent(sender, new MultipleMailUploadEventArgs() { FolderUrl = FolderUrl, WebUrl = WebUrl });
                        return;
                    }
                    else
                    {

                        (List<string> batch1, List<string> batch2) = await EmailController.GetLatestIncomingMailItemByConversation();

                        foreach (string mailId in batch1)
                        {
                            MailItem mailItem = outlookNameSpace.GetItemFromID(mailId, Type.Missing) as MailItem;
                            List<IUploadStatus> uploadResult = await EmailController.UploadMailAndAttachmentAsync(mailItem,
                            WebUrl, FolderUrl, mailItem.Subject + ".eml",
                            uploadAttachments: CytefenConnectSettings.Instance.SettingUploadAttachments,
                            selectedAttachments: null);
                            uploadStatusResults.AddRange(uploadResult);

                            EmailLogEventArgs _event = new EmailLogEventArgs(mailId, false);
                            ProcessUploadResults(uploadResult, _event);
                        }
                        // Only MailItem entries in the selection are uploaded; any other item type
                        // in it is passed over.
                        foreach (var item in selection)
                        {
                            if (item is MailItem mailItem)
                            {
                                if (batch1.Contains(mailItem.EntryID) || batch2.Contains(mailItem.ConversationID))
                                    continue;
                                List<IUploadStatus> uploadResult = await EmailController.UploadMailAndAttachmentAsync(mailItem,
                                WebUrl, FolderUrl, mailItem.Subject + ".eml",
                                uploadAttachments: CytefenConnectSettings.Instance.SettingUploadAttachments,
                                selectedAttachments: null);
                                uploadStatusResults.AddRange(uploadResult);

                                EmailLogEventArgs _event = new EmailLogEventArgs(mailItem.EntryID, false);
                                ProcessUploadResults(uploadResult, _event);
                            }
                        }
                        // After the uploads, the task pane is set back to its expanded width on
                        // the form's thread.
                        Invoke(new Action(() =>
                        {
                            Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth();
                        }));
                    }
                }


                // show path length warning if required
                EmailController.ShowPathUrlTooLongMessageIfAny(uploadStatusResults);

            }
            catch (Exception ex)
            {
                // Any exception not already caught per mail ends the drop and is logged under this
                // method's name.
                _logger.LogError(ex, "Something went wrong in {methodName}", "GrdRecommendedFolderDrop_OnDrop");
            }
            finally
            {
                HideProgressBar();
            }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Container pane whose Padding property returns fixed edges: top and bottom -2, left 0 and
    /// right -1.
    /// </summary>
    public class MyContainerPane : ADXContainerControlOL
    {
        public override System.Windows.Forms.Padding Padding
        {
            get
            {
                // Padding is a struct, so changing this local copy leaves base.Padding as it is.
                // Only the returned value carries the fixed edges, whatever the base values were.
                var original = base.Padding;
                original.Bottom = -2;
                original.Top = -2;
                original.Left = 0;
                original.Right = -1;
                return original;
            }
        }
    }
}
