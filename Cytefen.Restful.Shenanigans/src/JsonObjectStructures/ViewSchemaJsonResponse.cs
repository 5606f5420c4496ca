/*
 * Holds a view's settings as plain properties with no serialization attributes, so binding relies
 * on property names alone.
 */
namespace Cytefen.Restful.Shenanigans.JsonObjectStructures
{
    public class ViewSchemaJsonResponse
    {
        public bool DefaultView { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// The view definition stays a raw XML string; callers must parse it.
        /// </summary>
        public string ListViewXml { get; set; }
        public bool Paged { get; set; }
        public int RowLimit { get; set; }
        public string ServerRelativeUrl { get; set; }
        public bool TabularView { get; set; }
        public string Title { get; set; }
        public string ViewType { get; set; }
    }
}
