/*
 * Replaces the title of a content class refiner value with its localized form.
 */
using Cytefen.LocationData.SharePoint.Localization;
using Cytefen.Restful.Shenanigans.Information.Search.Result;

namespace Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues
{
    internal class ContentClassSearchRefinerValue : BaseSearchRefinerValue
    {
        public ContentClassSearchRefinerValue(SearchRefinerEntry entry, RefinerValue value) : base(entry, value)
        {
            // A null or blank name keeps the title copied by the base constructor, which is that
            // same name.
            if (!string.IsNullOrWhiteSpace(value.RefinementName)) Title = Localize.GetValue(value.RefinementName);
        }
    }
}
