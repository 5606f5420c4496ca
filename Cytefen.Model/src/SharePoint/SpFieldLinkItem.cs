/*
 * Adds nothing to SpFieldItem, so a field link has the same members and XML mapping.
 */
namespace Cytefen.Model.SharePoint
{
    public class SpFieldLinkItem : SpFieldItem
    {
    }
}
