/*
 * Data holder describing one column of a list schema, with its names, type and UI flags. Flags
 * such as ReadOnly are kept as strings, not bools, so callers must compare text.
 */
using System;
using System.Collections.Generic;

namespace Cytefen.Restful.Shenanigans.JsonObjectStructures
{
    public class ListSchemaField
    {
        public string Name { get; set; }
        public string FieldType { get; set; }
        public string RealFieldName { get; set; }
        public string DisplayName { get; set; }
        public string ID { get; set; }
        public string StaticName { get; set; }
        public string ReadOnly { get; set; }
        public string ClassInfo { get; set; }
        public string role { get; set; } // Not camel case, reflect notation from SharePoint
        public string ariaLabel { get; set; } // Not camel case, reflect notation from SharePoint
        public string FromBaseType { get; set; }
        public string Type { get; set; }
        public string AllowGridEditing { get; set; }
        public string ClientSideComponentId { get; set; }
        public string PinnedToFiltersPane { get; set; }
        public string ShowInFiltersPane { get; set; }
        /// <summary>
        /// Stays null after deserialization when the field's JSON has no Choices array.
        /// </summary>
        public List<string> Choices { get; set; }
    }
}
