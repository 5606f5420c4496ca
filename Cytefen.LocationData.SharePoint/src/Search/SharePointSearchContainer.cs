/*
 * Acts as the search container for a SharePoint location; it adds no members of its own and passes
 * the handler and location information unchanged to the base item.
 */
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Cytefen.LocationData.SharePoint.Search
{
  public class SharePointSearchContainer : SharePointSearchBaseItem, ISearchContainer
  {
    #region Ctor

    public SharePointSearchContainer(SharePointSearchHandler searchHandler, SharePointLocationInformation searchLocationInformation) : base(searchHandler, searchLocationInformation)
    {
    }

    #endregion Ctor
  }
}
