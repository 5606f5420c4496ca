/*
 * Counts how many copies of each file about to be uploaded already exist in a SharePoint folder,
 * uploads single files there, and reports each outcome as an IUploadStatus. The instance
 * GetExistingFileListAsync resolves the folder's container and field schema and passes them to the
 * static overload. That overload queries for candidate names and returns the next suffix number
 * for each input name. ProcessExistingFiles then uses that dictionary to number the duplicate
 * uploads. UploadSingleFileAsync and the instance lookup both await a provider task held in a
 * static field, so every instance uses whatever task the most recent constructor stored.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.WpfControls.SaveEmailUpload;
using Cytefen.LocationData.Abstraction.DataSource;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.Restful.Shenanigans.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.ViewModel;
using System.IO;
using System.Text.RegularExpressions;
using Cytefen.HttpClients.Exceptions;
using System.Windows;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.Controllers.Controllers;
using Cytefen.Connect.Controllers.DataSource;
using System.Xml.Linq;
using BaseTypes = Cytefen.Connect.DataProvider.Base.BaseTypes;

namespace Cytefen.Connect.Controllers.Utility
{
    /// <summary>
    /// Upload file class
    /// </summary>
    public class UploadFile
    {
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;
        /// <summary>
        /// Static and shared by all instances, but assigned in the instance constructor, so each
        /// new UploadFile replaces the task for every instance. The static GetExistingFileListAsync
        /// does not read it.
        /// </summary>
        private static Task<DataSourceProvider> _dataSourceProviderTask;

        /// <summary>
        /// Constructor
        /// </summary>
        public UploadFile()
        {
            // The task is stored unawaited. Callers await it when they first need the data source.
            _dataSourceProviderTask = GlobalDataSourceProvider.SharePointProviderObject();
        }

        /// <summary>
        /// Method tro get filenames
        /// </summary>
        /// <param name="fileCollection"></param>
        /// <param name="container"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static async Task<Dictionary<string, int>> GetExistingFileListAsync(List<string> fileCollection, IContainerLocation container, IReadOnlyDictionary<string, Cytefen.LocationData.Abstraction.Schema.Information.IField> fields)
        {
            // Returns, for each input file name, the number to use as its next duplicate suffix.
            // The value is 1 when at most one stored name matches. A name without a dot, or an
            // empty collection, throws inside the try, so the method logs the error and returns
            // null.
            Logger.LogInformation($"[UploadFile][GetExistingFileListAsync] Entered in method");
            try
            {
                Logger.LogVerbose($"[UploadFile][GetExistingFileListAsync] - filecount-{fileCollection.Count}");
                IList<FieldFilterCriteria> filterCriteriaColl = new List<FieldFilterCriteria>();
                foreach (var fileName in fileCollection)
                {
                    // Everything before the last dot is kept. For "Q3.report.pdf" that is
                    // "Q3.report". A name with no dot makes LastIndexOf return -1, and Substring
                    // then throws.
                    var fileNameWithoutExten = fileName.Substring(0, fileName.LastIndexOf("."));
                    fileNameWithoutExten = SanitizeFileName(fileNameWithoutExten);
                    // The server-side filter is a broad Contains match on the sanitized base name.
                    // The exact patterns are checked later, on the client, by the regex.
                    FieldFilterCriteria filterCriteria = new FieldFilterCriteria(fields["FileLeafRef"], FilterOperator.Contains, fileNameWithoutExten);
                    filterCriteriaColl.Add(filterCriteria);
                }
                Logger.LogVerbose("[UploadFile][GetExistingFileListAsync] filterCriteriaColl created");

                CombineFilterCriteria combineFilterCriteriaObj = null;
                // Builds a nested OR chain. For criteria c0..c3 the result is (c3 OR (c2 OR (c0 OR
                // c1))). With a single criterion, combineFilterCriteriaObj stays null.
                if (filterCriteriaColl.Count > 1)
                {
                    for (int i = 1; i < filterCriteriaColl.Count; i++)
                    {
                        if (i == 1)
                        {
                            combineFilterCriteriaObj = new CombineFilterCriteria(CombineOperator.Or, filterCriteriaColl[0], filterCriteriaColl[i]);
                        }
                        else
                        {
                            combineFilterCriteriaObj = new CombineFilterCriteria(CombineOperator.Or, filterCriteriaColl[i], combineFilterCriteriaObj);
                        }
                    }
                }
                Logger.LogVerbose("[UploadFile][GetExistingFileListAsync] combine filter option created");
                BaseFilterCriteria filter = combineFilterCriteriaObj;
                if (combineFilterCriteriaObj == null)
                {
                    // With one file the single Contains criterion is used directly. With zero
                    // files this index throws, and the catch below returns null.
                    filter = filterCriteriaColl[0];
                }

                var query = new LocationDataQuery(filter)
                {
                    Select = new List<SelectCriteria> { new SelectCriteria(fields["FileLeafRef"]), new SelectCriteria(fields["ID"]), new SelectCriteria(fields["ContentTypeId"]), new SelectCriteria(fields["FileRef"]) },
                    Options = new QueryOptions()
                    {
                        RowLimit = 1000
                    }
                };
                Logger.LogVerbose("[UploadFile][GetExistingFileListAsync] query object created");
                var items = await container.QueryPaged(query);
                List<string> resultFilenames = new List<string>();
                foreach (IHandlerItem item in items.Items)
                {
                    // Only the stored leaf name (file name with extension) is used for matching.
                    // The other selected fields are not read here.
                    var filename = Convert.ToString(await item.FieldValues["FileLeafRef"].GetValue());
                    resultFilenames.Add(filename);
                }
                Logger.LogVerbose($"[UploadFile][GetExistingFileListAsync] Total file count returned {resultFilenames.Count}");
                ConcurrentDictionary<string, int> fileNames = new ConcurrentDictionary<string, int>();
                foreach (var fileName in fileCollection)
                {
                    var fileNameWithoutExten = fileName.Substring(0, fileName.LastIndexOf("."));
                    var extension = fileName.Substring(fileName.LastIndexOf(".") + 1);
                    // Accepts the exact name, the name followed by one or more " copy", or the
                    // name followed by "_" and exactly three digits, with the same extension. Case
                    // is ignored. For "Report.pdf" the regex matches "Report.pdf", "Report
                    // copy.pdf" and "Report_004.pdf", but not "Report_4.pdf" or "Report2.pdf".
                    var regularExpression = "^" + Regex.Escape(SanitizeFileName(fileNameWithoutExten)) + "(( copy)*?|_[0-9]{3})\\." + Regex.Escape(extension) + "$";
                    // Sorted descending with the default culture-aware string comparer. The suffix
                    // is then read only from the first entry.
                    var result = resultFilenames.Where(x => Regex.IsMatch(x, regularExpression, RegexOptions.IgnoreCase)).OrderByDescending(y => y).ToList();
                    Logger.LogVerbose($"[UploadFile][GetExistingFileListAsync] File regular expression {regularExpression} -- resultCount - { result.Count}");
                    // A single match is treated as if only the original exists, so the next suffix
                    // is 1. A higher number is derived only when two or more names match.
                    if (result.Count > 1)
                    {
                        // Takes the text between the last "_" and the last ".". For
                        // "Report_002.pdf" this is "002", which parses to 2 and stores 3. If the
                        // first entry has no "_", LastIndexOf returns -1 and the text is the whole
                        // base name, which normally fails to parse and stores 1.
                        string fileSuffix = result[0].Substring(result[0].LastIndexOf("_") + 1, result[0].LastIndexOf(".") - result[0].LastIndexOf("_") - 1);
                        int fileSuffixNo = 0;
                        if (int.TryParse(fileSuffix, out fileSuffixNo))
                        {
                            // The update path stores the same next number as the add path. It only
                            // runs when the same name appears twice in the input, so a repeated
                            // name gets the same value as its first entry did.
                            fileNames.AddOrUpdate(fileName, fileSuffixNo + 1, (k, v) => fileSuffixNo + 1);
                        }
                        else
                        {
                            fileNames.AddOrUpdate(fileName, 1, (k, v) => 1);
                        }
                    }
                    else
                    {
                        fileNames.AddOrUpdate(fileName, 1, (k, v) => 1);
                    }
                }

                // The result is keyed by the original input name, extension included, as
                // ProcessExistingFiles expects.
                return fileNames.ToDictionary(x => x.Key, x => x.Value);
            }
            catch (Exception ex)
            {
                // Any failure, including the index and substring cases above, ends up here and
                // yields a null result, not an exception.
                Logger.LogError($"[UploadFile][GetExistingFileListAsync] - Error - {ex}");
            }
            Logger.LogInformation($"[UploadFile][GetExistingFileListAsync] Method exited");
            return null;
        }

        /// <summary>
        /// Method to return upload status details
        /// </summary>
        /// <param name="folderUrl"></param>
        /// <param name="fileName"></param>
        /// <param name="fileContent"></param>
        /// <param name="filePath"></param>
        /// <param name="overWrite"></param>
        /// <returns></returns>
        public async Task<IUploadStatus> UploadSingleFileAsync(string folderUrl, string fileName, byte[] fileContent, string filePath = "", bool overWrite = false)
        {
            // Creates a new item in the folder's container and, if the container has file fields,
            // saves the name and bytes with the given overwrite flag. Known save failures are
            // mapped to statuses. Exceptions raised outside the inner try, such as resolving the
            // location, reading filePath, or reading the saved item's fields, reach the caller.
            Logger.LogInformation($"[UploadFile][UploadSingleFileAsync] Entered in method");
            IUploadStatus uploadStatus = new UploadStatus();
            try
            {
                var locationInformation = new SharePointLocationInformation(folderUrl);
                var location = await (await _dataSourceProviderTask).GetDataSourceByLocationInformation(locationInformation).GetContainerLocation(locationInformation);
                var fileItem = await location.CreateHandlerItem();
                // Fields are found by their type string, not by internal name. A container without
                // these fields cannot hold files.
                var fileNameField = fileItem.FieldValues.Values.FirstOrDefault(f => { return f.Field.TypeAsString == "File"; });
                var fileContentField = fileItem.FieldValues.Values.FirstOrDefault(f => { return f.Field.TypeAsString == "FileContent"; });
                if (fileContent == null)
                {
                    // The bytes are read from disk only when none were passed in. This happens
                    // before the inner try, so a bad path is not turned into a status.
                    fileContent = File.ReadAllBytes(filePath);
                }
                try
                {
                    // When the item has no File or FileContent field (a list, not a library),
                    // nothing is saved and the upload fails.
                    if (fileNameField != null && fileContentField != null)
                    {
                        uploadStatus.FileName = fileName;
                        uploadStatus.FolderUrl = folderUrl;
                        uploadStatus.FilePath = filePath;
                        await fileNameField.SetValue(fileName);
                        await fileContentField.SetValue(fileContent);
                        // The filters below test the InnerException of whatever the save throws.
                        // The first matching clause wins, so a wrapped HTTP error is reported as
                        // Failed even if another handler could have applied.
                        await fileItem.SaveHandlerItem(overWrite);
                    }
                    else
                    {
                        uploadStatus.Status = BaseTypes.UploadStatus.Failed;
                        uploadStatus.Error = $"{folderUrl} holds no files";
                        return uploadStatus;
                    }
                }
                catch (Exception ex) when (ex.InnerException is HttpRequestExceptionWithCode)
                {
                    Logger.LogError(ex, "Something went wrong in HttpRequestExceptionWithCode {methodName}", Logger.GetCallingMemberDetailsWithFilePath(nameof(UploadSingleFileAsync)));
                    var httpRequestExceptionWithCode = ex.InnerException as HttpRequestExceptionWithCode;
                    // The error body is expected to be XML. It is converted to JSON so the message
                    // text can be read from the m:error/m:message node. A body that is not XML
                    // leaves the message empty, so the exception message is used.
                    JObject jObject = null;
                    try
                    {
                        jObject = JsonConvert.DeserializeObject<JObject>(JsonConvert.SerializeXNode(XDocument.Parse(httpRequestExceptionWithCode.ResponseBody)));
                    }
                    catch (Exception parseEx)
                    {
                        Logger.LogError($"[UploadFile][UploadSingleFileAsync] - Error body not parsed - {parseEx.Message}");
                    }
                    var message = string.Empty;
                    if (jObject != null)
                    {
                        // Walks the JSON produced from the XML error body. Any missing level gives
                        // null through the ?. chain.
                        message = jObject["m:error"]?["m:message"]?["#text"]?.ToString();
                    }
                    if (string.IsNullOrEmpty(message))
                    {
                        message = ex.Message;
                    }
                    uploadStatus.Status = BaseTypes.UploadStatus.Failed;
                    uploadStatus.Error = message;
                    return uploadStatus;
                }
                catch (Exception ex) when (ex.InnerException is FileAlreadyExistsException)
                {
                    // The trailing slash is trimmed so that "…/Docs/" and "…/Docs" both give
                    // "…/Docs/a.pdf".
                    var fileUrl = folderUrl.TrimEnd('/') + "/" + fileName;
                    uploadStatus.Status = BaseTypes.UploadStatus.AlreadyExists;
                    uploadStatus.Error = ex.InnerException.Message;
                    uploadStatus.FullUrlToFile = fileUrl;
                    return uploadStatus;
                }
                catch (Exception ex) when (ex.InnerException is FolderPathTooLongException)
                {
                    // ShowPathUrlTooLongMessageIfAny later collects results with this status into
                    // one message.
                    uploadStatus.Status = BaseTypes.UploadStatus.FolderPathTooLong;
                    uploadStatus.Error = ex.Message;
                    return uploadStatus;
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Something went wrong other error in {methodName}", Logger.GetCallingMemberDetailsWithFilePath(nameof(UploadSingleFileAsync)));
                    uploadStatus.Status = BaseTypes.UploadStatus.Failed;
                    uploadStatus.Error = ex.Message;
                    return uploadStatus;
                }

                // The as cast yields null for another location type. The WebUrl read below would
                // then throw and propagate to the caller.
                var sharePointLocationInfomation = fileItem.LocationInformation as SharePointLocationInformation;
                // Unlike the already-exists path, the folder URL is not trimmed here, so a
                // trailing slash gives a double slash.
                uploadStatus.FullUrlToFile = folderUrl + "/" + fileName;
                uploadStatus.FileItemGuid = (string)await fileItem.FieldValues["GUID"].GetValue();
                uploadStatus.WebUrl = sharePointLocationInfomation.WebUrl;
                uploadStatus.FolderUrl = sharePointLocationInfomation.FolderUrl;
                // Created is the default success status. The required-field check below may
                // replace it.
                uploadStatus.Status = BaseTypes.UploadStatus.Created;

                Uri absOfUri = new Uri(sharePointLocationInfomation.FolderUrl);
                var authOfAbsUri = absOfUri.Scheme + Uri.SchemeDelimiter + absOfUri.Authority;
                var partOfUrl = sharePointLocationInfomation.FolderUrl.Substring(authOfAbsUri.Length);
                uploadStatus.ServerRelativeUrl = partOfUrl + "/" + fileName;
                uploadStatus.CreatedTime = (await fileItem.FieldValues["Created"].GetValue())?.ToString();
                uploadStatus.Author = (await fileItem.FieldValues["Author"].GetDisplayValue())?.ToString();
                uploadStatus.ContentTypeId = (await fileItem.FieldValues["ContentTypeId"].GetValue())?.ToString();

                List<Cytefen.Connect.DataProvider.Base.IField> fields = await FileController.ConvertFieldValuesAsync(fileItem.FieldValues.Values.ToList());
                uploadStatus.Fields = fields;
                // A required field counts as missing when its converted value is null or empty.
                // Any such field downgrades the status to MissingMetaDataFile.
                uploadStatus.EmptyRequiredFields = fields.Where(field => { return field.Required && (string.IsNullOrEmpty(field.Value)); }).ToList();
                if (uploadStatus.EmptyRequiredFields != null && uploadStatus.EmptyRequiredFields.Count > 0)
                {
                    uploadStatus.Status = BaseTypes.UploadStatus.MissingMetaDataFile;
                }
            }
            catch
            {
                // Rethrows unchanged, so errors outside the inner handlers reach the caller.
                throw;
            }
            Logger.LogInformation($"[Cytefen.Connect.Controllers.Utility][UploadFile][UploadSingleFileAsync] Method exited");
            return uploadStatus;
        }

        /// <summary>
        /// Method to get dictionary of filenames
        /// </summary>
        /// <param name="fileCollection"></param>
        /// <param name="folderUrl"></param>
        /// <returns></returns>
        public async Task<Dictionary<string, int>> GetExistingFileListAsync(List<string> fileCollection, string folderUrl)
        {
            // Returns null without querying when the list is null or empty, or the folder URL is
            // empty. Otherwise it resolves the container and its field schema and delegates to the
            // static overload, whose null-on-error result is passed through.
            Logger.LogInformation($"[Cytefen.Connect.Controllers.Utility][UploadFile][GetExistingFileListAsync]Entered in method");
            var dataSourceProvider = await _dataSourceProviderTask;
            if (fileCollection != null && fileCollection.Count > 0 && !string.IsNullOrEmpty(folderUrl))
            {
                Logger.LogVerbose("[Cytefen.Connect.Controllers.Utility][UploadFile][GetExistingFileListAsync] File count {filecount}", fileCollection.Count);
                var locationInformation = new SharePointLocationInformation(folderUrl);
                var dataSource = dataSourceProvider.GetDataSourceByLocationInformation(locationInformation);
                var container = await dataSource.GetContainerLocation(locationInformation);
                var fields = await dataSource.GetLocationFields(container);
                Logger.LogVerbose("[Explorer][EmailController][GetExistingFileListAsync] File count created objects from data source");
                var unAssignedFileList = await UploadFile.GetExistingFileListAsync(fileCollection, container, fields);
                Logger.LogInformation($"[Cytefen.Connect.Controllers.Utility][UploadFile][GetExistingFileListAsync]method exited and file collection is not null");
                return unAssignedFileList;
            }
            Logger.LogInformation($"[Cytefen.Connect.Controllers.Utility][UploadFile][GetExistingFileListAsync]method exited");
            return null;
        }

        /// <summary>
        /// Method to process the existing files
        /// </summary>
        /// <param name="attachmentUploaResults"></param>
        /// <param name="fileSuffixes"></param>
        /// <returns></returns>
        public ObservableCollection<IExistingFile> ProcessExistingFiles(List<IUploadStatus> attachmentUploaResults, Dictionary<string, int> fileSuffixes)
        {
            // Builds one ExistingFile per upload result, preselected for overwrite with empty
            // rename text. The suffix dictionary is changed in place.
            Logger.LogInformation($"[Cytefen.Connect.Controllers.Utility][UploadFile][ProcessExistingFiles]Entered in method");
            var existingFileCollection = new ObservableCollection<IExistingFile>();

            foreach (var item in attachmentUploaResults)
            {
                ExistingFile existingFile = new ExistingFile() { FilePath = item.FilePath, FileName = item.FileName };
                var fileName = item.FileName;
                // The extension is the text after the last dot. A name with no dot gives the whole
                // name.
                var extension = fileName.Substring(fileName.LastIndexOf('.') + 1);
                existingFile.FileType = extension;
                existingFile.Selected = true;
                existingFile.Overwrite = true;
                existingFile.RenameText = string.Empty;
                if (fileSuffixes != null && fileSuffixes.Count > 0)
                {
                    // Each use increments the stored number, so repeated names get successive
                    // suffixes. If "a.pdf" maps to 3, two results named "a.pdf" get 3 and then 4.
                    // A name missing from a non-empty dictionary makes the indexer throw.
                    existingFile.DuplicateFileSuffix = fileSuffixes[fileName];
                    fileSuffixes[fileName] = fileSuffixes[fileName] + 1;
                }
                else
                {
                    // With no suffix data, every file starts at 1.
                    existingFile.DuplicateFileSuffix = 1;
                }
                existingFileCollection.Add(existingFile);
            }
            Logger.LogInformation($"[Cytefen.Connect.Controllers.Utility][UploadFile][ProcessExistingFiles]method exited");
            return existingFileCollection;
        }

        private static string SanitizeFileName(string filename)
        {
            // Replaces each character in the fixed set with a space, then trims leading whitespace
            // only. For "#notes" the result is "notes", while "a:b" becomes "a b".
            var invalid = "\\/:*?\"<>|#\'\t♪◙".ToCharArray().Aggregate(filename, (current, c) => current.Replace(c, ' '));
            return invalid.TrimStart();
        }

        /// <summary>
        /// Method to show the message w.r.t path and File exceed
        /// </summary>
        /// <param name="uploadStatusList"></param>
        public void ShowPathUrlTooLongMessageIfAny(List<IUploadStatus> uploadStatusList)
        {
            // Collects every result with FolderPathTooLong status and shows their file names, one
            // per line, after the resource message in a single modal.
            if (uploadStatusList == null) return;

            var otherUploadStatuses = uploadStatusList.Where(i => i.Status == BaseTypes.UploadStatus.FolderPathTooLong).Select(i => i.FileName).ToList();

            if (otherUploadStatuses.Any())
            {
                var filenameCollection = otherUploadStatuses.Aggregate((i, j) => $"{i }\n{ j}");
                var testMessage = CytefenResource.PathUrlTooLongErrorMessage;
                var finalMessage = $"{testMessage}: \n{filenameCollection}";
                // Dispatcher.Invoke runs the popup on the UI thread and blocks the calling thread
                // until the modal call returns.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ModalPopUpHelper.ShowMessage(finalMessage, CytefenResource.UploadError, Application.Current.MainWindow);
                });
            }
        }
    }
}
