namespace Cytefen.Restful.Shenanigans.Information.Query
{
    /// <summary>
    /// OData query options of SharePoint REST requests.
    /// </summary>
    public static class RestFilterNames
    {
        public const string Skip = "$skip";
        public const string Take = "$top";
    }
}
