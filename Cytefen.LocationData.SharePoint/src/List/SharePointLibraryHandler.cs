/*
 * Serves a document library by building unsaved folders and files and choosing on save between a
 * metadata update and an upload. A new file gets two extra values ahead of the library's fields:
 * File for its name and FileContent for its bytes. An existing item with no new content is updated
 * in place. Any other list item is uploaded, and the remaining modified values go with it as
 * metadata. After the upload the item's Id is set and its values are re-read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.LocationData.Abstraction.Exceptions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.List.FieldValues;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Schema;
using Cytefen.LocationData.SharePoint.Schema.List.BuiltInFields;
using Cytefen.LocationData.SharePoint.Site;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.File;

namespace Cytefen.LocationData.SharePoint.List
{
    /// <summary>
    /// Handler of a document library: files and folders. A new file is uploaded from its File
    /// (name) and FileContent values when it is saved, with its other values as metadata.
    /// </summary>
    internal class SharePointLibraryHandler : SharePointBaseListHandler
    {
        /// <summary>
        /// These values describe the file itself rather than its metadata, so the upload takes them
        /// out of the metadata it sends.
        /// </summary>
        private static readonly HashSet<string> FileValueNames =
            new HashSet<string>(new[] { "File", "FileLeafRef", "FileContent" });

        public SharePointLibraryHandler(
            CytefenHttpClientProvider httpClientProvider,
            SharePointSchemaProvider schemaProvider,
            ILogger logger,
            SharePointLocationInformation listLocationInformation,
            SharePointSiteHandler siteHandler,
            SharePointDataSource sharePointDataSource)
            : base(httpClientProvider, schemaProvider, logger, listLocationInformation, siteHandler, sharePointDataSource)
        {
        }

        public override IReadOnlyList<Type> SupportedFunctions { get; } = new[]
        {
            typeof(IReadAllPaged),
            typeof(IQueryPaged),
            typeof(ICreateContainerItem),
            typeof(ICreateContainer),
            typeof(IDelete),
            typeof(ISave),
            typeof(ISupportFiles)
        };

        public override async Task<IContainerLocation> CreateContainer(IContainerLocation parentContainer = null)
        {
            var folder = new SharePointGenericListFolder(this,
                CreateNewItemLocationInformation(SharePointLocationType.Folder, parentContainer));
            // Passing false keeps every schema field as it is and adds no File or FileContent
            // value.
            folder.CreateFieldValueCollection(await GetLibraryFields(false).ConfigureAwait(false));
            return folder;
        }

        /// <summary>
        /// A new, unsaved file; besides the library's fields it has File (its name) and
        /// FileContent (its bytes).
        /// </summary>
        public override async Task<IContainerLocationItem> CreateItem(IContainerLocation parentContainer = null)
        {
            var item = new SharePointGenericListItem(this,
                CreateNewItemLocationInformation(SharePointLocationType.File, parentContainer));
            item.CreateFieldValueCollection(await GetLibraryFields(true).ConfigureAwait(false));
            return item;
        }

        public override Task Save(IHandlerItem item, bool overWrite = false)
        {
            if (item is SharePointGenericListFolder folder && folder.Id <= 0)
                return SaveFolderItem(folder);

            if (item is SharePointBaseListItem listItem)
            {
                // This is null when the item has no FileContent value or that value has nothing to
                // upload.
                var content = listItem.FieldValues?.Values.OfType<FileContentFieldValue>().FirstOrDefault()?.ContentToUpload;
                // An existing item (Id above zero) with no new bytes only needs a metadata update.
                // Every other item is uploaded with overWrite passed through: Id 12 with null
                // content is updated, while Id 0 is uploaded even with null content.
                return listItem.Id > 0 && content == null
                    ? SaveItemAsync(listItem)
                    : UploadFileAsync(listItem, content, overWrite);
            }

            throw new NotSupportedException($"Unable to save item of type {item?.GetType()}");
        }

        private async Task UploadFileAsync(SharePointBaseListItem item, byte[] content, bool overWrite)
        {
            // With no Metadata options set, this defaults to true.
            var allowEmptyRequiredValues = SharePointDataSource.SharePointDataSourceOptions.List.Metadata?.AllowRequiredFileFieldValuesToBeEmpty ?? true;
            var values = GetModifiedFieldValues(item, allowEmptyRequiredValues);

            // The name is taken from the File value, then from FileLeafRef, then, for an existing
            // item, from the last URL segment. A LocationUrl ending in "/Shared
            // Documents/a/report.docx" with neither value set gives "report.docx". A value that is
            // not a string counts as missing.
            var fileName = (values.TryGetValue("File", out var name) ? name as string : null)
                           ?? (values.TryGetValue("FileLeafRef", out var leafRef) ? leafRef as string : null)
                           ?? (item.Id > 0 ? item.ItemLocationInformation.LocationUrl.Substring(item.ItemLocationInformation.LocationUrl.LastIndexOf('/') + 1) : null);

            if (string.IsNullOrWhiteSpace(fileName))
                throw new SaveHandlerItemException(item, "A new file needs a file name");

            // The file name and content go to the upload as separate arguments, so they are kept
            // out of the metadata dictionary.
            var metadata = values
                .Where(v => !FileValueNames.Contains(v.Key))
                .ToDictionary(v => v.Key, v => v.Value);

            var result = await FileOperationProvider.GetOrCreateFileOperationProviderForClientProvider(HttpClientProvider)
                .UploadFileAsync(item.ItemLocationInformation.FolderUrl, fileName, content, metadata, overWrite, Logger)
                .ConfigureAwait(false);

            if (!result.Success)
                throw new SaveHandlerItemException(item, result.ErrorMessage, result.Exception);

            // Storing the new id marks the item as saved, so a later Save with no new content
            // takes the update path.
            item.Id = result.UploadFileToLibraryResult.ItemInformation.Id;

            await ReadCompleteItemAndRefreshFieldValues(item).ConfigureAwait(false);
        }

        private async Task<IReadOnlyList<IField>> GetLibraryFields(bool withFileFields)
        {
            var fields = await SchemaProvider.ListSchemaProvider.GetFields(ListLocationInformation).ConfigureAwait(false);
            var result = new List<IField>();
            if (withFileFields)
            {
                result.Add(FileField.Create());
                result.Add(FileContentField.Create());
            }

            // When the file fields were added, schema fields named File or FileContent are dropped
            // so each name appears once. Because && binds tighter than ||, every schema field is
            // kept when withFileFields is false.
            result.AddRange(fields.Values.Where(f => !withFileFields || f.InternalName != "File" && f.InternalName != "FileContent"));
            return result;
        }
    }
}
