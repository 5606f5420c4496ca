/*
 * Holds the fixed fields of a list root folder (document icon, title and description) and its two
 * views (display and edit). The arrays are built once, when the class is first used. Both methods
 * return those same instances on every call, so all callers share the field and view objects.
 */
using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Schema.Web.Fields;
using Cytefen.LocationData.SharePoint.Schema.Web.ListViews;

namespace Cytefen.LocationData.SharePoint.Schema.Web
{
    internal class SharePointListRootFolderSchemaProvider
    {
        public static IEnumerable<IField> GetFields()
        {
            return ListFields;
        }

        public static IEnumerable<IView> GetViews()
        {
            return Views;
        }

        private static readonly IEnumerable<IField> ListFields = new IField[]
        {
            new DocIconField(), new TitleField(), new DescriptionField()
        };

        private static readonly IEnumerable<IView> Views = new IView[]
        {
            new DisplayView(), new EditView()
        };
    }
}
