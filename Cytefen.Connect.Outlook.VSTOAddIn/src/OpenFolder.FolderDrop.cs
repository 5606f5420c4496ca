using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.MultipleFileUpload;
using Cytefen.Connect.ViewModel;
using Cytefen.LocationData.SharePoint;
using Cytefen.Logging.Extensions;
using Microsoft.Office.Interop.Outlook;
using Cytefen.Connect.Context;
using Cytefen.Connect.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using System.Windows.Threading;
using Cytefen.Connect.WpfControls.NavigateControls;
using Cytefen.Connect.WpfControls;
using Cytefen.LocationData.Abstraction.Location;
using System.Collections.ObjectModel;
using Cytefen.Connect.WpfControls.SearchExplorer;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.LocationData.Abstraction.Exceptions;
using Cytefen.Connect.ClientInterfaces;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.OutlookEmailParser.Workarounds;
using Cytefen.ServiceModel.Emails;
using UploadStatus = Cytefen.Connect.WpfControls.SearchExplorer.UploadStatus;
#pragma warning disable CS4014 

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for OpenFolder.xaml
    /// </summary>
    public partial class OpenFolder : UserControl
    {
        /// <summary>
        /// Handles a drop onto a folder. Being async void, any exception thrown here cannot reach
        /// the caller, so everything is caught and logged below and the loader is hidden in the
        /// finally block.
        /// </summary>
        public async void Folder_OnDrop(object sender, DragEventArgs e)
        {
            try
            {
                // A drop of attachments always includes attachments, whatever the saved setting
                // says.
                bool bAttachment = CytefenConnectSettings.Instance.SettingUploadAttachments;
                if (AttachmentDrop)
                {
                    bAttachment = true;
                }
                var selectedmail = Globals.ThisAddIn.Application.ActiveExplorer().Selection;
                var dragItem = ((sender as FolderNameAndPath).DataContext) as FolderViewModel;
                string rootfolderPath = dragItem.RootFolderPath;
                string currentFolderPathURl = dragItem.RootFolderPath + dragItem.LogLocationPath;

                // Uses LogLocationPath as it is when it already contains the root path, so the
                // root is not prefixed twice. Otherwise the root is prefixed: root "/sites/a" with
                // "/Docs/F" gives "/sites/a/Docs/F".
                if (dragItem.LogLocationPath.Contains(dragItem.RootFolderPath))
                {
                    currentFolderPathURl = dragItem.LogLocationPath;
                }
                else
                {
                    currentFolderPathURl = dragItem.RootFolderPath + dragItem.LogLocationPath;
                }
                // With more than one mail selected, the drop becomes a batch upload through the
                // multiple-files flow. Only a single selection, or a drag from the unfiled list,
                // is uploaded here one mail at a time.
                if (selectedmail.Count > 1 && !e.Data.GetDataPresent("dragEmailID"))
                {
                    CurrentFolderUrl = currentFolderPathURl;
                    ParentFolderUrl = currentFolderPathURl;
                    ParentWebUrl = rootfolderPath;
                    NavigateQuickAccessUploadSelectedMailsToParentFolder();
                    await UploadMultipleFilesAsync();
                }
                else
                {

                    Globals.ThisAddIn.TpControl.ShowLoader();
                    CurrentFolderUrl = currentFolderPathURl;
                    ParentFolderUrl = currentFolderPathURl;
                    ParentWebUrl = rootfolderPath;
                    MailItem mailItem = null;
                    var uploadResults = new List<IUploadStatus>();

                    // A "dragEmailID" payload means the drag started from the list of mails not
                    // yet filed. The dropped ID is added to that list, and then every ID in the
                    // list is uploaded, not only the dropped one.
                    if (e.Data.GetDataPresent("dragEmailID"))
                    {
                        var Id = Convert.ToString(e.Data.GetData("dragEmailID"));
                        var unloggedMailIds = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds;                   
                        // Stops the dropped mail from being added and uploaded twice when it is
                        // already in the list.
                        if(!unloggedMailIds.Contains(Id)){
                            unloggedMailIds.Add(Id);
                        }

                        if (unloggedMailIds != null && unloggedMailIds.Count > 0)
                        {
                            var sentFolder = Globals.ThisAddIn.Application.GetNamespace("MAPI")
                                .GetDefaultFolder(OlDefaultFolders.olFolderSentMail);

                            List<IUploadStatus> uploadResultss = new List<IUploadStatus>();

                            foreach (var mail in unloggedMailIds)
                            {
#pragma warning disable CS0168
                                MailItem mailItemN = null;
                                try
                                {
                                    mailItemN = Globals.ThisAddIn.Application.GetNamespace("MAPI")
                                        .GetItemFromID(mail, Type.Missing) as MailItem;
                                }
                                catch (System.Exception ex)
                                {
                                    Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
                                }
                                if (mailItemN == null)
                                {
                                    continue;
                                }
#pragma warning restore CS0168
                                // The file is named from the subject plus ".eml", so two mails
                                // with the same subject get the same file name.
                                List<IUploadStatus> uploadResultsTemp = await EmailController.UploadMailAndAttachmentAsync(mailItemN, rootfolderPath,
                                    currentFolderPathURl, mailItemN.Subject + ".eml", bAttachment);

                                uploadResults.AddRange(uploadResultsTemp);

                                // A failure while processing one mail's results is logged and the
                                // loop goes on, so the remaining mails are still uploaded.
                                try
                                {
                                    var logdata = new EmailLogEventArgs(mail, true);
                                    this.ProcessUploadResults(uploadResultsTemp, logdata);
                                }
                                catch (System.Exception ex)
                                {
                                    Logger.LogError(ex, "Failed to upload results or get status of upload result.Went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath(memberName: nameof(Folder_OnDrop), lineNo: 3465, filePath: @"C:\actions-runner\_work\Cytefen.Connect.ClientSide\Cytefen.Connect.ClientSide\Cytefen.Connect.Outlook.VSTOAddIn\WPFUserControls\OpenFolder.xaml.cs"));
                                }
                            }
                            // The unfiled list is re-read after the uploads. The unlogged-mail
                            // notification bar is hidden when the list is empty and shown when it
                            // has entries. A null result leaves the bar as it was.
                            var refreshUnloggedMaill =
                                NotificationController.GetUnloggedMailsXmlToList();
                            // Runs the visibility change through the control's dispatcher.
                            Dispatcher?.Invoke(() => {
                                    if (refreshUnloggedMaill != null && refreshUnloggedMaill.Count == 0)
                                    {
                                        Globals.ThisAddIn.TpControl.HideNotificationBar();
                                    }
                                    else if (refreshUnloggedMaill != null && refreshUnloggedMaill.Count > 0)
                                    {
                                        Globals.ThisAddIn.TpControl.ShowNotificationBarStartTimer();
                                    }
                                }
                                );
                            SelectNotificationBottomBarEvent?.Invoke(this, EventArgs.Empty);
                        }

                    }
                    else
                    {
                        foreach (var mail in selectedmail)
                        {
                            // Selected items that are not mails, such as meetings, are skipped.
                            mailItem = mail as MailItem;
                            if (mailItem == null)
                            {
                                continue;
                            }

                            var uploadResultsTemp = await EmailController.UploadMailAndAttachmentAsync(mailItem, rootfolderPath,
                               currentFolderPathURl, mailItem.Subject + ".eml", bAttachment);

                            uploadResults.AddRange(uploadResultsTemp);

                            // The flag passed here is false, while the unfiled-list branch passes
                            // true.
                            var logdata = new EmailLogEventArgs(mailItem.EntryID, false);
                            this.ProcessUploadResults(uploadResultsTemp, logdata);
                        }
                    }

                    // The path-too-long message is shown once, over the results from every mail in
                    // this drop.
                    EmailController.ShowPathUrlTooLongMessageIfAny(uploadResults);
                }
            }
            catch (System.Exception ex)
            {

                Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath(memberName: nameof(Folder_OnDrop), lineNo: 3508, filePath: @"C:\actions-runner\_work\Cytefen.Connect.ClientSide\Cytefen.Connect.ClientSide\Cytefen.Connect.Outlook.VSTOAddIn\WPFUserControls\OpenFolder.xaml.cs"));
            }
            finally
            {
                // Hides the loader on every exit path. The batch branch never shows the loader in
                // this method, but it is still hidden here.
                Globals.ThisAddIn.TpControl.HideLoader();
            }
         
        }

        /// <summary>
        /// To get MultipleFilesUploadData from selected outlook items
        /// </summary>
        public async Task RefreshMultipleFileUploadView(List<string> mailIds=null)
        {
            this.MultipleFileUploadViewModel = new MultipleFilesUploadData();
            var files = new ObservableCollection<IUploadFile>();
            var mailItems = new List<MailItem>();

            if (mailIds == null)
            {
                foreach (var mail in Globals.ThisAddIn.Application.ActiveExplorer().Selection)
                {
                    try
                    {
                        // An item that is not a mail becomes null here. It is still added and then
                        // skipped by the null check below.
                        MailItem mailItem = mail as MailItem;
                        mailItems.Add(mailItem);
                    }
                    catch (System.Exception ex)
                    {
                        Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath(memberName: nameof(RefreshMultipleFileUploadView), lineNo: 5878, filePath: @"C:\actions-runner\_work\Cytefen.Connect.ClientSide\Cytefen.Connect.ClientSide\Cytefen.Connect.Outlook.VSTOAddIn\WPFUserControls\OpenFolder.xaml.cs"));
                    }
                }

            }
            else
            {
                Microsoft.Office.Interop.Outlook.NameSpace nameSpace = Globals.ThisAddIn.Application.GetNamespace("MAPI");
                foreach (var mail in mailIds)
                {
                    // An ID that fails to resolve is logged and left out, and the other IDs are
                    // still processed.
                    try
                    {
#pragma warning disable CS0168
                        var mailItem = nameSpace.GetItemFromID(mail, Type.Missing) as MailItem;
                        mailItems.Add(mailItem);
#pragma warning restore CS0168

                    }
                    catch (System.Exception ex)
                    {
                        Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath(memberName: nameof(RefreshMultipleFileUploadView), lineNo: 5892, filePath: @"C:\actions-runner\_work\Cytefen.Connect.ClientSide\Cytefen.Connect.ClientSide\Cytefen.Connect.Outlook.VSTOAddIn\WPFUserControls\OpenFolder.xaml.cs"));
                    }
                }
            }


            foreach (var mi in mailItems)
            {
                // An error while parsing one mail or its attachments drops only that mail's
                // remaining entries. Files already added stay in the list.
                try
                {
                    if (mi != null)
                    {
                        string currentUserEMail = CytefenConnectContext.Instance.UserEmailId;
                        string currentUserName = CytefenConnectContext.Instance.CurrentUserName;
                        IEmailParser emailParser = new OutlookEmailParser.EmailParser(() => currentUserEMail, () => currentUserName, getSession: () => Globals.ThisAddIn.Application.Session.MAPIOBJECT);

                        // The code after this await stays on the calling (UI) thread, where the
                        // mail items' attachments and the icons are read.
                        var emailLoggingData = await emailParser.GetMailLogDataAsync(mi.CreateMailItemWrapper(), CytefenConnectSettings.Instance.MaxAllowedUserMentions, Lormenex.Tools.EmailHelpers.ExtractDomainsFromEmailAddresses(CytefenConnectContext.Instance.UserEmailId, CytefenConnectContext.Instance.CurrentOutlookEmail), false);
                        IUploadFile mailLoggingDataUploadFile = new  UploadFile()
                        {
                            IsEmail = true,
                            MailItem = mi,
                            FileName = mi.Subject,
                            FileType = string.Empty,
                            FileNameWithoutExtension = mi.Subject,
                            
                            Icon = (emailLoggingData.EmailData.EmailDirection == EmailDirection.Incoming ? System.Windows.Application.Current.TryFindResource("Image-Download-Success") : System.Windows.Application.Current.TryFindResource("Image-Outgoing")) as ImageSource,
                            UploadStatus = UploadStatus.UploadNotStarted
                        };

                        files.Add(mailLoggingDataUploadFile);

                        // The attachment choice follows the same rule as in Folder_OnDrop. It does
                        // not depend on the mail, so it comes out the same on every pass.
                        bool bAttachment = CytefenConnectSettings.Instance.SettingUploadAttachments;
                        if (AttachmentDrop)
                        {
                            bAttachment = true;
                        }

                        if (bAttachment)
                        {
                            foreach (var attach in mi.Attachments)
                            {
                                var attachment = (Microsoft.Office.Interop.Outlook.Attachment)attach;
                                bool isEmbeddedAttachment = EmailController.IsEmbeddedAttachment(mi,attachment);
                                bool isSelectedFile = true;
                                if (AttachmentDrop)
                                {
                                    // In an attachment drop, only attachments named in
                                    // SelectedAttachmentFiles are listed. When that list is null,
                                    // every attachment is taken.
                                    if (SelectedAttachmentFiles != null && !SelectedAttachmentFiles.Contains(attachment.FileName))
                                    {
                                        isSelectedFile = false;
                                    }
                                }

                                // Embedded attachments, as judged by EmailController, are never
                                // listed as separate files.
                                if (!isEmbeddedAttachment && isSelectedFile)
                                {
                                        var upfile = new UploadFile()
                                        {
                                            IsEmail = false,
                                            MailItem = mi,
                                            AttachmentItem = attachment,
                                            FileName = attachment.FileName
                                        };
                                        var Name = upfile.FileName;
                                        // Takes the text after the last dot, in lower case:
                                        // "Report.PDF" gives type "pdf" and base name "Report".
                                        // With no dot, LastIndexOf returns -1, so the whole name
                                        // comes back.
                                        var extn = Name.Substring(Name.LastIndexOf('.') + 1).ToLower();
                                        if (Name.LastIndexOf('.') < 0)
                                        {
                                            // For a name without a dot, the type is empty and
                                            // FileNameWithoutExtension is left unset.
                                            extn = string.Empty;
                                            upfile.FileType = extn;
                                        }
                                        else
                                        {
                                            upfile.FileType = extn;
                                            // Removes the extension and its dot: "Report.PDF" is
                                            // 10 characters long, the extension is 3, so the first
                                            // 6 characters "Report" are kept.
                                            upfile.FileNameWithoutExtension = Name.Substring(0, (Name.Length - extn.Length) - 1);
                                        }

                                        upfile.Icon = Tools.GetIconImageSourceForFile(extn);
                                        upfile.UploadStatus = UploadStatus.UploadNotStarted;
                                        files.Add(upfile);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath(memberName: nameof(RefreshMultipleFileUploadView), lineNo: 5976, filePath: @"C:\actions-runner\_work\Cytefen.Connect.ClientSide\Cytefen.Connect.ClientSide\Cytefen.Connect.Outlook.VSTOAddIn\WPFUserControls\OpenFolder.xaml.cs"));
                }
            }

            // The files are assigned and CalculateCanUploadAllFiles is run on the UI thread, after
            // the whole list is built.
            Dispatcher.Invoke(() =>
            {
                this.MultipleFileUploadViewModel.Files = files;
                grdMultipleFileUpload.DataContext = this.MultipleFileUploadViewModel;
                UploadFilesStatusManager.CalculateCanUploadAllFiles();
            });
        }

        /// <summary>
        /// Returns the folder URL that the selected link-list favourite builds for the given field
        /// values. The result is empty when there is no favourite, when it is not of type
        /// "Linklist", when it has no builder, or when anything fails.
        /// </summary>
#if OLDER_VERSION // left out of the build: nothing calls it (no caller in 008/009); it also names LocationResolvers.LocationBuilderFactory as a nested namespace of a using, which C# does not resolve (the class is Cytefen.Connect.Controllers.DataSource.LocationResolvers.LocationBuilderFactory in 007)
        public async Task<string> GetFolderUrlOfFavouriteItem(Cytefen.LocationData.Abstraction.HandlerFunctions.IFieldValuesItem fieldValueItem)
        {
            // The type comparison is case-sensitive, and a null Type counts as not a link list.
            if (this._formStateHandler.Current.SelectedFavorite==null ||
                this._formStateHandler.Current.SelectedFavorite.Type?.Equals("Linklist") is not true)
            {
                return string.Empty;
            }
            try
            {
                var locationBuilder = this._formStateHandler.Current.SelectedFavorite.Settings.Element(Names.LocationInformationBuilder);
                if (locationBuilder == null)
                {
                    return string.Empty;
                }
                var locationXml = await LocationResolvers.LocationBuilderFactory.CreatBuilder(locationBuilder)
                        .BuildAsync(fieldValueItem, Globals.ThisAddIn.DataSourceProvider);
                // The URL is read from the LocationUrl element of the built location XML. If that
                // element is missing, the exception is caught and an empty string is returned.
                var folderUrl = locationXml.Element(nameof(LocationUrl)).Value;

                return folderUrl;
            }
            catch (System.Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath(memberName: nameof(GetFolderUrlOfFavouriteItem), lineNo: 6244, filePath: @"C:\actions-runner\_work\Cytefen.Connect.ClientSide\Cytefen.Connect.ClientSide\Cytefen.Connect.Outlook.VSTOAddIn\WPFUserControls\OpenFolder.xaml.cs"));
                return string.Empty;
            }

        }
#endif

        #region public async Task<ILocationInformation> GetLocationInformationOfFavourite(Cytefen.LocationData.Abstraction.HandlerFunctions.IFieldValuesItem fieldValueItem)
        /// <summary>
        /// Resolves the selected link-list favourite to a location and then to its container. It
        /// returns null in the same cases where the method above returns an empty string.
        /// </summary>
#if OLDER_VERSION // left out of the build: nothing calls it (no caller in 008/009); it also names LocationResolvers.LocationBuilderFactory as a nested namespace of a using, which C# does not resolve (the class is Cytefen.Connect.Controllers.DataSource.LocationResolvers.LocationBuilderFactory in 007)
        public async Task<ILocationInformation> GetLocationInformationOfFavourite(Cytefen.LocationData.Abstraction.HandlerFunctions.IFieldValuesItem fieldValueItem)
        {
            if (this._formStateHandler.Current.SelectedFavorite==null ||
                 this._formStateHandler.Current.SelectedFavorite.Type?.Equals("Linklist") is not true)
            {
                return null;
            }
            try
            {
                // The item is stored before the builder check, so it is kept even when this method
                // then returns null.
                this._selectedLinkListItem = fieldValueItem;
                var locationBuilder = this._formStateHandler.Current.SelectedFavorite.Settings.Element(Names.LocationInformationBuilder);
                if (locationBuilder == null)
                {
                    return null;
                }
                var locationXml = await LocationResolvers.LocationBuilderFactory.CreatBuilder(locationBuilder)
                        .BuildAsync(fieldValueItem, Globals.ThisAddIn.DataSourceProvider);
                // The data source is chosen from the schema of the built XML, and its serializer
                // turns that XML into location information.
                var locationInformation = Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationSchema(locationXml).LocationInformationSerializer.DeSerialize(locationXml);
                var container = await this.GetContainerByLocationInformationAsync(locationInformation);
                // Returns the container's location information, not the deserialized value passed
                // in.
                return container.LocationInformation;
            }
            catch (System.Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath(memberName: nameof(GetLocationInformationOfFavourite), lineNo: 6274, filePath: @"C:\actions-runner\_work\Cytefen.Connect.ClientSide\Cytefen.Connect.ClientSide\Cytefen.Connect.Outlook.VSTOAddIn\WPFUserControls\OpenFolder.xaml.cs"));
                return null;
            }
        } 
#endif
        #endregion
    }
}
