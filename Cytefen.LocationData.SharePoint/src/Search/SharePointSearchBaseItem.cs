/*
 * Represents one search hit as an ISearchItem, pairing the search handler and location with the
 * raw result row and a lazily built field value map. FieldValueFactory creates each value with
 * this item as its source, and the map is keyed by field InternalName.
 */
using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Search.FieldValues;

namespace Cytefen.LocationData.SharePoint.Search
{
    public class SharePointSearchBaseItem : ISearchItem
    {
        protected readonly SharePointSearchHandler SearchHandler;
        public readonly SharePointLocationInformation SearchLocationInformation;
        
        public SharePointSearchBaseItem(SharePointSearchHandler searchHandler, SharePointLocationInformation searchLocationInformation)
        {
            SearchHandler = searchHandler;
            SearchLocationInformation = searchLocationInformation;
        }

        /// <summary>
        /// The raw row for this hit; the constructor does not take it, so it is set afterwards.
        /// </summary>
        internal SearchResultRow SourceItem { get; set; }

        private Dictionary<string, IFieldValue> _fieldValues;

        /// <summary>
        /// Builds the map only on the first call; later calls change nothing, even when they pass a
        /// different field set.
        /// </summary>
        internal void CreateFieldValueCollection(IReadOnlyDictionary<string, IField> fields)
        {
            if (_fieldValues == null)
            {
                _fieldValues = new Dictionary<string, IFieldValue>();

                foreach (var field in fields.Values)
                {
                    var fieldValue = FieldValueFactory.CreateFieldValue(field, this);
                    // Dictionary.Add throws if two fields share an InternalName.
                    _fieldValues.Add(field.InternalName, fieldValue);
                }
            }
        }
        /// <summary>
        /// Null until CreateFieldValueCollection has run.
        /// </summary>
        public IReadOnlyDictionary<string, IFieldValue> FieldValues => _fieldValues;

        public ILocationInformation LocationInformation => SearchLocationInformation;
    }
}
