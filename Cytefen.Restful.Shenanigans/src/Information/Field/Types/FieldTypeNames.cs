namespace Cytefen.Restful.Shenanigans.Information.Field.Types
{
    /// <summary>
    /// SharePoint field type names, as in a field's TypeAsString.
    /// </summary>
    public static class FieldTypeNames
    {
        public const string Lookup = "Lookup";
        public const string LookupMulti = "LookupMulti";
        public const string User = "User";
        public const string UserMulti = "UserMulti";
        public const string DateTime = "DateTime";
    }
}
