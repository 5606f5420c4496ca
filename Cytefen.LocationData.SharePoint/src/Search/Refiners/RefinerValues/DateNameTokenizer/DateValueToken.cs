/*
 * Token for a word recognised as a date, holding its short date string.
 */
namespace Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues.DateNameTokenizer
{
    internal class DateValueToken : BaseToken { }
}
