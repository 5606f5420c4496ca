using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Threading.Tasks;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Resources.Resources;
using Microsoft.Extensions.Logging;
using Microsoft.WindowsAPICodePack.Dialogs;
using Cytefen.Connect.LoggerHelp;
using System.Net.Http;
using System.IO;
using Microsoft.Toolkit.Diagnostics;
using System.Collections.Specialized;
using Newtonsoft.Json;
using System.Threading;
using Cytefen.Connect.Lormenex;
using Cytefen.Connect.Lormenex.Exceptions;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class CytefenAdxOlForm
    {
        /// <summary>
        /// Assumes the click came through WPF routing, so e is a RoutedEventArgs and the source's
        /// DataContext is the ICompanyLink. Any other sender fails these casts.
        /// </summary>
        private async void AdvancedMenuCompanyLink_Click(object sender, EventArgs e)
        {
            ICompanyLink companyLink = ((FrameworkElement)((RoutedEventArgs)e).Source).DataContext as ICompanyLink;
            var companyLinkFavorite = new Favorite(companyLink.Title, companyLink.Icon, companyLink.Location,
                companyLink.Settings, companyLink.Type, null, companyLink.ShowSitesType);

            // LocationUrl is read from the link's Location XML. When the element is missing,
            // OpenContainer receives null.
            var locationUrl = companyLink.Location.Element("LocationUrl")?.Value;
            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(locationUrl, companyLink.Title, companyLinkFavorite);
            // The folder tree and location bar are shown and search results hidden only after
            // OpenContainer has finished.
            Invoke(new Action(() =>
            {
                mainWindow.ucOpenFolder.openFolderPart.Visibility = Visibility.Visible;
                mainWindow.ucOpenFolder.StackLocation.Visibility = Visibility.Visible;
                mainWindow.ucOpenFolder.trvFolderView.Visibility = Visibility.Visible;
                mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility = Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// Every path returns true, whether the url is empty, the user cancels or the pin is
        /// deleted. Callers cannot tell from the result whether anything was removed.
        /// </summary>
        private async Task<bool> HandleDeletePinnedFolderAsync(string folderAbsoluteUrl)
        {
            if (string.IsNullOrEmpty(folderAbsoluteUrl))
            {
                return true;
            }

            bool deleteConfirm = false;
            // deleteConfirm is set only inside the OK callback. The check below relies on that
            // callback having run before ShowConfirmationMessage returns.
            ModalPopUpHelper.ShowConfirmationMessage(CytefenResource.DeletePinnedFolderConfirmation, CytefenResource.UnPinFolder, "UnPinFolder", "Cancel", _ =>
            {
                deleteConfirm = true;
            }, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);

            if (!deleteConfirm)
            {
                return true;
            }

            // ConfigureAwait(false) lets the continuation run off the UI thread. That is why the
            // reload below goes through Invoke.
            await PinnedFoldersController.Instance.DeletePinnedFolderAsync(folderAbsoluteUrl).ConfigureAwait(false);
            Invoke(new Action(() =>
            {
                // Reloads the pinned list so the removed folder disappears from the panel.
                LoadPinned(true);
            }));

            return true;
        }

        private async void CurrentExplorer_SelectionChangeEvent()
        {
            try
            {
                // Invoke needs a window handle. Without this guard, selection events that arrive
                // before the form has one would throw.
                if (IsHandleCreated)
                {
                    mainWindow.ucOpenFolder.AttachmentDrop = false;

                    var selection = Globals.ThisAddIn.Application.ActiveExplorer().Selection;
                    string emailCount = string.Format(CytefenResource.MultipleEmailCount, selection.Count);
                    mainWindow.ucOpenFolder.txtEmailCount.Text = emailCount;
                    if (selection.Count <= 0)
                    {
                        Invoke(new Action(() =>
                        {
                            ShowSelectEmailView();
                            HideRecommendationsView();
                            HideEmailLogStatusView();
                            // Clearing the stored id means that reselecting the same mail later
                            // counts as a change and reloads the panel.
                            _previouslySelectedMailId = string.Empty;
                        }));
                        return;
                    }
                    if (selection.Count == 1)
                    {
                        // Outlook selection collections are 1-based, so index 1 is the only item
                        // here.
                        if (selection[1] is MailItem)
                        {
                            var selectedMail = selection[1] as MailItem;

                            // This is to avoid flickering of the side panel
                            if (!string.IsNullOrEmpty(_previouslySelectedMailId) && selectedMail.EntryID == _previouslySelectedMailId)
                            {
                                return;
                            }
                            // Stored so that a repeated event for the same mail returns early
                            // above.
                            _previouslySelectedMailId = selectedMail.EntryID;

                            Invoke(new Action(() =>
                            {
                                Globals.Ribbons.CytefenRibbon.btnCreateCase.Enabled = true;
                            }));
                        }
                        else
                        {
                            // A single item that is not a mail still clears the stored id, and
                            // Create Case is disabled.
                            _previouslySelectedMailId = string.Empty;
                            Invoke(new Action(() =>
                            {
                                Globals.Ribbons.CytefenRibbon.btnCreateCase.Enabled = false;
                            }));
                        }
                    }
                    else if (selection.Count > 1)
                    {
                        _previouslySelectedMailId = string.Empty;
                        Invoke(new Action(() =>
                        {
                            Globals.Ribbons.CytefenRibbon.btnCreateCase.Enabled = false;
                        }));
                    }

                    // Cancel any previously running tasks
                    if (_selectedEmailTokenSource != null)
                    {
                        // Cancels the token handed to the previous selection's detail load. That
                        // stops stale suggestions from an earlier mail from still arriving.
                        _selectedEmailTokenSource.Cancel();
                    }
                    _selectedEmailTokenSource = new CancellationTokenSource();

                    await Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.RefreshMultipleFileUploadView();

                    // Email details load only while the open-folder view is not shown.
                    if (Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.Visibility != Visibility.Visible)
                    {
                        LoadSelectedEmailDetails(_selectedEmailTokenSource.Token);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails("CurrentExplorer_SelectionChangeEvent"));
            }
        }

        private async void DownloadSelectedFilesMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var fileList = mainWindow.ucOpenFolder.FileLocationPathList;
                // A null or empty list returns before the folder picker is shown.
                if (fileList == null || fileList.Count <= 0)
                {
                    return;
                }

                var folderDialog = new CommonOpenFileDialog();
                folderDialog.IsFolderPicker = true;

                if (folderDialog.ShowDialog() != CommonFileDialogResult.Ok)
                {
                    return;
                }

                for (int i = 0; i < fileList.Count; i++)
                {
                    // Each entry holds two parts separated by _splitChar. Part 0 is the
                    // server-relative path, and part 1 is an absolute url used only for its scheme
                    // and host.
                    var filePath = fileList[i].Split(_splitChar);
                    var destination = filePath[0];
                    var pathToEncode = filePath[1];
                    var filename = GetTheFileName(destination);

                    // The file name is appended to the chosen folder with a backslash. For
                    // example, C:\Docs plus a.docx gives C:\Docs\a.docx.
                    var absoluteFileLocation = $@"{folderDialog.FileName}\{filename}";

                    var proceedWithDownloadingFileAndOverwriteTheFileIfAlreadyExists = false;

                    // If the file already exists at the chosen destination, ask the use if it needs to be overwritten or cancel the operation
                    if (File.Exists(absoluteFileLocation))
                    {
                        var message = CytefenResource.FileExistsMessage.Replace("{filename}", $"'{filename}'");
                        var title = CytefenResource.FileExists;
                        var okButtonText = "Overwrite";
                        var cancelButtonText = "Cancel";

                        // overwriteOk becomes true only if the user picks Overwrite. Cancel leaves
                        // it false, so the file is skipped.
                        ModalPopUpHelper.ShowConfirmationMessage(message, title, okButtonText, cancelButtonText,
                                                                 _ => { proceedWithDownloadingFileAndOverwriteTheFileIfAlreadyExists = true; },
                                                                 Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                    }
                    else
                    {
                        proceedWithDownloadingFileAndOverwriteTheFileIfAlreadyExists = true;
                    }

                    if (!proceedWithDownloadingFileAndOverwriteTheFileIfAlreadyExists)
                    {
                        // A declined file only skips to the next entry; the rest of the list still
                        // downloads.
                        continue;
                    }

                    try
                    {
                        var fileContentResponse = await FileOperations.GetFileContentAsync(new Uri(pathToEncode).GetLeftPart(UriPartial.Authority) + destination).ConfigureAwait(true);

                        File.WriteAllBytes(absoluteFileLocation, fileContentResponse);
                    }
                    catch (CytefenConnectFileDownloadException ex)
                    {
                        string message = $"{CytefenResource.FileDownloadErrorMessageHead}:\n\n{ex.Filename}";
                        Invoke(new Action(() =>
                        {
                            ModalPopUpHelper.ShowMessage(message, CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                        }));
                    }
                    catch
                    {
                        // Any other exception leaves the loop. The outer catch logs it and shows
                        // the generic error, and the remaining files are not downloaded.
                        throw;
                    }
                }
            }
            catch (Exception er)
            {
                _logger.LogError(er.ToString());
                Invoke(new Action(() =>
                {
                    ModalPopUpHelper.ShowMessage(CytefenResource.GenericErrorMessage, CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                }));
            }
        }

        private async Task OpenSelectedFilesMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var fileList = mainWindow.ucOpenFolder.FileLocationPathList;
                var filePathCollection = new StringCollection();
                if (fileList != null && fileList.Count > 0)
                {
                    foreach (var path in fileList)
                    {
                        var filePath = path.Split(_splitChar);
                        var destination = filePath[0];
                        string filename;
                        filename = Tools.GetTheFileName(destination);
                        var extension = GetTheExtension(destination);

                        try
                        {
                            var bytes = await FileOperations.GetFileContentAsync(new Uri(filePath[1]).GetLeftPart(UriPartial.Authority) + destination).ConfigureAwait(true);
                            // Files go to the temp folder under their own name, so an earlier temp
                            // copy with the same name is overwritten.
                            string fullFilePath = $"{Path.GetTempPath()}\\{filename}";
                            File.WriteAllBytes(fullFilePath, bytes);
                            filePathCollection.Add(fullFilePath);
                        }
                        catch (CytefenConnectFileDownloadException ex)
                        {
                            string message = $"{CytefenResource.FileDownloadErrorMessageHead}:\n\n{ex.Filename}";
                            Invoke(new Action(() =>
                            {
                                ModalPopUpHelper.ShowMessage(message, CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                            }));
                        }
                        catch
                        {
                            throw;
                        }
                    }

                    // All files are downloaded, but only the first one in the collection is
                    // opened.
                    if (filePathCollection.Count > 0)
                    {
                        // The file is opened with shell execute on a separate STA thread, so the
                        // handler does not wait for the associated program.
                        Thread thread = new Thread(() =>
                        {
                            System.Diagnostics.Process pc = new System.Diagnostics.Process();
                            pc.StartInfo.FileName = filePathCollection[0];
                            pc.StartInfo.UseShellExecute = true;
                            pc.Start();
                        });

                        thread.TrySetApartmentState(ApartmentState.STA);
                        thread.Start();
                    }
                }
            }
            catch (Exception er)
            {
                _logger.LogError(er.ToString());
                Invoke(new Action(() =>
                {
                    ModalPopUpHelper.ShowMessage(CytefenResource.GenericErrorMessage, CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                }));
            }
        }


        private async Task ProcessEmailStatus(CancellationToken cancellationToken, string source = "RefreshUnloggedMails")
        {
            try
            {
                // Only while search results are visible and the ribbon view group is shown. A
                // search type of 0 clears the attachment filter.
#if OLDER_VERSION // left out of the build: the ribbon's view group (grpView) and the spotlight view (ucSpotlightView) of an older version exist nowhere
                if (Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility == Visibility.Visible &&
                    Globals.Ribbons.CytefenRibbon.grpView.Visible)
                {
                    if (Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.GetSearchType() == 0)
                    {
                        Globals.ThisAddIn.TpControl.mainWindow.ucContainer.ucSpotlightView.UcSpotlightViewRecents.FilterMemo.AttachmentName = string.Empty;
                    }

                    // For the default source the method stops here. Other sources go on to check
                    // the selection.
                    if (source == "RefreshUnloggedMails") return;
                }
#endif

                // Check if user has selected single email
                var explorer = Globals.ThisAddIn.Application.ActiveExplorer();
                if (explorer == null) return;
                var selection = explorer.Selection;
                // Zero or several selected items both count as "no single email", so the
                // select-email prompt is shown.
                if (selection == null || selection.Count <= 0 || selection.Count > 1)
                {
                    await ExecuteInUiAsync(7, () => ShowSelectEmailView());
                    await ExecuteInUiAsync(7, () => HideRecommendationsView());
                    await ExecuteInUiAsync(7, () => HideEmailLogStatusView());
                    return;
                }
                // One selected item that is not a MailItem is treated the same way.
                if (!(selection[1] is MailItem))
                {
                    await ExecuteInUiAsync(7, () => ShowSelectEmailView());
                    await ExecuteInUiAsync(7, () => HideRecommendationsView());
                    await ExecuteInUiAsync(7, () => HideEmailLogStatusView());
                    return;
                }

                // Suggestions load with the caller's token, so a newer selection can cancel them.
                await ExecuteInUiAsync(7,
                                       () => mainWindow.ucContainer.ucRecommendation.TriggerLoadSuggestions(cancellationToken));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong at {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails("ProcessEmailStatus"));
            }
        }

#if OLDER_VERSION // left out of the build: the check box of an upload list that no view has; UploadMailsViewModel (ViewModel/) has no EmailSizeExceeded or other size member, and the open-folder view fills SelectedEmails itself (CytefenAdxOlForm.ContainerEvents)
        private void UploadMailsListBox_OnCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            var selectedMail = (sender as System.Windows.Controls.CheckBox)?.DataContext as UploadMailsViewModel;
            if (selectedMail == null)
            {
                return;
            }

            // An oversized mail is unchecked again and never added to SelectedEmails. The user
            // only sees the message.
            if (selectedMail.EmailSizeExceeded)
            {
                (sender as System.Windows.Controls.CheckBox).IsChecked = false;
                var title = CytefenResource.Confirmation;
                var message = CytefenResource.FileWithSizeExceedsSisLimit.Replace("{emailSubject}", $"'{selectedMail.Subject}'");
                ModalPopUpHelper.ShowMessage(message, title, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            }
            else
            {
                Invoke(new Action(() =>
                {
                    mainWindow.ucOpenFolder.SelectedEmails.Add(selectedMail);
                }));
            }
        }
#endif

        /// <summary>
        /// Returns an unlogged email by its EntryID
        /// </summary>
        /// <param name="id"></param>
        /// <returns>A UnloggedEmails object</returns>
        public UnloggedEmails GetUnloggedEmailById(string id)
        {
            // Returns null when the list is null or no entry has that EntryID. The first match
            // wins if ids repeat.
            return RefreshUnloggedMails?.FirstOrDefault(e => e.MailId == id);
        }

        private async void UnloggedEmailsCountEvent(object sender, EventArgs e)
        {
            // The sender is expected to be the refreshed list itself; a sender of any other type
            // fails the cast.
            var refreshUnloggedMaill = (List<UnloggedEmails>)sender;
            Invoke(new Action(() =>
            {
                CytefenCommon.ReloadUnloggedMail(refreshUnloggedMaill, false);

                Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.txtNotificationLog.Text = string.Format(CytefenResource.NotificationLog, Convert.ToString(refreshUnloggedMaill.Count));
                // The notification bar is shown with its timer only when unlogged mails remain,
                // and it is hidden at zero.
                if (refreshUnloggedMaill.Count > 0)
                {
                    ShowNotificationBarStartTimer();
                }
                else
                {
                    HideNotificationBar();
                }
            }));
        }

#if OLDER_VERSION // left out of the build: the accordion control (CytefenAccordion) of an older pane exists nowhere and nothing raises this
        private void AccordianExpanded(object sender, EventArgs e)
        {
            // Assumes the sender is a CytefenAccordion whose ItemsSource is a
            // List<UnloggedEmails>. Otherwise the list passed on is null.
            var refreshUnloggedMaill = (sender as CytefenAccordion).ItemsSource as List<UnloggedEmails>;
            Invoke(new Action(() =>
            {
                CytefenCommon.ReloadUnloggedMail(refreshUnloggedMaill, true);
            }));
        }
#endif

        private void PinnedAccordianExpanded(object sender, EventArgs e)
        {
            Invoke(new Action(() =>
            {
                LoadPinned();
            }));
        }

#if OLDER_VERSION // left out of the build: the accordion control (CytefenAccordion) of an older pane exists nowhere and nothing raises this
        private void RecentAccordianExpanded(object sender, EventArgs e)
        {
            var refreshUnloggedMaill = (sender as CytefenAccordion).ItemsSource as List<UnloggedEmails>;
            Invoke(new Action(() =>
            {
                mainWindow.ucOpenFolder.LoadRecent();
            }));
        }
#endif
    }
}
