namespace Cytefen.LocationData.SharePoint.Schema.Search
{
    using System.Collections.Generic;

    /// <summary>
    /// One localized value for a single culture, keyed by culture name.
    /// </summary>
    public class CultureValue
    {
        #region Public Properties
        /// <summary>
        ///     The name of the culture the value belongs to.
        /// </summary>
        public string CultureName { get; set; }

        /// <summary>
        ///     The value that is applied to the field in a given culture.
        /// </summary>
        public string Value { get; set; }
        #endregion
    }

    /// <summary>
    /// Mutable description of a search field. It mirrors the flags that SharePointSearchField reads
    /// from XML, and TitleList carries per-culture titles alongside the plain Title.
    /// </summary>
    public class CustomSearchField
    {
        #region Public Properties
        public string InternalName { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// This holds one entry per culture. Nothing here enforces that culture names are unique.
        /// </summary>
        public IReadOnlyList<CultureValue> TitleList { get; set; }

        public string TypeAsString { get; set; }

        /// <summary>Retrievable</summary>
        public bool Retrievable { get; set; }

        /// <summary>Sortable</summary>
        public bool Sortable { get; set; }

        /// <summary>Searchable</summary>
        public bool Queryable { get; set; }
        #endregion
    }
}
