/*
 * Supplies the fixed schema of a SharePoint web. It returns three fields keyed by internal name,
 * and one display view per request that carries the site URL as its Id.
 */
using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.Abstraction.Schema;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Schema.Web.Fields;
using Cytefen.LocationData.SharePoint.Schema.Web.WebViews;

namespace Cytefen.LocationData.SharePoint.Schema.Web
{
    internal class SharePointWebSchemaProvider
    {
        private static readonly IReadOnlyList<IField> WebFields = new IField[]
        {
            new DocIconField(), new TitleField(), new DescriptionField()
        };
        
        private static readonly IReadOnlyList<IView> Views = new IView[]
        {
            new DisplayView()
        };

        public static IReadOnlyDictionary<string, IField> GetFields()
        {
            // ToDictionary throws if two fields share an InternalName or if one is null. The
            // fields in WebFields must therefore keep distinct, non-null internal names.
            return WebFields.ToDictionary(f => f.InternalName, v => v);
        }

        public static IReadOnlyList<IView> GetViews(SharePointLocationInformation listLocationInformation, string type)
        {
            // A new view is built on every call because its Id carries the caller's URL. A shared
            // instance would hand one site's URL to another caller.
            DisplayView webView = new DisplayView
            {
                Id = listLocationInformation.LocationUrl        //SharePoint web doesn't have the concept of a view. We use this property to smuggle through the URL of the site
            };
            
            return new DisplayView[] { webView };
        }
    }
}
