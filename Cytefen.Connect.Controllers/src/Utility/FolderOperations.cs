/*
 * Creates, renames and deletes folders at SharePoint locations through a data source provider that
 * every instance and call shares. Each operation builds location information from a URL, asks the
 * provider for the matching data source, gets a container or an item from it, and then changes,
 * saves or deletes that item. Create and rename set the new name by writing to the field whose
 * type string is "File". Rename then fetches the locations again and passes the old and new paths
 * to email tracking and contacts. Every method catches its exceptions and returns a success flag
 * with a message instead of throwing.
 */
using Cytefen.Connect.Lormenex;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.DataProvider.SharePoint;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Resources.Resources;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.UrlUtilities;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Cytefen.Connect.Controllers.Utility
{
    public class FolderOperations
    {
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;
        /// <summary>
        /// Started once when the type is first used and awaited on each call, so later calls reuse
        /// the finished result. Only CreateFolder awaits this task; the other methods await
        /// DataSourceProviderTask, which comes from the same factory call.
        /// </summary>
        private static readonly Task<DataSourceProvider> DataSourceProviderTask2 = GlobalDataSourceProvider.SharePointProviderObject();
        /// <summary>
        /// Used only by RenameFolder, to build the SharePoint data provider factory for the
        /// follow-up location query.
        /// </summary>
        private static readonly CytefenConnectHttpClientsProvider AuthHandler = CytefenConnectHttpClientsProvider.Instance;
        private static readonly Task<DataSourceProvider> DataSourceProviderTask = GlobalDataSourceProvider.SharePointProviderObject();
        /// <summary>
        /// Creates folder when user clicks on Create folder menu item of folder
        /// </summary>
        /// <param name="parentFolderUrl">url on which operation created inside particular folders.</param>
        public async Task<(bool isSuccess, string message, IContainerLocation containerLocation)> CreateFolder(string parentFolderUrl, String folderName)
        {
            var isSuccess = false;
            var message = string.Empty;
            IContainerLocation? containerLocation = null;
            try
            {
                Logger.LogInformation("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath());

                var dataSourceProvider = await DataSourceProviderTask2;

                var locInfo = new SharePointLocationInformation(parentFolderUrl);

                // Resolves the container for the parent folder; the new folder is created inside
                // it.
                containerLocation =
                    await dataSourceProvider.GetDataSourceByLocationInformation(locInfo)
                                      .GetContainerLocation(locInfo);

                Logger.LogVerbose("[CreateFolder] calling create handle container for {ParentFolderUrl}", parentFolderUrl);

                var folderItem = await containerLocation.CreateHandlerContainer();

                // The folder name goes into the field typed "File", which holds the item's name.
                await folderItem.FieldValues.Values.FirstOrDefault(f => f.Field.TypeAsString == "File").SetValue(folderName);
                Logger.LogVerbose("[CreateFolder] calling Save handler for {Folder}", folderName);

                await folderItem.SaveHandlerItem();

                isSuccess = true;
            }
            catch (FolderPathTooLongException)
            {
                // A path that is too long gets a resource message and is not logged, unlike the
                // general case below.
                message = CytefenResource.FolderPathUrlTooLongErrorMessage;
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "[CreateFolder] Something went wrong {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
                message = exception.Message;
            }
            Logger.LogInformation("Exited {Method}", Logger.GetCallingMemberDetailsWithFilePath());
            // For example, a save that fails returns (false, the exception message, the resolved
            // container).
            return (isSuccess, message, containerLocation);
        }
        /// <summary>
        /// Performs rename operation of folder.
        /// </summary>
        /// <param name="webUrl">web url of that site.</param>
        /// <param name="folderAbsoluteUrl">absolute url of folder.</param>
        /// <param name="folderRelativeUrl">relative folder url of folder.</param>
        /// <param name="oldName">old name of folder.</param>
        /// <param name="newName">new name of folder.</param>
        public static async Task<(bool isSuccess, string message)> RenameFolder(
     string webUrl, String folderAbsoluteUrl, String folderRelativeUrl, string oldName, string newName)
        {
            var isSuccess = false;
            var message = string.Empty;

            try
            {
                Logger.LogInformation("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath());
                var dataProviderFactory = new SpDataProviderFactory(AuthHandler);
                var locationParser = dataProviderFactory.GetLocationParser();
                var spDataProvider = dataProviderFactory.GetDataProvider(locationParser);

                string oldFilePath = folderRelativeUrl + '/' + oldName.Trim();
                string newFilePath = folderRelativeUrl + '/' + newName.Trim();

                var dataSourceProvider = await DataSourceProviderTask;
                // The absolute URL of the existing folder, used to look up the item to rename.
                var hOldFilePath = folderAbsoluteUrl + '/' + oldName.Trim();
                var locationInformation = new SharePointLocationInformation(hOldFilePath);

                Logger.LogVerbose("[RenameFolder] Getting existing file {FilePath}", hOldFilePath);
                var itemExisting =
                await dataSourceProvider.GetDataSourceByLocationInformation(locationInformation)
                                                .GetContainerLocationItem(locationInformation);

                var fieldValue = itemExisting.FieldValues.Values
                           .FirstOrDefault(f => f.Field.TypeAsString ==
                                                "File");
                Logger.LogVerbose($"[RenameFolder] Field ref object created");

                // If no "File" field exists, nothing is renamed, but the requery and updates below
                // still run and isSuccess becomes true.
                if (fieldValue != null)
                {
                    //3. Set to New Name.
                    await fieldValue.SetValue(newName);
                    Logger.LogVerbose("[RenameFolder] saving file with new name {NewName}", newName);
                    //4. Save Item.
                    await itemExisting.SaveHandlerItem();
                }
                Logger.LogVerbose("[RenameFolder] requerying the file again {NewFile}", newFilePath);
                // Its Locations result is passed to email tracking so stored references follow the
                // rename.
                var response = await spDataProvider.GetLocationsAfterRenameFile(webUrl, oldFilePath, newFilePath);
                Logger.LogVerbose("[RenameFolder] updating location in emailtracking");
                // The tenant URL is put in front of the relative paths so email tracking and
                // contacts get full URLs for the old and new location.
                await EmailTrackingApiHelper.UpdateLocationAsync(
                CytefenConnectContext.Instance.TenantUrl,
CytefenConnectContext.Instance.TenantUrl + oldFilePath,
CytefenConnectContext.Instance.TenantUrl + newFilePath, response.Locations
               ).ConfigureAwait(false);
                Logger.LogVerbose($"[RenameFolder] updating document location in contactscontroller");
                await ContactsController.Instance.UpdateDocumentLocationAsync(
                CytefenConnectContext.Instance.TenantUrl + oldFilePath,
CytefenConnectContext.Instance.TenantUrl + newFilePath, "").ConfigureAwait(false);
                isSuccess = true;
            }
            catch (Exception ex)
            {
                // A message that contains this error code is reported with the
                // folder-already-exists message.
                if (ex.Message.Contains("-2130575257"))
                {
                    message = CytefenResource.FolderAlreadyExistsMessage;
                }
                else if (ex.InnerException is FolderPathTooLongException)
                {
                    message = CytefenResource.PathUrlTooLongToRenameErrorMEssage;
                }
                else
                {
                    // Only errors that match no known case are logged, and the raw message is
                    // returned.
                    message = ex.Message;

                    Logger.LogError(ex, "[RenameFolder] Something went wrong {Filedetails}", Logger.GetCallingMemberDetailsWithFilePath());
                }
            }

            Logger.LogVerbose("Exited {Method}", Logger.GetCallingMemberDetailsWithFilePath());
            return (isSuccess, message);
        }


        /// <summary>
        /// Deletes a folder and all its files and folders at any level.
        /// </summary>
        /// <param name="folderAbsoluteUrl">absolute url of folder.</param>
        public static async Task<(bool isSuccess, string message)> DeleteFolderAsync(string folderAbsoluteUrl)
        {
            var isSuccess = false;
            var message = string.Empty;
            try
            {
                // A null or empty URL throws, and the catch below turns it into (false, message)
                // like any other failure.
                if (string.IsNullOrEmpty(folderAbsoluteUrl))
                {
                    throw new ArgumentNullException(nameof(folderAbsoluteUrl));
                }

                var dataSourceProvider = await DataSourceProviderTask;

                var locInfo = new SharePointLocationInformation(folderAbsoluteUrl);
                // Resolves the item at the folder URL and deletes it; the inner await gets the
                // item, the outer one runs the delete.
                await (await dataSourceProvider.GetDataSourceByLocationInformation(locInfo).GetContainerLocationItem(locInfo)).DeleteHandlerItem();

                isSuccess = true;
            }
            catch (Exception ex)
            {
                // Logs only the exception text; this method writes no entry or exit log.
                Logger.LogError(ex.ToString());
                message = ex.Message;
            }
            return (isSuccess, message);
        }
    }
}
