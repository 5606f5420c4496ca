/*
 * Data holder for the schema block of a list render response: view and page settings, user rights,
 * and the list's field definitions. Most values are kept as strings. Only LCID, ItemCount and
 * SelectedID are typed as integers, so a JSON value for one of those that can't convert to a
 * number makes deserialization throw.
 */
using System.Collections.Generic;

namespace Cytefen.Restful.Shenanigans.JsonObjectStructures
{
    public class ListSchemaJsonResponse
    {
        public int LCID { get; set; }
        public string Userid { get; set; }
        public string PagePath { get; set; }
        public string ShowWebPart { get; set; }
        public string View { get; set; }
        public string RootFolderParam { get; set; }
        public string FieldSortParam { get; set; }
        public string HttpVDir { get; set; }
        public string IsDocLib { get; set; }
        public string UIVersion { get; set; }
        public string NoListItem { get; set; }
        public string NoListItemHowTo { get; set; }
        public string DefaultItemOpen { get; set; }
        public string ForceCheckout { get; set; }
        public string Direction { get; set; }
        public string TabularView { get; set; }
        public int ItemCount { get; set; }
        public string EffectivePresenceEnabled { get; set; }
        public string PresenceAlt { get; set; }
        public string UserDispUrl { get; set; }
        public int SelectedID { get; set; }
        public string ListRight_AddListItems { get; set; }
        public string FolderRight_AddListItems { get; set; }
        public string InplaceSearchEnabled { get; set; }
        public string RenderViewSelectorPivotMenuAsync { get; set; }
        public string ViewSelector_ViewParameters { get; set; }
        public string RootFolder { get; set; }
        public string RenderSaveAsNewViewButton { get; set; }
        public string Toolbar { get; set; }
        /// <summary>
        /// Holds the column definitions. The property keeps the singular name Field so that default
        /// name matching binds the JSON array to it.
        /// </summary>
        public List<ListSchemaField> Field { get; set; }
    }
}
