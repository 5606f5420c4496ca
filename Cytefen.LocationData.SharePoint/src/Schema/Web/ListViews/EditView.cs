/*
 * Fixed view titled "Edit" with the title and description fields. Unlike the display view,
 * IsDefaultView stays false. Its other properties stay null or 0.
 */
using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Schema.Web.Fields;

namespace Cytefen.LocationData.SharePoint.Schema.Web.ListViews
{
    internal class EditView : IView
    {
        public object Id { get; }
        public string InternalName { get; }
        public string Title { get; } = "Edit";
        public IReadOnlyList<IField> Fields { get; } = new IField[] {new TitleField(), new DescriptionField(), };
        public string ViewType { get; }
        public bool IsDefaultView { get; }
        public string ViewScope { get; }
        public int RowLimit { get; }
    }
}
