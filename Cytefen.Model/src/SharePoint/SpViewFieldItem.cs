/*
 * Declares a view field as a field item with nothing added.
 */
namespace Cytefen.Model.SharePoint
{
  public class SpViewFieldItem : SpFieldItem
  {
  }
}
