/*
 * Data holder for the row block of a list render response: paging bounds and links, folder
 * settings, and the rows themselves.
 */
using System.Collections.Generic;

namespace Cytefen.Restful.Shenanigans.JsonObjectStructures
{
    public class ListDataJsonResponse
    {
        public int FirstRow { get; set; }
        public int LastRow { get; set; }
        public string FolderPermissions { get; set; }
        public int RowLimit { get; set; }
        public string FilterLink { get; set; }
        public string ForceNoHierarchy { get; set; }
        public string HierarchyHasIndention { get; set; }
        public string CurrentFolderSpItemUrl { get; set; }
        /// <summary>
        /// Each row maps a field name to its raw value, so any set of columns can be held without a
        /// fixed row type.
        /// </summary>
        public IReadOnlyCollection<Dictionary<string, object>> Row { get; set; }
        public string NextHref { get; set; }
        public string PrevHref { get; set; }
    }
}
