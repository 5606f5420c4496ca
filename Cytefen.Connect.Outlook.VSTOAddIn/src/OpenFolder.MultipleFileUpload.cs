/*
 * Uploads the emails and attachments selected in the multiple-file-upload list to the SharePoint
 * library or folder open in the pane, and updates each row's status as uploads finish. The click
 * handler refreshes the target web and folder URLs from the form state, checks that the location
 * can receive files, then runs the upload routine. That routine starts one EmailController task
 * per email with something to send, handles the tasks in completion order, and then refreshes the
 * folder view and unlogged-mail notifications if any upload came back without Error or
 * MailAlreadyExist. A separate helper sets the SiteStatus field of an item found by its ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Office.Tools.Outlook;
using Telerik.Windows.Controls.GridView;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.Common;
using Cytefen.Connect.Context;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.MultipleFileUpload;
using Cytefen.Connect.WpfControls.SearchExplorer;
using System.ComponentModel.DataAnnotations;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Outlook = Microsoft.Office.Interop.Outlook;
using Point = System.Windows.Point;
using Telerik.Windows.Controls;
using Cytefen.Connect.OutlookEmailParser;
using System.Runtime.CompilerServices;
using System.Web.Configuration;
using System.Drawing;
using System.Net.Http;

using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using Microsoft.VisualStudio.Threading;
using Microsoft.Toolkit.Diagnostics;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.DataSource;
using Cytefen.LocationData.Abstraction.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.Query;
using Cytefen.UrlUtilities;
using System.Collections;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using IHandlerItem = Cytefen.LocationData.Abstraction.Location.IHandlerItem;
using Exception = System.Exception;
using UploadStatus = Cytefen.Connect.WpfControls.SearchExplorer.UploadStatus;
using BaseUploadStatus = Cytefen.Connect.DataProvider.Base.BaseTypes.UploadStatus;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for OpenFolder.xaml
    /// </summary>
    public partial class OpenFolder : UserControl
    {
        /// <summary>
        /// Resolves the favorite's stored location to a container, queries it for the item whose ID
        /// field equals id, sets that item's SiteStatus to "Create", saves it and returns it.
        /// </summary>
        async Task<IHandlerItem> UpdateSiteStatusCreated(Favorite favorite, int id)
        {
            // The data source is picked by the location's schema, and that same data source's
            // serializer reads the location, so the two always match.
            var dataSource = Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationSchema(favorite.Location);
            var locationInfo = dataSource.LocationInformationSerializer.DeSerialize(favorite.Location);
            IContainerLocation container = await dataSource.GetContainerLocation(locationInfo);

            // The returned fields are looked up by name, so the query below needs a field called
            // "ID".
            var fields = await container.GetLocationHandlerFields();

            var query = new LocationDataQuery(new FieldFilterCriteria(fields["ID"], FilterOperator.Equals, id));

            var paged = await container.QueryPaged(query);
            // Only the first item of the first page is used; with an ID filter at most one match
            // is expected.
            var item = paged?.Items?.FirstOrDefault();
            // The value is set before SaveHandlerItem is awaited, so the save carries the new
            // SiteStatus.
            await item.FieldValues["SiteStatus"]?.SetValue("Create");
            await item.SaveHandlerItem();
            return item;
        }

        /// <summary>
        /// The try/catch keeps exceptions from escaping this async void handler; failures are only
        /// logged, with no message to the user.
        /// </summary>
        private async void UploadMultipleFiles_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no current folder URL, a message is shown only when IsSite is true;
                // otherwise the click does nothing.
                if (string.IsNullOrEmpty(CurrentFolderUrl))
                {
                    if (IsSite)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            ModalPopUpHelper.ShowMessage(CytefenResource.SelectFolder, CytefenResource.MessageTypeInformation, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                        });
                    }
                }
                else
                {
                    if (_formStateHandler.Current.ContainerLocation != null)
                    {
                        var info = (SharePointLocationInformation)_formStateHandler.Current.ContainerLocation.LocationInformation;
                        // Both URLs are taken again from the current container just before
                        // uploading, because UploadMultipleFilesAsync reads CurrentWebUrl and
                        // CurrentFolderUrl as its target.
                        CurrentFolderUrl = info.FolderUrl;
                        CurrentWebUrl = info.WebUrl;
                        // Only a library (Drive, or Library as 018 parses it) or a folder can receive files; list items and
                        // sites are rejected with a message.
                        if (info.LocationType is SharePointLocationType.Drive or SharePointLocationType.Library or SharePointLocationType.Folder)
                        {
                            await UploadMultipleFilesAsync().ConfigureAwait(true);
                        }
                        else
                        {
                            Dispatcher.Invoke(() =>
                            {
                                ModalPopUpHelper.ShowMessage("File can be uploaded only to a library or folder", CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                            });
                        }
                    }
                    else
                    {
                        // No container is loaded, so the user is asked to select a folder.
                        MessageBoxEx.Show(Globals.ThisAddIn.TpControl, CytefenResource.SelectFolder);
                    }
                }
            }
            catch (Exception error)
            {
                Logger?.LogError(error, "Something went wrong in {method}", nameof(UploadMultipleFiles_OnClick));
            }
        }

        private async Task UploadMultipleFilesAsync()
        {
            try
            {
                // The loader is hidden in the finally block, so it disappears even when the upload
                // throws.
                ShowMultipleFileUploadLoader();
                MultipleFileUploadViewModel.UploadButtonEnabled = false;

                // This query is deferred and runs again each time it is enumerated, here in the
                // loop below and when results are matched back to rows.
                IEnumerable<IUploadFile> selectedEmailItems = MultipleFileUploadViewModel.Files.Where(file => file.IsEmail);
                bool uploadAttachmetns = CytefenConnectSettings.Instance.SettingUploadAttachments;

                // An attachment drop always uploads attachments, whatever the setting says.
                if (AttachmentDrop)
                {
                    uploadAttachmetns = true;
                }

                List<Task<List<IUploadStatus>>> tasksList = new ();
                List<IUploadStatus> result = new ();

                foreach (IUploadFile selectedEmailItem in selectedEmailItems)
                {
                    bool emailSelected = selectedEmailItem.Selected;
                    // Attachments belong to an email when they share its EntryId; only the ones
                    // ticked by the user are sent.
                    var attachments = MultipleFileUploadViewModel.Files.Where(file => !file.IsEmail && file.Selected && file.EntryId == selectedEmailItem.EntryId);
                    var attachmentFiles = attachments.Select(file => new AttachmentFile()
                    {
                        AttachmentItem = file.AttachmentItem,
                        FileName = file.FileName
                    });

                    // For an attachment drop the email itself is never uploaded, only its selected
                    // attachments.
                    if (AttachmentDrop)
                    {
                        emailSelected = false;
                    }

                    // An email is skipped, with no task started, when it is not selected and none
                    // of its attachments are; for example, an unticked email with two unticked
                    // attachments.
                    if (emailSelected || attachmentFiles.Any())
                    {
                        // The email is stored as an .eml file named after its row.
                        var fileNameProvided = selectedEmailItem.FileName + ".eml";
                        var task = EmailController.UploadMailAndAttachmentAsync(selectedEmailItem.MailItem, CurrentWebUrl, CurrentFolderUrl, fileNameProvided,
                            uploadAttachmetns, attachmentFiles.ToList<IAttachmentFile>(), string.Empty, false, emailSelected);

                        // Rows are set to Waiting before any task is awaited, so the user sees
                        // what is queued.
                        if (emailSelected)
                        {
                            selectedEmailItem.UploadStatus = UploadStatus.Waiting;
                        }

                        foreach (var attachmentFile in attachments)
                        {
                            attachmentFile.UploadStatus = UploadStatus.Waiting;
                        }
                        tasksList.Add(task);
                    }
                }

                List<IUploadStatus> uploadResults;
                IUploadFile selectedFile = default;

                bool needLogging = false;
                while (tasksList.Count > 0)
                {
                    // ConfigureAwait(true) keeps the code after this on the UI thread, where the
                    // mail items and rows are updated. task.Result does
                    // not block here, because WhenAny returns only a task that has already
                    // completed.
                    Task<List<IUploadStatus>> task = await Task.WhenAny(tasksList).ConfigureAwait(true);
                    // Each completed task returns a list of statuses for one email and its
                    // attachments.
                    uploadResults = task.Result;
                    if (uploadResults != null && uploadResults.Count > 0)
                    {
                        result.AddRange(uploadResults);
                        // The email row is found from the EntryId of the first status, and only
                        // that first status decides the outcome for the email and all its
                        // attachments.
                        selectedFile = selectedEmailItems?.FirstOrDefault(x => x.EntryId == uploadResults[0].EntryId);

                        // The email row turns Success only if it was itself selected; for an
                        // attachment-only upload it keeps its status.
                        if (selectedFile != null && selectedFile.Selected && uploadResults[0].Status != BaseUploadStatus.Error && uploadResults[0].Status != BaseUploadStatus.MailAlreadyExist)
                        {
                            selectedFile.UploadStatus = UploadStatus.Success;
                        }

                        foreach (IUploadFile attachmentFile in MultipleFileUploadViewModel.Files)
                        {
                            // Selected attachments of that email are marked Success only when the
                            // status returned is neither Error nor MailAlreadyExist.
                            if (!attachmentFile.IsEmail && attachmentFile.Selected && attachmentFile.EntryId == selectedFile.EntryId && uploadResults[0].Status != BaseUploadStatus.Error && uploadResults[0].Status != BaseUploadStatus.MailAlreadyExist)
                            {
                                attachmentFile.UploadStatus = UploadStatus.Success;
                            }
                        }

                        if (uploadResults[0].Status != BaseUploadStatus.Error && uploadResults[0].Status != BaseUploadStatus.MailAlreadyExist)
                        {
                            // The mail item gets a custom message class and is saved, so Outlook
                            // keeps it as uploaded.
                            selectedFile.MailItem.MessageClass = "IPM.Note.CytefenConnect";
                            selectedFile.MailItem.Save();
                            // One good result is enough to run the refresh after the loop.
                            needLogging = true;
                        }
                    }

                    // The finished task is removed so WhenAny never returns it again; the loop
                    // ends once every task has been handled.
                    tasksList.Remove(task);
                }

                if (needLogging)
                {
                    ReloadOpenFolderItems(false);
                    // The unlogged-mail list is read before the Dispatcher call and then used both
                    // to reload the list and to fill the count text.
                    List<UnloggedEmails> refreshUnloggedMaill = NotificationController.GetUnloggedMailsXmlToList();
                    Dispatcher?.Invoke(() =>
                    {
                        CytefenCommon.ReloadUnloggedMail(refreshUnloggedMaill, false);
                        Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.txtNotificationLog.Text = string.Format(CytefenResource.NotificationLog, refreshUnloggedMaill.Count.ToString());
                        // With unlogged mails left the notification bar is shown with its timer;
                        // with zero it is hidden.
                        if (refreshUnloggedMaill.Count > 0)
                        {
                            Globals.ThisAddIn.TpControl.ShowNotificationBarStartTimer();
                        }
                        else
                        {
                            Globals.ThisAddIn.TpControl.HideNotificationBar();
                        }
                    });
                    if (_formStateHandler.Current.ContainerLocation != null)
                    {
                        // The success notification is shown only while a container is loaded in
                        // the form state.
                        ShowMessageNotificationAndStartTimer();
                    }
                }

                MultipleFileUploadViewModel.UploadButtonEnabled = true;

                // result holds every status from every task, so any path-too-long cases from the
                // whole batch are reported together.
                EmailController.ShowPathUrlTooLongMessageIfAny(result);
            }
            catch (Exception error)
            {
                Logger.LogError(error, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
            }
            finally
            {
                HideMultipleFileUploadLoader();
            }
        }

        /// <summary>
        /// A delegate type for a lookup that takes an input element and returns a WPF point.
        /// </summary>
        public delegate Point GetPosition(IInputElement element);

    }
}
