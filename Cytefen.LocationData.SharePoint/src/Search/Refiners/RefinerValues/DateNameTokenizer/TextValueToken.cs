/*
 * Token for any word that did not parse as a date.
 */
namespace Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues.DateNameTokenizer
{
    internal class TextValueToken : BaseToken { }
}
