/*
 * Deletes, renames and downloads SharePoint files for the controllers. Deletion resolves an HTTP
 * client provider for the file's URL, fetches the file's information and recycles the file; the
 * multi-file variant first splits each entry on '|' to rebuild absolute URLs. Rename sets the
 * item's File field through the location data framework and saves it, requeries the locations,
 * then passes the old and new absolute paths to the email tracking helper and the contacts
 * controller. Rename returns a success flag and a message, mapping known failures to resource
 * strings. Downloads first turn selected percent escapes back into characters.
 */
using Cytefen.Connect.Lormenex;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.DataProvider.SharePoint;
using Cytefen.Connect.LoggerHelp;
using Cytefen.HttpClients;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.Restful.Shenanigans.Information.File;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.Resources.Resources;

namespace Cytefen.Connect.Controllers.Utility
{
    public static class FileOperations
    {
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// Started once when the class is first used and awaited by RenameFile to reach the data
        /// source for the file's location.
        /// </summary>
        private static readonly Task<DataSourceProvider> DataSourceProviderTask = GlobalDataSourceProvider.SharePointProviderObject();

        private static readonly CytefenConnectHttpClientsProvider AuthHandler =
            CytefenConnectHttpClientsProvider.Instance;

        /// <summary>
        /// Separates the parts of each entry passed to DeleteMultipleFiles: the first part is a
        /// server-relative file path, the second an absolute URL that supplies the host.
        /// </summary>
        private static readonly char _splitChar = '|';

        /// <summary>
        /// Deletes the single file based on URL.
        /// </summary>
        /// <param name="fileAbsoluteUrl">The file absolute URL.</param>
        /// <returns>Status of the deleted file.</returns>
        public static async Task<bool> DeleteSingleFileBasedOnUrl(string fileAbsoluteUrl)
        {
            // Exceptions from the delete propagate to the caller, unlike DeleteMultipleFiles,
            // which logs them and returns false.
            return await DeleteFileFromSharePointAsync(fileAbsoluteUrl).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes the multiple files.
        /// </summary>
        /// <param name="fileLocationPathList">The file location path list.</param>
        /// <returns>Status of the deleted file.</returns>
        public static async Task<bool> DeleteMultipleFiles(List<string>? fileLocationPathList)
        {
            try
            {
                if (fileLocationPathList != null && fileLocationPathList.Count > 0)
                {
                    // Only the first entry is parsed for the host, so every entry in the list is
                    // assumed to be on the same host.
                    var listFileLocations = fileLocationPathList[0].Split(_splitChar).ToList();
                    // An entry without '|' has no index 1 and throws; the catch then turns that
                    // into a false result.
                    var webUri = new Uri(listFileLocations[1]);
                    // GetLeftPart(Authority) keeps the scheme, host and any port and drops the
                    // path.
                    var hostUrl = webUri.GetLeftPart(UriPartial.Authority);
                    var webUrl = listFileLocations[0].Substring(0, listFileLocations[0].LastIndexOf("/", StringComparison.Ordinal));

                    foreach (var fileLocationPath in fileLocationPathList)
                    {
                        // An empty entry throws and makes the whole call return false, but files
                        // deleted earlier in the loop stay deleted.
                        if (string.IsNullOrEmpty(fileLocationPath))
                        {
                            throw new ArgumentNullException(nameof(fileLocationPath));
                        }

                        var filePathArray = fileLocationPath.Split(_splitChar);
                        var filePath = hostUrl + filePathArray[0];

                        // Deletes run one at a time, and the first failure ends the loop.
                        await DeleteFileFromSharePointAsync(filePath).ConfigureAwait(false);
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "[DeleteMultipleFiles]Something went wrong in {File}", Logger.GetCallingMemberDetailsWithFilePath());
            }

            // Also returned for a null or empty list.
            return false;
        }

        private static async Task<bool> DeleteFileFromSharePointAsync(string fileAbsoluteUrl)
        {
            try
            {
                var clientProvider = AuthHandler.GetSharePointCytefenHttpClientProvider(fileAbsoluteUrl);
                var fop = FileOperationProvider.GetOrCreateFileOperationProviderForClientProvider(clientProvider);
                var fileInformation = await fop.GetFileInformationAsync(fileAbsoluteUrl)
                    .ConfigureAwait(false);

                // A missing file becomes an exception, so the recycle call is never reached with
                // null.
                if (fileInformation == null)
                    throw new ArgumentOutOfRangeException(nameof(fileInformation));

                await fop.RecycleFileAsync(fileInformation)
                    .ConfigureAwait(false);
                
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns (true, empty message) on success; otherwise false with a user-facing message.
        /// </summary>
        public static async Task<(bool isSuccess, string message)> RenameFile(string webUrl, string folderAbsoluteUrl, string folderRelativeUrl, string oldName, string newName)
        {
            var isSuccess = false;
            string message = string.Empty;

            try
            {
                Logger.LogInformation("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath());

                DataProviderFactory dpFactory = new SpDataProviderFactory(AuthHandler);

                var lp = dpFactory.GetLocationParser();
                var spDataProvider = dpFactory.GetDataProvider(lp);

                // Server-relative paths used for the requery and, with the tenant URL prefixed,
                // for the downstream updates.
                var sourceFilePath = folderRelativeUrl + "/" + oldName.Trim();

                var destinationFilePath = folderRelativeUrl + "/" + newName.Trim();

                // Renaming ws through LocationDataFramework
                var dataSourceProvider = await DataSourceProviderTask;

                // Absolute URL of the existing file, used to locate its item in the data
                // framework.
                var sourceFileAbsoluteUrl = folderAbsoluteUrl + "/" + oldName.Trim();

                var informationExisting = new SharePointLocationInformation(sourceFileAbsoluteUrl);

                Logger.LogVerbose("[RenameFile] Getting existing file {FilePath}", sourceFileAbsoluteUrl);
                var itemExisting = await dataSourceProvider.GetDataSourceByLocationInformation(informationExisting)
                    .GetContainerLocationItem(informationExisting);
                var fieldRefExisting = itemExisting.FieldValues.Values.FirstOrDefault(f => f.Field.TypeAsString == "File");

                Logger.LogVerbose("[RenameFile] Field ref object created");
                // With no File field the item is not renamed, but the requery and downstream
                // updates below still run.
                if (fieldRefExisting != null)
                {
                    await fieldRefExisting.SetValue(newName);

                    Logger.LogVerbose("[RenameFile] saving file with new name {NewName}", newName);
                    await itemExisting.SaveHandlerItem();
                }

                Logger.LogVerbose("[RenameFile] requerying the file again {NewFile}", destinationFilePath);
                // Fetches the file's locations under the new path; its Locations are sent to email
                // tracking as the update body.
                var uploadStatus = await spDataProvider.GetLocationsAfterRenameFile(webUrl, sourceFilePath, destinationFilePath);

                Logger.LogVerbose("[RenameFile] updating location in emailtracking");
                // The tenant URL is prefixed so email tracking and contacts receive absolute
                // paths.
                await EmailTrackingApiHelper.UpdateLocationAsync(CytefenConnectContext.Instance.TenantUrl, CytefenConnectContext.Instance.TenantUrl + sourceFilePath, CytefenConnectContext.Instance.TenantUrl + destinationFilePath, uploadStatus.Locations).ConfigureAwait(false);

                Logger.LogVerbose("[RenameFile] updating document location in contactscontroller");
                await ContactsController.Instance.UpdateDocumentLocationAsync(CytefenConnectContext.Instance.TenantUrl + sourceFilePath, CytefenConnectContext.Instance.TenantUrl + destinationFilePath, "").ConfigureAwait(false);

                isSuccess = true;
            }
            catch (Exception e)
            {
                // A message containing this code is mapped to the resource message for a name that
                // already exists.
                if (e.Message.Contains("-2130575257"))
                {
                    message = CytefenResource.RenameFileExistErrorMessage;
                }
                else if (e.InnerException is Restful.Shenanigans.Exceptions.FolderPathTooLongException)
                {
                    message = CytefenResource.PathUrlTooLongToRenameErrorMEssage;
                }
                else
                {
                    // Any other error returns its raw message, and only this branch is logged.
                    message = e.Message;
                    Logger.LogError(e, "[RenameFolder] Something went wrong {Filedetails}", Logger.GetCallingMemberDetailsWithFilePath());
                }
            }

            Logger.LogInformation("Exited {Method}", Logger.GetCallingMemberDetailsWithFilePath());

            return (isSuccess, message);
        }
        
        /// <summary>
        /// Gets the file content.
        /// </summary>
        /// <param name="fileAbsoluteUrl">The file absolute URL.</param>
        /// <returns>Returns file content.</returns>
        public static async Task<byte[]> GetFileContentAsync(string fileAbsoluteUrl)
        {
            // Decoding happens before the client provider is resolved, so both the provider and
            // the file lookup see the decoded URL.
            fileAbsoluteUrl = DecodeCharactersForResourcePath(fileAbsoluteUrl);
            var clientProvider = AuthHandler.GetSharePointCytefenHttpClientProvider(fileAbsoluteUrl);
            var fop = FileOperationProvider.GetOrCreateFileOperationProviderForClientProvider(clientProvider);
            var fileInformation = await fop.GetFileInformationAsync(fileAbsoluteUrl)
                .ConfigureAwait(false);

            return await fop.DownloadFileAsync(fileInformation).ConfigureAwait(false);
        }

        /// <summary>
        /// Turns a few percent escapes back into characters; a null URL becomes empty.
        /// </summary>
        public static string DecodeCharactersForResourcePath(string url)
        {
            url = url ?? string.Empty;
            // Order matters: "%25" is replaced first, so a double-encoded "a%2523b" becomes
            // "a%23b" and then "a#b". Matching is case-sensitive, so "%2b" is left unchanged.
            url = url.Replace("%25", "%").Replace("%23", "#").Replace("%26", "&").Replace("%2B", "+");
            return url;
        }


    }
}
