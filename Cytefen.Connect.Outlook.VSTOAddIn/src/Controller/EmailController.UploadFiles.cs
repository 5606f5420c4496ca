/*
 * Uploads an Outlook mail item, its attachments or a file on disk to a SharePoint folder URL and
 * reports each outcome as an upload status object instead of throwing. The upload helpers save
 * Outlook items to temp files and then funnel into UploadFileAsync. On success,
 * BuildUploadStatusAsync reads the new item's fields and builds a location chain through
 * ParseLocationAsync and TryGetWebAsync. Those two methods share the static _authenticatedClient,
 * so it must be set before the chain is parsed. The remaining helpers fill contact grid rows and
 * write a contact-to-document record for an uploaded email.
 */
using Cytefen.Connect.Controllers;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Cytefen.HttpClients.Exceptions;
using Cytefen.Location;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.Restful.Shenanigans.Exceptions;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Xml.Linq;
using Exchange = Microsoft.Office.Interop.Outlook;


namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    public static partial class EmailController
    {
        /// <summary>
        /// Creates a new GUID-named folder under the temp path and saves the mail there in Unicode
        /// MSG format under a second GUID with no extension, so repeated saves cannot collide. Both
        /// paths are returned so the caller can later remove the whole folder.
        /// </summary>
        private static (string directoryPath, string filePath) GetEmailTempFilePath(MailItem mail)
        {
            var emailUploadFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            Directory.CreateDirectory(emailUploadFolder);

            var filePath = Path.Combine(emailUploadFolder, Guid.NewGuid().ToString());
            mail.SaveAs(filePath, OlSaveAsType.olMSGUnicode);

            return (emailUploadFolder, filePath);
        }

        /// <summary>
        /// Uploads an already saved mail file and tags the result with the Outlook entry id.
        /// Because UploadFileAsync returns a status object on every path, EntryId is set even when
        /// the upload failed.
        /// </summary>
        private static async Task<IUploadStatus> UploadEmailNewAsync(string entryId, string fileName, string filePath, string folderUrl, bool overWrite = false, bool isCase = false, DefaultValuesContext defaultValuesContext = null)
        {
            // The stored content is MSG, so a name like "report.eml" becomes "report.msg". Replace
            // acts on every ".eml" in the name, not only the ending.
            if (fileName.EndsWith(".eml"))
            {
                fileName = fileName.Replace(".eml", ".msg");
            }

            var result = await UploadFileAsync(folderUrl, fileName, filePath, overWrite, isCase, defaultValuesContext).ConfigureAwait(false);
            result.EntryId = entryId;

            return result;
        }

        /// <summary>
        /// Embedded attachments are skipped and yield null for both the status and the attachment
        /// record, so callers must handle nulls. The task list is returned empty from every path.
        /// </summary>
        private static async Task<(IUploadStatus, Cytefen.ServiceModel.Emails.EmailAttachment, List<Task>)> UploadEmailAttachmentsNewAsync(MailItem mailItem, Microsoft.Office.Interop.Outlook.Attachment attachment, string fileName, string folderPath, string folderUrl, bool isCase = false, DefaultValuesContext defaultValuesContext = null)
        {
            IUploadStatus uploadedEmail = null;
            Cytefen.ServiceModel.Emails.EmailAttachment emailAttachment = null;
            var saveEmailTrackingAttachmentTasks = new List<Task>();

            if (!IsEmbeddedAttachment(mailItem, attachment))
            {
                fileName = Tools.SanitizeFileName(fileName);

                // Saves the attachment under a GUID name in the caller's temp folder, which keeps
                // attachments with equal display names from overwriting each other before upload.
                var uniqueAttachmentTempPath = Path.Combine(folderPath, Guid.NewGuid().ToString());
                attachment.SaveAsFile(uniqueAttachmentTempPath);

                // Overwrite is fixed to false, so an existing file yields a FileAlreadyExists
                // status. On a CommonException status FullUrlToFile is not set, and the record's
                // Url stays null.
                uploadedEmail = await UploadFileAsync(folderUrl, fileName, uniqueAttachmentTempPath, false, isCase, defaultValuesContext).ConfigureAwait(false);
                emailAttachment = new Cytefen.ServiceModel.Emails.EmailAttachment()
                {
                    Name = fileName,
                    Url = uploadedEmail.FullUrlToFile
                };
            }

            return (uploadedEmail, emailAttachment, saveEmailTrackingAttachmentTasks);
        }

        /// <summary>
        /// Uploads a file that already exists on disk and returns the status with a name/URL
        /// record. The record uses the sanitized name, which matches the name UploadFileAsync
        /// uploads.
        /// </summary>
        private static async Task<(IUploadStatus, Cytefen.ServiceModel.Emails.EmailAttachment)> UploadEmailAttachmentsByPathAsync(string attachmentPath, string fileName, string folderUrl, bool overwrite = false, bool isCase = false, DefaultValuesContext defaultValuesContext = null)
        {
            fileName = Tools.SanitizeFileName(fileName);
            var uploadAttachmentResult = await UploadFileAsync(folderUrl, fileName, attachmentPath, overwrite, isCase, defaultValuesContext).ConfigureAwait(false);
            var emailAttachmentData = new Cytefen.ServiceModel.Emails.EmailAttachment()
            {
                Name = fileName,
                Url = uploadAttachmentResult.FullUrlToFile
            };

            return (uploadAttachmentResult, emailAttachmentData);
        }

        /// <summary>
        /// Reads the whole file into memory and uploads it. Failures are turned into status objects
        /// chosen by the type of the inner exception: a folder path that is too long, an HTTP
        /// error, an existing file, and anything else. The filters run in that order. Errors with
        /// no inner exception, such as a missing temp file, fall through to the last catch.
        /// </summary>
        private static async Task<IUploadStatus> UploadFileAsync(string folderUrl, string fileName, string filePath, bool overWrite = false, bool isCase = false, DefaultValuesContext defaultValuesContext = null)
        {
            // Sanitizing again here keeps the returned FileName equal to the name actually sent,
            // whichever wrapper called in.
            fileName = Tools.SanitizeFileName(fileName);

            IContainerLocationItem fileItem;
            try
            {
                var byteArray = File.ReadAllBytes(filePath);

                fileItem = await FileController.UploadAsync(folderUrl, fileName, byteArray, overWrite, isCase, defaultValuesContext).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex.InnerException is FolderPathTooLongException)
            {
                return new UploadStatus
                {
                    Status = BaseTypes.UploadStatus.FolderPathTooLong,
                    FileName = fileName,
                    Error = ex.Message
                };
            }
            catch (Exception ex) when (ex.InnerException is HttpRequestExceptionWithCode httpRequestExceptionWithCode)
            {
                Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails("UploadFileAsync"));
                // The response body is parsed as XML and converted to JSON, so the message is read
                // through the "m:error"/"m:message"/"#text" keys; a non-XML body leaves the
                // message empty.
                JObject objSharePointException = null;
                try
                {
                    // For a body like <m:error><m:message
                    // xml:lang="en">Text</m:message></m:error>, the attribute makes the message an
                    // object whose text sits under "#text", giving the message "Text".
                    var convertedXml = JsonConvert.SerializeXNode(XDocument.Parse(httpRequestExceptionWithCode.ResponseBody));
                    objSharePointException = JsonConvert.DeserializeObject<JObject>(convertedXml);
                }
                catch (Exception)
                {
                    // The upload error itself is logged above.
                }
                var errorMessage = string.Empty;

                if (objSharePointException != null)
                {
                    errorMessage = objSharePointException["m:error"]?["m:message"]?["#text"]?.ToString();
                }

                // Falls back to the outer exception message when the body held no usable message.
                // This status carries no FileName or URL.
                if (string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = ex.Message;
                }

                return new UploadStatus
                {
                    Status = BaseTypes.UploadStatus.CommonException,
                    Error = errorMessage
                };
            }
            catch (Exception ex) when (ex.InnerException is FileAlreadyExistsException)
            {
                // Trims a trailing slash so "…/Docs/" and "…/Docs" both give "…/Docs/name.msg".
                // This lets callers locate the file that already exists.
                var fileFullUrl = folderUrl.TrimEnd('/') + "/" + fileName;
                return new UploadStatus
                {
                    Status = BaseTypes.UploadStatus.FileAlreadyExists,
                    Error = ex.InnerException.Message,
                    FilePath = filePath,
                    FileName = fileName,
                    FullUrlToFile = fileFullUrl,
                    FolderUrl = folderUrl
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails("UploadFileAsync"));
                return new UploadStatus
                {
                    Status = BaseTypes.UploadStatus.CommonException,
                    Error = ex.Message,
                    FileName = fileName,
                };
            }

            
            // Runs outside the try, so exceptions raised while reading the uploaded item's fields
            // propagate to the caller instead of becoming a status.
            var uploadStatus = await BuildUploadStatusAsync(folderUrl, fileName, fileItem).ConfigureAwait(false);
            uploadStatus.FilePath = filePath;
            uploadStatus.UploadItem = fileItem;

            return uploadStatus;
        }

        /// <summary>
        /// Turns an uploaded SharePoint item into a Success status with its ids, URLs and fields.
        /// It then downgrades the status to RequiredFieldEmpty if any required field has no value.
        /// The item's LocationInformation must be SharePoint location information, and its
        /// FolderUrl must start with its SiteUrl.
        /// </summary>
        private static async Task<IUploadStatus> BuildUploadStatusAsync(string folderUrl, string fileName, IContainerLocationItem fileItem)
        {
            IUploadStatus uploadStatus = new UploadStatus();

          

            var locationInfomation = fileItem.LocationInformation as SharePointLocationInformation;
            // Unlike the FileAlreadyExists path, folderUrl is not trimmed here, so a trailing
            // slash yields a double slash.
            uploadStatus.FullUrlToFile = folderUrl + "/" + fileName;
            uploadStatus.FileName = fileName;

            var guid = await fileItem.FieldValues["GUID"].GetValue().ConfigureAwait(false);
            uploadStatus.FileItemGuid = guid.ToString();
            uploadStatus.WebUrl = locationInfomation.WebUrl;
            uploadStatus.FolderUrl = locationInfomation.FolderUrl;

            uploadStatus.Status = BaseTypes.UploadStatus.Success;

            var uriFolderUri = new Uri(locationInfomation.FolderUrl);

            var rootUrl = uriFolderUri.Scheme + "://" + uriFolderUri.Authority;

            var folderRelativeUrl = locationInfomation.FolderUrl.Substring(rootUrl.Length);

            var folderWebRelativeUrl = locationInfomation.FolderUrl.Substring(locationInfomation.SiteUrl.TrimEnd('/').Length);

            uploadStatus.ServerRelativeUrl = folderRelativeUrl + "/" + fileName;

            var fileIdObj = await fileItem.FieldValues["ID"].GetValue().ConfigureAwait(false);
            uploadStatus.ItemId = fileIdObj.ToString();
            // A value parsed without an offset has Unspecified kind, and ToLocalTime converts it
            // as if it were UTC. DateTime.Now is already local and stays unchanged, and it stands
            // in when the Created value cannot be parsed.
            if (DateTime.TryParse((await fileItem.FieldValues["Created"].GetValue().ConfigureAwait(false) ).ToString(), out var createdDateTime))
            {
                uploadStatus.CreatedDateTime = createdDateTime.ToLocalTime();
            }
            else
            {
                uploadStatus.CreatedDateTime = DateTime.Now.ToLocalTime();
            }
            // Formatted with the current culture, so the text differs between user locales.
            uploadStatus.CreatedTime = uploadStatus.CreatedDateTime.ToString();

            var contentTypeId = await fileItem.FieldValues["ContentTypeId"].GetValue().ConfigureAwait(false);
            uploadStatus.ContentTypeId = contentTypeId.ToString();
            var fields = await FileController.ConvertFieldValuesAsync(fileItem.FieldValues.Values.ToList()).ConfigureAwait(false);
            uploadStatus.Fields = fields;
            // A field counts as empty when its converted value is null or "". A single such
            // required field switches the status to RequiredFieldEmpty, so the caller can ask for
            // metadata.
            uploadStatus.EmptyRequiredFields = fields.Where(field => field.Required && string.IsNullOrEmpty(field.Value)).ToList();
            if (uploadStatus.EmptyRequiredFields != null && uploadStatus.EmptyRequiredFields.Count > 0)
            {
                uploadStatus.Status = BaseTypes.UploadStatus.RequiredFieldEmpty;
            }

            // This replaces the shared _authenticatedClient, which TryGetWebAsync reads directly
            // rather than taking the client passed to ParseLocationAsync; the assignment must stay before
            // ParseLocationAsync or the web lookup uses a client for another host.
            _authenticatedClient = AuthHandler.GetSharePointHttpClient(rootUrl);
            uploadStatus.Locations = await ParseLocationAsync(_authenticatedClient, locationInfomation.SiteUrl, folderWebRelativeUrl).ConfigureAwait(false);

            return uploadStatus;
        }

        /// <summary>
        /// Builds a linked chain of locations from the web down to the target folder and returns
        /// its head. Each node's SubLocation points to the next node. Any failure in the walk,
        /// including a null web response, is swallowed and yields null.
        /// </summary>
        public static async Task<LocationObject> ParseLocationAsync(HttpClient authenticatedClient, string rootFolderUrl, string targetFolderRelativeUrl)
        {
            var webUrl = rootFolderUrl;
            var folderRelativeUrl = targetFolderRelativeUrl;

            if (string.IsNullOrWhiteSpace(webUrl))
            {
                return null;
            }

            try
            {
                webUrl = webUrl.TrimEnd('/');

                var fullWeb = await TryGetWebAsync(webUrl);

                var rootlocation = new LocationObject
                {
                    DisplayName = fullWeb["d"]["Title"].ToString(),
                    Url = fullWeb["d"]["Url"].ToString(),
                    LocationType = LocationType.AllSites.ToString()
                };

                var prevLocation = rootlocation;

                // For "/Docs/Sub/Inner" the segments are ["Docs","Sub","Inner"]. The first is
                // treated as the document library ("…/sites/a/Docs") and the rest as nested
                // folders ("…/Docs/Sub", then "…/Docs/Sub/Inner").
                folderRelativeUrl = folderRelativeUrl.Trim('/');

                var folders = folderRelativeUrl.Split('/');

                var folderAbsoluteUrl = webUrl + "/" + folders[0];

                var defaultContainer = await GetContainerByLocationInformationAsync(new SharePointLocationInformation(folderAbsoluteUrl)).ConfigureAwait(false);
                // If no library container is found, the folder nodes attach directly under the web
                // node.
                if (defaultContainer != null)
                {


                    var webLocation = new LocationObject
                    {
                        DisplayName = await defaultContainer.GetTitle(),
                        Url = folderAbsoluteUrl,
                        LocationType = DataProvider.SharePoint.LocationType.DocumentLibrary.ToString()
                    };
                    prevLocation.SubLocation = webLocation;
                    prevLocation = webLocation;
                }



                // Each iteration extends the absolute URL by one segment and appends a Folder
                // node, so the chain's depth equals the number of path segments plus one.
                for (var i = 1; i < folders.Length; i++)
                {
                    folderAbsoluteUrl = folderAbsoluteUrl + "/" + folders[i];

                    var container = await GetContainerByLocationInformationAsync(new SharePointLocationInformation(folderAbsoluteUrl)).ConfigureAwait(false);


                    var currentDocument = new LocationObject
                    {
                        DisplayName = await container.GetTitle(),
                        Url = folderAbsoluteUrl,
                        LocationType = LocationType.Folder.ToString()
                    };

                    prevLocation.SubLocation = currentDocument;
                    prevLocation = currentDocument;
                }

                return rootlocation;
            }
            catch
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// Requests the web's properties from the SharePoint REST endpoint in verbose OData form,
        /// which wraps the payload under "d". The status code is not checked. A body that is not
        /// JSON, or a send failure, returns null.
        /// </summary>
        public static async Task<JObject> TryGetWebAsync(string url)
        {
            try
            {
                var requestUrl = url + "/_api/web";
                var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
                request.Headers.Add("Accept", "application/json; odata=verbose");
                var response = await _authenticatedClient.SendAsync(request);
                return JsonConvert.DeserializeObject<JObject>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception)
            {
                return null;
            }
        }

 

        /// <summary>
        /// Finds the data source registered for the location and asks it for the container. The
        /// result depends on the add-in's data source provider being initialised.
        /// </summary>
        [NotNull]
        private static Task<IContainerLocation> GetContainerByLocationInformationAsync(ILocationInformation locationInfo)
        {
            return Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(locationInfo).GetContainerLocation(locationInfo);
        }

        /// <summary>
        /// Normalises a sender row in place and returns the same instance, so the caller's object
        /// is modified too.
        /// </summary>
        private static Cytefen.Connect.ViewModel.DataGridRowContact CheckAndFill(Cytefen.Connect.ViewModel.DataGridRowContact objSenderDetails)
        {

            // Filling FirstName with an empty string if null
            var objdatagrid = objSenderDetails;
            objdatagrid.FirstName = string.IsNullOrEmpty(objSenderDetails.FirstName)
                ? string.Empty
                : objSenderDetails.FirstName;

            // Formatting the Last Name
            objdatagrid.LastName = string.IsNullOrEmpty(objSenderDetails.LastName)
                ? objSenderDetails.FullName
                : objSenderDetails.LastName;
            // At this point LastName has already been replaced by FullName when it was empty. The
            // DisplayName checks below therefore read the updated values of the same object.
            objdatagrid.IsContactAddedVisibility = Visibility.Hidden;

            // Filling DisplayName according to its state
            if (!string.IsNullOrEmpty(objSenderDetails.FullName))
            {
                objdatagrid.DisplayName = objSenderDetails.FullName;
            }
            else if (!string.IsNullOrEmpty(objSenderDetails.FirstName) &&
                     !string.IsNullOrEmpty(objSenderDetails.LastName))
            {
                objdatagrid.DisplayName = objSenderDetails.FirstName + " " + objSenderDetails.LastName;
            }
            else
            {
                // Reached only when FullName is empty. For First "Ann" and Last "" this gives an
                // empty DisplayName, and for First "" and Last "Lee" it gives "Lee".
                objdatagrid.DisplayName = objdatagrid.LastName;
            }

            objdatagrid.EmailId = objSenderDetails.EmailId;

            // Filling Email List
            var li = new List<Cytefen.Connect.ViewModel.Emails>
            {
                new()
                {
                    Email = objSenderDetails.EmailId
                },
                new()
                {
                    Email = ""
                },
                new()
                {
                    Email = ""
                }
            };

            // The list always has three entries: the sender's address first, then two empty slots.
            objdatagrid.EmailsList = li;

            return objdatagrid;
        }
        /// <summary>
        /// Copies name and email data from a stored contact into the given row, modifies that row
        /// in place and returns it.
        /// </summary>
        private static Cytefen.Connect.ViewModel.DataGridRowContact FillNotExistFromDeletedContact(Cytefen.Connect.ViewModel.Contact tempcontactResult, Cytefen.Connect.ViewModel.DataGridRowContact objDataGridRowContact)
        {
            var contactDetails = objDataGridRowContact;
            contactDetails.FirstName = tempcontactResult.FirstName;
            contactDetails.LastName = tempcontactResult.LastName;
            contactDetails.FullName = tempcontactResult.FullName;

            if (string.IsNullOrWhiteSpace(contactDetails.FullName))
            {

                // Prefers the existing DisplayName and otherwise builds "Last, First Middle". For
                // "Lee", "Ann" and an empty middle name this gives "Lee, Ann " with one trailing
                // space. The single Replace collapses only one level of doubled spaces.
                contactDetails.FullName = contactDetails.DisplayName = !string.IsNullOrWhiteSpace(contactDetails.DisplayName) ? contactDetails.DisplayName : $"{tempcontactResult.LastName}, {tempcontactResult.FirstName} {tempcontactResult.MiddleName}".Replace("  ", " ");
            }

            contactDetails.EmailsList = new List<Cytefen.Connect.ViewModel.Emails>();
            foreach (var contactEmailsMapping in tempcontactResult.ContactEmailsMapping)
            {
                contactDetails.EmailsList.Add(contactEmailsMapping.Emails);
            }

            // Uses the first mapped email as the primary address, or null when the contact has no
            // email mappings.
            contactDetails.EmailId = contactDetails.EmailsList.FirstOrDefault()?.Email;
            contactDetails.IsContactAddedVisibility = Visibility.Hidden;
            return contactDetails;
        }



        /// <summary>
        /// Builds the record linking a contact to an uploaded email and returns the save task
        /// without awaiting it. The partition key is the contact id and the row key is the file
        /// URL, so the same file and contact map to the same record.
        /// </summary>
        [NotNull]
        private static Task CreateContactDocumentAsync(Cytefen.Connect.ViewModel.Contact contactResult, IUploadStatus emailUploadResult, MailItem eMail,Cytefen.ServiceModel.Emails.EmailLoggingData fullMailData)
        {
            var contactDocument = new Cytefen.Connect.ViewModel.Model.ContactDocument
            {
                ClientId = Context.CytefenConnectContext.Instance.CustomerId,
                PartitionKey = contactResult.Id,
                ContactName = contactResult.FirstName + " " + contactResult.LastName,
                RowKey = emailUploadResult.FullUrlToFile,
                DocumentUrl = emailUploadResult.FullUrlToFile,
                CompanyId = contactResult.CompanyContactMapping.Count > 0 ? contactResult.CompanyContactMapping[0]?.Company.Id : string.Empty,
                CompanyName = contactResult.CompanyContactMapping.Count > 0 ? contactResult.CompanyContactMapping?[0]?.Company.CompanyName : string.Empty,
                ConversationId = eMail.ConversationID,
                DocumentDirection = fullMailData.EmailData.EmailDirection.ToString(),
                DocumentType = emailUploadResult.FullUrlToFile.Substring(emailUploadResult.FullUrlToFile.LastIndexOf('.') + 1)
            };
            if (eMail.Attachments != null)
            {
                // Counts every attachment, including embedded ones that the attachment upload
                // skips.
                contactDocument.HasAttachment = eMail.Attachments.Count > 0;
            }

            contactDocument.SentReceivedDate = string.IsNullOrEmpty(eMail.SentOn.ToString(CultureInfo.InvariantCulture))
                ? eMail.ReceivedTime
                : eMail.SentOn;
            contactDocument.DocumentName = emailUploadResult.FileName;
            contactDocument.WebUrl = emailUploadResult.WebUrl;
            contactDocument.FolderUrl = emailUploadResult.FolderUrl;
            contactDocument.FileItemGuid = emailUploadResult.FileItemGuid;

            return ContactsController.Instance.SaveContactDocumentAsync(contactDocument);
        }
        

    }
}
