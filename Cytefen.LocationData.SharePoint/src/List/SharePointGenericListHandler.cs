/*
 * Serves a plain list by declaring the functions it supports, building unsaved folders and items,
 * and routing saves by item kind. New folders and items get their value collections from the list
 * schema fields, so values can be set on them before Save. A folder with an Id of zero or less has
 * not been created yet and goes to SaveFolderItem. Any other list item, a saved folder included,
 * goes to SaveItemAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Schema;
using Cytefen.LocationData.SharePoint.Site;
using Cytefen.Logging;

namespace Cytefen.LocationData.SharePoint.List
{
    /// <summary>
    /// Handler of a plain list: list items and list folders.
    /// </summary>
    internal class SharePointGenericListHandler : SharePointBaseListHandler
    {
        public SharePointGenericListHandler(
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
            typeof(ISave)
        };

        /// <summary>
        /// A new, unsaved folder in the parent container (the list root by default); saving it
        /// creates it with its FileLeafRef value as name.
        /// </summary>
        public override async Task<IContainerLocation> CreateContainer(IContainerLocation parentContainer = null)
        {
            // ListFolderItem is also a type that SharePointListItemFactory turns into a folder
            // container, so a folder that is read and one created here are the same class.
            var folder = new SharePointGenericListFolder(this,
                CreateNewItemLocationInformation(SharePointLocationType.ListFolderItem, parentContainer));
            // Every field of the list schema gets a value, so the folder's FileLeafRef name can be
            // set before it is saved.
            folder.CreateFieldValueCollection(await GetListFields().ConfigureAwait(false));
            return folder;
        }

        /// <summary>
        /// A new, unsaved list item in the parent container (the list root by default).
        /// </summary>
        public override async Task<IContainerLocationItem> CreateItem(IContainerLocation parentContainer = null)
        {
            var item = new SharePointGenericListItem(this,
                CreateNewItemLocationInformation(SharePointLocationType.ListItem, parentContainer));
            item.CreateFieldValueCollection(await GetListFields().ConfigureAwait(false));
            return item;
        }

        public override Task Save(IHandlerItem item, bool overWrite = false)
        {
            // Only an unsaved folder (Id zero or less) is created through SaveFolderItem; a saved
            // folder fails this test and is updated like any list item below.
            if (item is SharePointGenericListFolder folder && folder.Id <= 0)
                return SaveFolderItem(folder);

            if (item is SharePointBaseListItem listItem)
                return SaveItemAsync(listItem);

            // Null and every other item type end here; for null the message names no type.
            throw new NotSupportedException($"Unable to save item of type {item?.GetType()}");
        }

        protected async Task<IReadOnlyList<IField>> GetListFields()
        {
            // Only the field objects are kept; the dictionary keys are dropped.
            var fields = await SchemaProvider.ListSchemaProvider.GetFields(ListLocationInformation).ConfigureAwait(false);
            return fields.Values.ToList();
        }
    }
}
