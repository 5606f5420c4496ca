/*
 * Serves a SharePoint list as a data location: it queries list items page by page, reads single
 * items by id or server-relative URL, saves, recycles and exposes the list's fields and views.
 * Every read goes through QueryPagedListItems, which fetches a page of rows and the list field
 * schema at the same time and wraps each row in a handler item with field values built from that
 * schema. Saving collects only the changed writable values, sends an update when the item already
 * has a positive id and a create otherwise, then re-reads the item so its source data and field
 * values match the server. Derived handlers supply container and item creation, Save and the
 * supported function list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.HttpClients;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Location.Serialization;
using Cytefen.LocationData.Abstraction.Query;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Schema.Providers;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.Abstraction;
using Cytefen.LocationData.SharePoint.Exceptions;
using Cytefen.LocationData.SharePoint.List.FieldValues;
using Cytefen.LocationData.SharePoint.List.Query;
using Cytefen.LocationData.SharePoint.List.Validation;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.LocationInfo.Extensions;
using Cytefen.LocationData.SharePoint.Query;
using Cytefen.LocationData.SharePoint.Query.Builders.CamlBuilder;
using Cytefen.LocationData.SharePoint.Schema;
using Cytefen.LocationData.SharePoint.Schema.List;
using Cytefen.LocationData.SharePoint.Site;
using Cytefen.LocationData.SharePoint.Tools;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Folder;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.Information.Item.Objects;
using Cytefen.Restful.Shenanigans.Information.File;
using Cytefen.Restful.Shenanigans.Information.Query;
using JetBrains.Annotations;
using BuiltInFields = Cytefen.LocationData.SharePoint.Schema.List.BuiltInFields;

namespace Cytefen.LocationData.SharePoint.List
{
  internal abstract class SharePointBaseListHandler : IHandler, ICreateContainer,
    ICreateContainerItem, IDelete, IQueryPaged, IReadAllPaged, ISave, ISupportedFunctions, IScope,
    ISerializationProvider, ISharePointSchemaProvider, ILocationFieldSchemaProvider, ILocationViewSchemaProvider
  {
    /// <summary>
    /// Internal names of fields whose values are still written when the field is marked read-only;
    /// GetModifiedFieldValues skips every other read-only field.
    /// </summary>
    [NotNull]
    private static readonly HashSet<string> InternalNamesOfFieldsWhereReadOnlyShouldBeIgnored =
      new HashSet<string>(new[]
      {
        "ContentTypeId"
      });


    internal readonly CytefenHttpClientProvider HttpClientProvider;

    internal readonly SharePointSchemaProvider SchemaProvider;

    internal readonly ILogger Logger;

    /// <summary>
    /// Its list options are read by SaveItemAsync when deciding whether an update should overwrite
    /// the item version.
    /// </summary>
    internal readonly SharePointDataSource SharePointDataSource;


    protected SharePointBaseListHandler(
      CytefenHttpClientProvider httpClientProvider,
      SharePointSchemaProvider schemaProvider,
      ILogger logger,
      SharePointLocationInformation listLocationInformation,
      SharePointSiteHandler siteHandler, SharePointDataSource sharePointDataSource)
    {
      SchemaProvider = schemaProvider;
      Logger = logger;
      SharePointDataSource = sharePointDataSource;

      ListLocationInformation = listLocationInformation;
      HttpClientProvider = httpClientProvider;
      SiteHandler = siteHandler;

      // The root folder is built once from the list location; the cast is only needed to build its
      // field values, while the property keeps the interface type.
      RootFolder = new SharePointRootFolder(this, ListLocationInformation);
      ((SharePointRootFolder)RootFolder).CreateFieldValueCollection();
    }

    public abstract Task<IContainerLocation> CreateContainer([CanBeNull] IContainerLocation parentContainer = null);

    public abstract Task<IContainerLocationItem> CreateItem([CanBeNull] IContainerLocation parentContainer = null);

    public abstract Task Save([NotNull] IHandlerItem item, bool overWrite = false);
    public SharePointLocationInformation ListLocationInformation { get; }


    /// <summary>
    /// On the first call currentPage is null and a new query is run; later calls come only through
    /// the GetNextPage closure below, which passes back the previous page and the field schema so
    /// the schema is not fetched again.
    /// </summary>
    internal async Task<IPagedResult> QueryPagedListItems(
      LocationDataQuery query, SharePointLocationInformation containerLocationInformation,
      RenderListDataAsStreamResultPage currentPage = null, IReadOnlyDictionary<string, IField> fields = null)
    {
      RenderListDataAsStreamResultPage page;
      // A null query becomes an empty one, so its filter, page token and options can be read
      // safely below.
      query = query ?? new LocationDataQuery();

      if (currentPage == null)
      {
        // The folder URL is reduced to its local path so the query is scoped to that folder of the
        // list.
        var folderUrl = containerLocationInformation.FolderUrl.GetLocalPath();
        var queryExpression = query.CreatePagedQueryExpression();

        var localQuery = new RenderListDataAsStreamItemQuery(HttpClientProvider, ListLocationInformation.WebUrl,
          ListLocationInformation.ListUrl, null, true, Logger);
        // The page request is started but not awaited until the field schema has been requested
        // too, so both calls run at the same time.
        var getPageTask = localQuery.Execute(
          queryExpression,
          folderUrl,
          query.FreeTextFilter,
          query.PageToken);

        // On a first page this replaces any fields argument passed in.
        fields = await SchemaProvider.ListSchemaProvider.GetFields(ListLocationInformation)
          .ConfigureAwait(false);

        page = await getPageTask.ConfigureAwait(false);
      }
      else
      {
        // Later pages are fetched from the previous page object, so the query, folder and
        // free-text filter are not rebuilt.
        page = await currentPage.GetNextPage().ConfigureAwait(false);
      }

      var result = new PagedSharePointListQueryResult
      {
        Items = page.Items
          .Select(sourceItem =>
          {
            // Each row gets its own location information, derived from the list location plus that
            // row's metadata.
            var itemInformation =
              ListLocationInformation.CreateNewByItemInformationWithMetadata(sourceItem);


            var item = SharePointListItemFactory.CreateHandlerItem(this, itemInformation);
            item.SourceItem = sourceItem;

            // The same field list is used for every item on this page and on every later page.
            item.CreateFieldValueCollection(fields?.Values.ToList());

            return item;
          }).ToList(),
        NextPageToken = page.NextPageToken
      };

      // GetNextPage is only set when the server reports more pages, so callers can stop when it is
      // absent.
      if (page.HasMorePages)
        result.GetNextPage = () => QueryPagedListItems(query, containerLocationInformation, page, fields);

      return result;
    }

    /// <summary>
    /// Only integer identifiers are accepted; any other type raises ArgumentException, and an id
    /// with no matching row raises ItemNotFoundException.
    /// </summary>
    internal async Task<IHandlerItem> ReadItem(object identifier)
    {
      if (identifier is int id)
      {
        var query =
          new LocationDataQuery(
            new FieldFilterCriteria(BuiltInFields.IdField.Create(), FilterOperator.IsEqualTo, id))
          {
            // RecursiveAll lets the ID filter match items inside subfolders, and one row is all
            // that is needed.
            Options = new QueryOptions
            {
              ViewScope = "RecursiveAll",
              RowLimit = 1
            }
          };
        var page = await QueryPagedListItems(query, ListLocationInformation).ConfigureAwait(false);

        var item = page?.Items?.FirstOrDefault();
        if (item == null)
          throw new ItemNotFoundException(id);

        return item;
      }

      throw new ArgumentException($"Identifier {identifier.GetType()} not recognized as SharePoint id");
    }

    /// <summary>
    /// Re-reads the item by its id and moves the fresh source item and location onto the existing
    /// object; the field value objects themselves are kept and only re-read, which happens after
    /// the source item is replaced.
    /// </summary>
    internal async Task ReadCompleteItemAndRefreshFieldValues(SharePointBaseListItem item)
    {
      var fullItem = (SharePointBaseListItem)await ReadItem(item.Id).ConfigureAwait(false);

      item.SourceItem = fullItem.SourceItem;
      item.ItemLocationInformation = fullItem.ItemLocationInformation;

      foreach (var value in item.FieldValues.Values)
      {
        if (value is ISharePointFieldValue sharePointValue)
          sharePointValue.ReadValuesFromItem();
      }
    }

    internal Task<IHandlerItem> CreateContainerItemByLocationInformationById(int id)
    {
      // An empty URL with a positive id makes the shared method filter by ID.
      return CreateContainerItemByLocationInformationByUrlOrId(string.Empty, id);
    }

    internal Task<IHandlerItem> CreateContainerItemByLocationInformationByUrl([CanBeNull] string url)
    {
      return CreateContainerItemByLocationInformationByUrlOrId(url);
    }

    /// <summary>
    /// A positive id selects an ID filter; any other id, including the default -1, filters on
    /// FileRef with the URL's local path, wrapped in CDATA so characters such as &amp; do not break
    /// the query XML. Unlike ReadItem, a missing row returns null rather than throwing.
    /// </summary>
    private async Task<IHandlerItem> CreateContainerItemByLocationInformationByUrlOrId([CanBeNull] string url, int id = -1)
    {
      var query =
        new LocationDataQuery(
          id > 0
            ? new FieldFilterCriteria(BuiltInFields.IdField.Create(), FilterOperator.IsEqualTo, id)
            : new FieldFilterCriteria(BuiltInFields.FileRefField.Create(), FilterOperator.IsEqualTo,
              new XCData(url.GetLocalPath())))
        {
          Options = new QueryOptions
          {
            ViewScope = "RecursiveAll",
            RowLimit = 1
          }
        };

      var dataPageTask = QueryPagedListItems(query, ListLocationInformation);
      var fieldsTask = SchemaProvider.ListSchemaProvider.GetFields(ListLocationInformation);

      var page = await dataPageTask.ConfigureAwait(false);
      await fieldsTask.ConfigureAwait(false);

      var item = page?.Items?.FirstOrDefault();

      return item;
    }

    /// <summary>
    /// The item is sent to the recycle bin by list URL and id; items that are not SharePoint list
    /// items raise NotSupportedException.
    /// </summary>
    public async Task Delete(IHandlerItem item)
    {
      if (item is SharePointBaseListItem sharePointItem)
      {
        await HttpClientProvider.GetOrCreateItemInformationProvidersForAzureContextProvider()
          .RecycleItemAsync(ListLocationInformation.LocationUrl, sharePointItem.Id);
        return;
      }

      throw new NotSupportedException($"Unable to remove item of type {item.GetType()}");
    }

    public Task<IPagedResult> QueryPaged(IQuery query, IScope scope = null)
    {
      // When the scope is not a container with SharePoint location information, the whole list is
      // queried.
      var location = (scope as IContainerLocation)?.LocationInformation as SharePointLocationInformation
        ?? ListLocationInformation;
      // The cast throws InvalidCastException for any other IQuery type; a null query passes
      // through and becomes an empty query.
      return QueryPagedListItems((LocationDataQuery)query, location);
    }

    public Task<IPagedResult> ReadAll(
      IContainerLocation parentContainer = null,
      int pageSize = 30)
    {
      // The query carries only the page size, 30 unless the caller gives another.
      var query = EmptyPageSizeQuery.Create(pageSize);

      var location =
        (parentContainer?.LocationInformation as SharePointLocationInformation)
        ?? ListLocationInformation;
      return QueryPagedListItems(query, location);
    }

    internal async Task SaveItemAsync([NotNull] SharePointBaseListItem item)
    {
      if (item == null)
        throw new ArgumentNullException(nameof(item));

      // This also throws RequiredFieldHasNoValueException when a writable required field has a
      // null value.
      var values = GetModifiedFieldValues(item);

      // With no changed values the method returns without any request and without re-reading the
      // item.
      if (values.Count == 0)
      {
        Logger.Log($"Skipped saving item {item.Id}. No changes");
        return;
      }

      var itemOperationProvider = HttpClientProvider.GetOrCreateItemInformationProvidersForAzureContextProvider();

      // A positive id means the item already exists on the server; otherwise it is created in its
      // location's folder.
      if (item.Id > 0)
      {
        // Whether the update overwrites the version is decided from the item, the changed values
        // and the list options.
        var shouldOverwriteVersion = ShouldOverwriteVersionValidation.Validate(item, values, SharePointDataSource.SharePointDataSourceOptions.List);

        var result = await itemOperationProvider
          .UpdateItemAsync(ListLocationInformation.ListUrl, item.Id, values, shouldOverwriteVersion, Logger)
          .ConfigureAwait(false);

        if (!result.Success)
        {
          // A failed update either throws or is only logged, as the validation decides; after a
          // logged failure the item is still re-read below.
          if (UpdatedItemExceptionValidation.ShouldThrowError(result, values))
          {
            throw new Cytefen.LocationData.Abstraction.Exceptions.SaveHandlerItemException(item, result.ErrorMessage, result.Exception);
          }
          else
          {
            Logger?.Log($"Error saving item {item.Id}. {result.ErrorMessage}");
          }
        }
      }
      else
      {
        var result = await itemOperationProvider
          .CreateNewItemAsync(item.ItemLocationInformation.FolderUrl, values, Logger)
          .ConfigureAwait(false);

        if (!result.Success)
          throw new Cytefen.LocationData.Abstraction.Exceptions.SaveHandlerItemException(item, result.ErrorMessage, result.Exception);

        // The new id must be set before the re-read, because the item is read back by its Id.
        item.Id = result.Id;
      }

      await ReadCompleteItemAndRefreshFieldValues(item).ConfigureAwait(false);
    }

    /// <summary>
    /// The FileLeafRef value becomes the folder name and is left out of the other values; for
    /// example parent folder "/sites/a/Docs" and name "Reports" give "/sites/a/Docs/Reports". On
    /// success the returned id is stored and the folder item is re-read; on failure
    /// SaveHandlerItemException is thrown.
    /// </summary>
    protected async Task SaveFolderItem(SharePointBaseListItem folderItem)
    {
      var values = GetModifiedFieldValues(folderItem);

      var folderName = values.FirstOrDefault(f => f.Key == "FileLeafRef").Value as string;
      var otherValues = values.Where(f => f.Key != "FileLeafRef").ToDictionary(k => k.Key, v => v.Value);

      var actualUrl = folderItem.ItemLocationInformation.FolderUrl.GetLocalPath();
      var folderInformationProvider = HttpClientProvider.GetOrCreateFolderInformationProviderForAzureContextProvider();

      var url = $"{actualUrl}/{folderName}";
      var (_, folderItemInformation, folderResult) =
        await folderInformationProvider.CreateFolderAsync(url, otherValues, Logger)
          .ConfigureAwait(false);

      if (folderResult.Success)
      {
        folderItem.Id = folderItemInformation.Id;
        await ReadCompleteItemAndRefreshFieldValues(folderItem)
          .ConfigureAwait(false);
      }

      if (!folderResult.Success)
        throw new Cytefen.LocationData.Abstraction.Exceptions.SaveHandlerItemException(folderItem, folderResult.ErrorMessage, folderResult.Exception);
    }

    /// <summary>
    /// Only SharePoint field values are considered; read-only fields are skipped unless listed
    /// above, and changed values are keyed by field internal name. The required check runs for
    /// every writable field, changed or not, so a required field whose value is null throws unless
    /// allowRequiredFieldValuesToBeEmpty is true.
    /// </summary>
    [NotNull]
    protected Dictionary<string, object> GetModifiedFieldValues([NotNull] SharePointBaseListItem item,
      bool allowRequiredFieldValuesToBeEmpty = false)
    {
      if (item == null)
        throw new ArgumentNullException(nameof(item));

      var result = new Dictionary<string, object>();
      foreach (var value in item.FieldValues.Values)
      {
        if (!(value is ISharePointFieldValue sharePointValue))
          continue;
        var field = sharePointValue.Field;

        if (field.ReadOnly && !InternalNamesOfFieldsWhereReadOnlyShouldBeIgnored.Contains(field.InternalName))
          continue;
        var (modified, newValue) = sharePointValue.GetSharePointWritableValue();

        if (modified)
          result.Add(field.InternalName, newValue);

        if (field.Required && newValue == null && !allowRequiredFieldValuesToBeEmpty)
          throw new RequiredFieldHasNoValueException(field.InternalName);
      }

      return result;
    }

    /// <summary>
    /// Copies the site, web, list and folder URLs from the parent container, or from the list
    /// itself when the parent has no SharePoint location, and passes an empty string and -1 for the
    /// remaining values.
    /// </summary>
    protected SharePointLocationInformation CreateNewItemLocationInformation(SharePointLocationType type,
      IContainerLocation parent = null)
    {
      var parentLocationInformation =
        (parent?.LocationInformation as SharePointLocationInformation)
        ?? ListLocationInformation;

      return new SharePointLocationInformation(
        type,
        "",
        parentLocationInformation.SiteUrl,
        parentLocationInformation.WebUrl,
        parentLocationInformation.ListUrl,
        parentLocationInformation.FolderUrl, -1);
    }

    /// <summary>
    /// Returns the file's full content as a byte array through the file operation provider.
    /// </summary>
    internal Task<byte[]> DownloadFileInternal(FileInformation fileInformation)
    {
      return HttpClientProvider.GetOrCreateFileOperationProviderForClientProvider().DownloadFileAsync(
        fileInformation,
        Logger);
    }

    /// <summary>
    /// The location argument is not consulted; fields always come from the list schema.
    /// </summary>
    public Task<IReadOnlyDictionary<string, IField>> GetLocationFields(IContainerLocation location)
    {
      return SchemaProvider.ListSchemaProvider.GetFields(ListLocationInformation);
    }

    /// <summary>
    /// As with fields, views are taken from the list, filtered only by viewType.
    /// </summary>
    public Task<IReadOnlyList<IView>> GetLocationViews(IContainerLocation location, string viewType = "")
    {
      return SchemaProvider.ListSchemaProvider.GetViews(ListLocationInformation, viewType);
    }

    public SharePointSiteHandler SiteHandler { get; }

    /// <summary>
    /// A new serializer is created on every access.
    /// </summary>
    public ISerializer LocationInformationSerializer => new SharePointLocationInformationSerializer();

    public abstract IReadOnlyList<Type> SupportedFunctions { get; }

    public IContainerLocation RootFolder { get; }
  }
}
