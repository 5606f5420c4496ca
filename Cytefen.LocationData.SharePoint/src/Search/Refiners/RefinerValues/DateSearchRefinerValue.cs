/*
 * Rewrites the title of a date refiner value through DateNameConverter.
 */
using Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues.DateNameTokenizer;
using Cytefen.Restful.Shenanigans.Information.Search.Result;

namespace Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues
{
    internal class DateSearchRefinerValue : BaseSearchRefinerValue
    {
        public DateSearchRefinerValue(SearchRefinerEntry entry, RefinerValue value) : base(entry, value)
        {
            // A null or whitespace name skips conversion and keeps the base title, which already
            // equals RefinementName.
            if (!string.IsNullOrWhiteSpace(value.RefinementName))
                Title = DateNameConverter.Convert(value.RefinementName);
        }
    }
}
