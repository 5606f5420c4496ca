/*
 * Fixed default view titled "Display" that shows the title and description fields. Id,
 * InternalName, ViewType and ViewScope stay null and RowLimit stays 0, because nothing assigns
 * them.
 */
using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Schema.Web.Fields;

namespace Cytefen.LocationData.SharePoint.Schema.Web.ListViews
{
    internal class DisplayView : IView
    {
        public object Id { get; }
        public string InternalName { get; }
        public string Title { get; } = "Display";
        /// <summary>
        /// Each instance builds its own field array.
        /// </summary>
        public IReadOnlyList<IField> Fields { get; } = new IField[] {new TitleField(), new DescriptionField(), };
        public bool IsDefaultView { get; } = true;
        public string ViewType { get; }
        public string ViewScope { get; }
        public int RowLimit { get; }
    }
}
