/*
 * String constants for field type names, to compare with IField.TypeAsString or
 * IRefinerEntry.TypeAsString. Comparisons must use the string values, because some differ from
 * their member names.
 */
namespace Cytefen.LocationData.Abstraction.Schema
{
    public static class FieldTypes
    {
        public const string Lookup = "Lookup";
        public const string LookupMulti = "LookupMulti";
        public const string User = "User";
        public const string UserMulti = "UserMulti";
        public const string DateTime = "DateTime";
        public const string CytefenLookup = "CytefenLookup";
        public const string Choice = "Choice";
        public const string MultiChoice = "MultiChoice";
        public const string Number = "Number";
        public const string Integer = "Integer";
        public const string Decimal = "Decimal";
        public const string Double = "Double";
        public const string Note = "Note";
        public const string Boolean = "Boolean";
        /// <summary>
        /// The value is upper case "URL", so a case-sensitive comparison with "Url" does not match.
        /// </summary>
        public const string Url = "URL";
        /// <summary>
        /// The value is "File", not the member name.
        /// </summary>
        public const string FileOrFolderName = "File";
        /// <summary>
        /// The value is "DocIcon", not "Icon".
        /// </summary>
        public const string Icon = "DocIcon";
        public const string Counter = "Counter";
        public const string Text = "Text";
        public const string FileContent = "FileContent";
        public const string DocLink = "DocLink";
        public const string TaxonomyFieldTypeMulti = "TaxonomyFieldTypeMulti";
        public const string TaxonomyFieldType = "TaxonomyFieldType";
        public const string Computed = "Computed";
        public const string Calculated = "Calculated";
    }
}
