/*
 * Default display view for a web, with the document icon, title and description fields and a row
 * limit of 30. Id has an internal setter so the web schema provider can fill it per site.
 * InternalName, ViewType and ViewScope stay null.
 */
using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Schema.Web.Fields;

namespace Cytefen.LocationData.SharePoint.Schema.Web.WebViews
{
    internal class DisplayView : IView
    {
        public object Id { get; internal set; }
        public string InternalName { get; }
        public string Title { get; } = "Display";
        public IReadOnlyList<IField> Fields { get; } = new IField[] {new DocIconField(), new TitleField(), new DescriptionField(), };
        public bool IsDefaultView { get; } = true;
        public string ViewType { get; }
        public string ViewScope { get; }
        public int RowLimit { get; } = 30;
    }
}
