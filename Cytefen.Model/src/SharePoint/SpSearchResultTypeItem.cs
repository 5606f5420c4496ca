/*
 * Declares a search result type that adds nothing to its base item.
 */
namespace Cytefen.Model.SharePoint
{
  public class SpSearchResultTypeItem : SpBaseItem
  {

  }
}
