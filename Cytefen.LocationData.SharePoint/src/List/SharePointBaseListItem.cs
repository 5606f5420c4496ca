/*
 * Holds the state of one list item for the SharePoint handler: its handler, its location
 * information, the raw row it was read from, its id and a dictionary of field values built once
 * from the list fields. The field values read their content from the item when they are created,
 * and the handler later re-reads them after saves. A cache keyed by id lets repeated requests for
 * the complete item share a single read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.Cache.Implementations;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Abstraction;
using Cytefen.LocationData.SharePoint.List.FieldValues;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.Restful.Shenanigans.Information.Item;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.List
{
  internal abstract class SharePointBaseListItem : IHandlerItem, IFieldValuesItem, IContainerLocationItem
  {
    /// <summary>
    /// Stores the running read task per id, so calls for the same id on this item share one
    /// request; the very long lifetime means a finished read is reused rather than repeated.
    /// </summary>
    [NotNull]
    private readonly CacheSyncWithExpiryConcurrentImplementation<int, Task>
      _requestCompleteItemCache = new CacheSyncWithExpiryConcurrentImplementation<int, Task>();

    private readonly TimeSpan _requestCompleteItemCacheTimeToLive =
      TimeSpan.FromDays(1000);

    protected Dictionary<string, IFieldValue> FieldValuesInternal;

    protected SharePointBaseListItem([NotNull] SharePointBaseListHandler handler,
      [NotNull] SharePointLocationInformation itemLocationInformation)
    {
      MyHandler = handler ?? throw new ArgumentNullException(nameof(handler));
      ItemLocationInformation = itemLocationInformation ?? throw new ArgumentNullException(nameof(itemLocationInformation));
      Id = itemLocationInformation.Id;
    }

    [NotNull]
    public SharePointBaseListHandler MyHandler { get; }
    
    public IHandler Handler => MyHandler;

    public ILocationInformation LocationInformation => ItemLocationInformation;

    public SharePointLocationInformation ItemLocationInformation { get; set; }
    internal ItemInformationWithMetadata SourceItem { get; set; }

    public IReadOnlyDictionary<string, IFieldValue> FieldValues => FieldValuesInternal;

    public int Id { get; set; }
    internal bool IsCompleteItemRead { get; set; }

    internal Task ReadCompleteItemAndUpdateSourceItemCachedAsync()
    {
      // The cache key is the id at the time of the call.
      var idToRefresh = Id;
      return _requestCompleteItemCache.GetCreateUpdate(idToRefresh, async () =>
      {
        var fullItem = (SharePointBaseListItem)await MyHandler.ReadItem(Id).ConfigureAwait(false);

        // Only the source item is replaced here; location information and field values are left as
        // they were.
        SourceItem = fullItem.SourceItem;
        IsCompleteItemRead = true;
      }, _requestCompleteItemCacheTimeToLive);
    }

    /// <summary>
    /// Builds the dictionary only on the first call; later calls do nothing, even with a different
    /// field list. Each field must be an ISharePointField or the cast throws; fields with no
    /// created value or a blank internal name are skipped, and a duplicate internal name makes Add
    /// throw.
    /// </summary>
    internal virtual void CreateFieldValueCollection([NotNull] IReadOnlyList<IField> fields)
    {
      if (fields == null)
        throw new ArgumentNullException(nameof(fields));
      if (FieldValuesInternal == null)
      {
        FieldValuesInternal = new Dictionary<string, IFieldValue>();

        foreach (var field in fields)
        {
          var value = FieldValueFactory.CreateFieldValue((ISharePointField)field, this);

          if (value != null && !string.IsNullOrWhiteSpace(field.InternalName))
          {
            value.ReadValuesFromItem();
            FieldValuesInternal.Add(field.InternalName, value);
          }
        }
      }
    }
  }
}
