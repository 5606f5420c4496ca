/*
 * Handles pinning, unpinning, deleting and mail drops for the OpenFolder control.
 * AddToFavoriteFromTreeview turns a tree URL into its container folder, picks a display name and
 * opens the pin rename dialog. UnpinFolderAsync asks for confirmation before it removes the tree
 * node. The two menu handlers read a URL from the clicked Telerik menu item and open a delete
 * modal whose callback runs DeleteFile or DeleteFolder. Companylinks_OnDrop uploads mails dropped
 * on a company link by one of three routes, and its finally block hides the loader on every exit.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    using Common;
    using Context;
    using Controller;
    using Controllers;
    using DataProvider;
    using DataProvider.Base;
    using EventArguments;
    using Cytefen.Connect.Resources.Resources;
    using Cytefen.LocationData.Abstraction.DataSource.Functions;
    using Cytefen.LocationData.Abstraction.Location;
    using Cytefen.LocationData.SharePoint.LocationInfo;
    using Logging;
    using Microsoft.Office.Interop.Outlook;
    using Resources;
    using ServiceModel.Emails;
    using Telerik.Windows;
    using Telerik.Windows.Controls;
    using ViewModel;
    using WPFUserControls;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Versioning;
    using System.Threading.Tasks;
    using System.Web;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Media.Animation;
    using WpfControls;
    using WpfControls.NavigateControls;
    using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
    using WpfControls.Properties;
    using Exception = System.Exception;
    using ModalPopUpHelper = Cytefen.Connect.Controllers.Utility.ModalPopUpHelper;

    /// <summary>
    /// Interaction logic for OpenFolder.xaml
    /// </summary>
    public partial class OpenFolder : UserControl
    {
        /// <summary>
        /// Builds a pin for the folder that contains locationUrl, not for locationUrl itself. The
        /// name is the container's title unless the selected link list item has a non-empty Title.
        /// When the name ends up empty, no dialog is shown.
        /// </summary>
        private async Task AddToFavoriteFromTreeview(string locationUrl)
        {
            #region extracting data from url

            var locationdata = new SharePointLocationInformation(locationUrl);
            // The data source is chosen from the SharePoint location data, and that source
            // resolves the containing location; every later value comes from this container.
            var containerlocation = await Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(locationdata).GetContainerLocation(locationdata);
            var folderdata = containerlocation;
            var folderName = await folderdata.GetTitle();

            try
            {
                if (this._selectedLinkListItem != null)
                {
                    // Any failure while reading the Title field is logged in the catch below, and
                    // folderName keeps the container title.
                    var title = await this._selectedLinkListItem?.FieldValues["Title"]?.GetValue() as string;
                    if (string.IsNullOrEmpty(title).Equals(false))
                    {
                        folderName = title;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
            }

            // This cast throws when the container's location information is not
            // SharePointLocationInformation; that happens outside the try, so the exception leaves
            // the method.
            var data = (SharePointLocationInformation)folderdata.LocationInformation;
            #endregion

            if (string.IsNullOrEmpty(folderName).Equals(false))
            {
                // Location is the container's own URL, ParentLocation its list URL and WebUrl its
                // site URL; the customer and user ids come from the shared context singleton.
                var model = new PinnedFolderData
                {
                    FolderName = folderName,
                    ClientId = CytefenConnectContext.Instance.CustomerId,
                    Location = data.LocationUrl,
                    ParentLocation = data.ListUrl,
                    UserId = CytefenConnectContext.Instance.UserEmailId,
                    WebUrl = data.SiteUrl,
                };
                EmailController.ShowPinRenameDialog(model, true, true);
            }
        }

        /// <summary>
        /// Every path returns true, so the result does not show whether the pin was removed. An
        /// empty URL returns at once without any prompt.
        /// </summary>
        private async Task<bool> UnpinFolderAsync(string folderAbsoluteUrl)
        {
            if (string.IsNullOrEmpty(folderAbsoluteUrl))
            {
                return true;
            }

            var deleteConfirm = false;
            // deleteConfirm is read straight after this call, so it is true only if the confirm
            // callback has run before ShowConfirmationMessage returns.
            ModalPopUpHelper.ShowConfirmationMessage(CytefenResource.DeletePinnedFolderConfirmation, CytefenResource.UnPinFolder, "UnPinFolder", "Cancel",
                                                     _ => deleteConfirm = true, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            if (!deleteConfirm)
            {
                return true;
            }

            // ConfigureAwait(false) lets the code after this await run off the UI thread, so the
            // tree node is removed through Dispatcher.Invoke.
            var deleted = await PinnedFoldersController.Instance.DeletePinnedFolderAsync(folderAbsoluteUrl).ConfigureAwait(false);
            if (deleted)
            {
                this.Dispatcher.Invoke(() => this.RemovePinnedTreeviewItem(folderAbsoluteUrl));
            }

            return true;
        }

        // Despite its name this deletes the file at the menu item's ItemUrl (the "Open in browser" items carry only
        // FileOpenUrl), so no menu item is attached to it: a file's "Delete" goes to DeleteSingleFile (OpenFolder.ContextMenu.cs).
        private async void OpenInBrowserOptionMenu_Click(object sender, RoutedEventArgs e)
        {
            var fileAbsoluteUrl = string.Empty;
            // A click from a Telerik context menu takes the URL from the clicked item's ItemUrl;
            // any other caller builds it from the first entry of FileLocationPathList.
            if (sender is RadContextMenu && e is RadRoutedEventArgs)
            {
                var eventArgs = e as RadRoutedEventArgs;
                if (eventArgs != null)
                {
                    var menuItem = ((RadMenuItem)eventArgs.OriginalSource).DataContext as TelerikMenuItem;
                    fileAbsoluteUrl = menuItem?.ItemUrl;
                }
                
            }
            else
            {
                if ((this.FileLocationPathList != null) && (this.FileLocationPathList.Count > 0))
                {
                    // The entry is split on _splitChar. Part 0 is a path and part 1 a URL; only
                    // the scheme and host of part 1 are kept and placed before part 0, so a path
                    // /a/b.docx becomes that host followed by /a/b.docx.
                    var query = this.FileLocationPathList[0].Split(new[] { this._splitChar });
                    fileAbsoluteUrl = new Uri(query[1])
                                          .GetLeftPart(UriPartial.Authority) + query[0];
                }
            }

            RadWindow dialog = null;
            // dialog is declared as null first so the lambda can capture it and cast it once the
            // modal calls back. The name shown is the text after the last slash, which is empty
            // when the URL ends with a slash.
            dialog = ModalPopUpHelper.ShowDeleteModal(Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle,
                                                                 fileAbsoluteUrl.Substring(fileAbsoluteUrl.LastIndexOf("/") + 1),
                                                                 1,
                                                                 result => this.DeleteFile((Cytefen.Connect.WpfControls.ModalPopUps.ModalDialog)dialog, fileAbsoluteUrl, e));
            dialog.ShowDialog();
        }

        /// <summary>
        /// Does something only for a RadContextMenu sender with RadRoutedEventArgs; any other click
        /// does nothing. The URL comes from the clicked item's ItemUrl, and the modal's callback
        /// passes it to DeleteFolder.
        /// </summary>
        private async void DeleteLinkOptionMenu_Click(object sender, RoutedEventArgs e)
        {
            var locationAbsoluteUrl = string.Empty;
            if (sender is RadContextMenu && e is RadRoutedEventArgs)
            {
                var eventArgs = e as RadRoutedEventArgs;
                if (eventArgs != null)
                {
                    var menuItem = ((RadMenuItem)eventArgs.OriginalSource).DataContext as TelerikMenuItem;
                    locationAbsoluteUrl = menuItem.ItemUrl;
                    RadWindow dialog = null;
                    dialog = ModalPopUpHelper.ShowDeleteModal(Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle,
                                                                         locationAbsoluteUrl.Substring(locationAbsoluteUrl.LastIndexOf("/") + 1),
                                                                         1,
                                                                         result => this.DeleteFolder((Cytefen.Connect.WpfControls.ModalPopUps.ModalDialog)dialog, locationAbsoluteUrl));
                    dialog.ShowDialog();
                }

               
            }
        }

        /// <summary>
        /// Acts only on links whose Icon is sp_itdl or sp_folder. The site URL is read from the
        /// WebUrl element of the link's Location XML, and the link's Url is the target folder.
        /// </summary>
        private async void Companylinks_OnDrop(object sender, DragEventArgs e)
        {
            try
            {
                var node = (sender as FolderNameAndPath)?.DataContext as ICompanyLink;
                if ((node.Icon == "sp_itdl") || (node.Icon == "sp_folder"))
                {
                    var selectedMails = Globals.ThisAddIn.Application.ActiveExplorer().Selection;
                    var fields = node.Location
                    .Element("WebUrl")?.Value;
                    var parentUrl = node.Url;

                    // When more than one mail is selected, and no mail is dragged from the unfiled
                    // list, the upload goes through the multi-file path, which reads the folder URLs
                    // set just above, so those three assignments must stay before the upload call.
                    if (selectedMails.Count > 1 && !e.Data.GetDataPresent("dragEmailID"))
                    {
                        this.CurrentFolderUrl = parentUrl;
                        this.ParentFolderUrl = parentUrl;
                        this.ParentWebUrl = fields;
                        this.NavigateQuickAccessUploadSelectedMailsToParentFolder();
                        await this.UploadMultipleFilesAsync();
                        return;
                    }

                    // The loader is shown only for the two single-upload routes below, but the
                    // finally block hides it on every exit, including the early return of the
                    // multi-file route.
                    Globals.ThisAddIn.TpControl.ShowLoader();
                    this.CurrentFolderUrl = parentUrl;
                    this.ParentFolderUrl = parentUrl;
                    this.ParentWebUrl = fields;
                    MailItem mailItem = null;

                    // Attachments are uploaded when the user setting allows it, or whenever
                    // AttachmentDrop is set, whatever the setting says.
                    var uploadAttachment = CytefenConnectSettings.Instance.SettingUploadAttachments;
                    if (this.AttachmentDrop)
                    {
                        uploadAttachment = true;
                    }

                    var uploadStatuses = new List<IUploadStatus>();
                    // A drag from the unfiled list carries a dragEmailID. That id is added to the
                    // shared unlogged-mail id list when it is missing, and then every id in that
                    // list is uploaded, not only the dragged one.
                    if (e.Data.GetDataPresent("dragEmailID"))
                    {
                        var draggedItem = Convert.ToString(e.Data.GetData("dragEmailID"));
                        var mailIds = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds;
                        if (mailIds.Contains(draggedItem) == false)
                        {
                            mailIds.Add(draggedItem);
                        }

                        if (mailIds != null && mailIds.Count > 0)
                        {
                            var ns = Globals.ThisAddIn.Application.GetNamespace("MAPI");

                            ns.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
                            var uploadStatusesCp = new List<IUploadStatus>();
                            foreach (var id in mailIds)
                            {
                                // Ids that do not resolve to a MailItem are skipped.
                                var mailItemCp = ns.GetItemFromID(id) as MailItem;
                                if (mailItemCp == null) continue;
                                uploadStatusesCp = await EmailController.UploadMailAndAttachmentAsync(mailItemCp, fields, parentUrl,
                                                                                                      mailItemCp.Subject + ".eml", uploadAttachment, null, "", false, true);
                                uploadStatuses.AddRange(uploadStatusesCp);
                                try
                                {
                                    // The true flag marks uploads that came from the unlogged
                                    // list; the selection route below passes false along with the
                                    // mail's EntryID.
                                    var arg = new EmailLogEventArgs(id, true);
                                    // A failure while processing one mail's results is logged and
                                    // the loop goes on to the next id.
                                    this.ProcessUploadResults(uploadStatusesCp, arg);
                                }
                                catch (Exception exception)
                                {
                                    Logger.LogError(exception, "Failed to upload results or get status of upload result.Went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
                                }
                            }

                            // After the loop, the unlogged count is reloaded and written on the UI
                            // thread, and then the notification bottom bar event is raised.
                            var refreshUnloggedMaill = NotificationController.GetUnloggedMailsXmlToList();
                            this.Dispatcher?.Invoke(() => this.unloggedCountTextblock.Text = refreshUnloggedMaill.Count.ToString());
                            this.SelectNotificationBottomBarEvent?.Invoke(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        // Uploads each MailItem in the current Outlook selection; other selected
                        // item types are skipped.
                        foreach (object selectedItem in selectedMails)
                        {
                            if (!(selectedItem is MailItem mail))
                            {
                                continue;
                            }

                            mailItem = mail;
                            var uploadStatusesCp = await EmailController.UploadMailAndAttachmentAsync(mailItem, fields, parentUrl,
                                                                                                      mailItem.Subject + ".eml", uploadAttachment, null, "", false, true);

                            uploadStatuses.AddRange(uploadStatusesCp);
                            var arg = new EmailLogEventArgs(mailItem.EntryID, false);
                            this.ProcessUploadResults(uploadStatusesCp, arg);
                        }
                    }


                    // Collects the statuses from whichever single-upload route ran and reports
                    // paths that are too long in one message.
                    EmailController.ShowPathUrlTooLongMessageIfAny(uploadStatuses);

                }
            }
            catch (Exception exception)
            {
                // Any exception in the drop, including a null node when the DataContext is not an
                // ICompanyLink, is only logged.
                Logger.LogError(exception, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
            }
            finally
            {
                Globals.ThisAddIn.TpControl.HideLoader();
            }
        }
    }
}
