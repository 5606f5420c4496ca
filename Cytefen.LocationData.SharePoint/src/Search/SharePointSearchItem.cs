/*
 * Concrete SharePoint search item with no members of its own, offered as ISearchItem and
 * IFieldValuesItem over state inherited from SharePointSearchBaseItem.
 */
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.SharePoint.LocationInfo;

namespace Cytefen.LocationData.SharePoint.Search
{
    internal class SharePointSearchItem : SharePointSearchBaseItem, ISearchItem, IFieldValuesItem
    {
        /// <summary>
        /// Both arguments go unchanged to the base constructor.
        /// </summary>
        public SharePointSearchItem(SharePointSearchHandler searchHandler, SharePointLocationInformation searchLocationInformation) : base(searchHandler, searchLocationInformation)
        {
        }
    }
}
