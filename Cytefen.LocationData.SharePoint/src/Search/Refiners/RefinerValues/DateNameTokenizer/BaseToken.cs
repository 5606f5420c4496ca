/*
 * Base of the date-name tokens, holding each token's text.
 */
namespace Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues.DateNameTokenizer
{
    internal class BaseToken
    {
        public string Value { get; set; }
    }
}
