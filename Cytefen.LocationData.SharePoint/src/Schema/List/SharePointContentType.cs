/*
 * Presents a content type as an "Edit" view: title and id come straight from the wrapped content
 * type, and the field list is built on demand. On the first read of Fields, every content-type
 * field is wrapped as a SharePointListField and passed through FilterViewFields, and the result is
 * cached in _fields. Filtering runs in three stages: visibility, then hide lists carried by
 * CytefenLookup fields, then names from the data source's HiddenEditFields option.
 */
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Schema.List.CytefenAutoComplete;
using Cytefen.LocationData.SharePoint.Tools;
using Cytefen.Restful.Shenanigans.Information.Extended.List;
using Cytefen.Restful.Shenanigans.Information.Field;
using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.SharePoint.LocationInfo;

namespace Cytefen.LocationData.SharePoint.Schema.List
{
    internal class SharePointContentType : IView
    {
        private readonly ContentTypeInformationExtended _contentType;
        private readonly SharePointDataSource _sharePointDataSource;
        private readonly SharePointLocationInformation _sharePointLocationInformation;
        /// <summary>
        /// Null until Fields is first read; after that the same filtered list is returned, so
        /// wrapping and filtering run once per instance.
        /// </summary>
        private List<SharePointListField> _fields;

        public SharePointContentType(ContentTypeInformationExtended contentType, bool isDefault, SharePointLocationInformation sharePointLocationInformation, SharePointDataSource sharePointDataSource)
        {            
            _contentType = contentType;
            _sharePointDataSource = sharePointDataSource;
            _sharePointLocationInformation = sharePointLocationInformation;

            IsDefaultView = isDefault;
        }
        public string Title => _contentType.Name;
        public string InternalName { get; }
        public IDictionary<string, object> Properties { get; set; }
        public object Id => _contentType.Id;

        public IReadOnlyList<IField> Fields
        {            
            get
            {
                // Options read during filtering are applied only at this first read; later changes
                // to them do not reach an already built list.
                if (_fields == null)
                {
                    var contentTypeFields = _contentType.Fields.Select(f => new SharePointListField(f, _sharePointLocationInformation, _sharePointDataSource)).ToList();
                                        

                    _fields = FilterViewFields(contentTypeFields);
                }                

                return _fields;
            }
        }

        /// <summary>
        /// Each hide name removes at most the first field whose internal name matches ignoring
        /// case, and a name with no match is skipped, so if two fields share a name only one is
        /// dropped per entry.
        /// </summary>
        private List<SharePointListField> FilterViewFields(List<SharePointListField> fields)
        {
            // The visibility filter runs first, so the hide rules below only act on fields that
            // are already shown and visible, and hidden lookup fields contribute no hide lists.
            var filteredFields = fields.Where(f => !f.Hidden && f.ShowInNewForm).ToList();
            // CytefenLookup fields can name other fields to hide; those are removed from the edit
            // view, matched case-insensitively by internal name.
            var cytefenAutoCompleteFields = filteredFields.Where(f => f.TypeAsString == "CytefenLookup").ToList();
            // The loop walks a separate list built by ToList, so removing entries from
            // filteredFields inside it does not disturb the enumeration, even when a lookup field
            // hides another lookup field.
            foreach (var cytefenField in cytefenAutoCompleteFields)
            {
                if (cytefenField.CytefenAutoCompleteSettings?.HideFields != null)
                {
                    foreach(var hideField in cytefenField.CytefenAutoCompleteSettings.HideFields)
                    {
                        var field = filteredFields.FirstOrDefault(f => f.InternalName.Equals(hideField.Name, StringComparison.CurrentCultureIgnoreCase));
                        if (field != null)
                        {
                            filteredFields.Remove(field);
                        }
                    }
                }
            }

            // Configured names are applied after the lookup hide lists; for example, an entry
            // "title" removes a remaining field with internal name "Title".
            foreach (var fieldName in _sharePointDataSource.SharePointDataSourceOptions.List.Schema.HiddenEditFields)
            {
                var field =
                    filteredFields.FirstOrDefault(f => f.InternalName.Equals(fieldName,
                        StringComparison.CurrentCultureIgnoreCase));

                if (field != null)
                {
                    filteredFields.Remove(field);
                }
            }

            return filteredFields;
        }

        public string ViewType => "Edit";
        public bool IsDefaultView { get; }

        public string ViewScope { get; }
        public int RowLimit { get; }
    }
}
