/*
 * Holds one value of a search refiner, copying count, name, token and value from a RefinerValue
 * result and linking back to its owning entry; subclasses run this constructor first and then
 * replace Title.
 */
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.Restful.Shenanigans.Information.Search.Result;

namespace Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues
{
    internal class BaseSearchRefinerValue : IRefinerValue
    {
        /// <summary>
        /// Leaves every property at its default, to be filled later through the internal setters.
        /// </summary>
        public BaseSearchRefinerValue()
        {
        }

        public BaseSearchRefinerValue(SearchRefinerEntry searchRefinerEntry, RefinerValue value)
        {
            RefinerEntry = searchRefinerEntry;
            Count = value.RefinementCount;
            Title = value.RefinementName;
            Token = value.RefinementToken;
            Value = value.RefinementValue;
        }

        public IRefinerEntry RefinerEntry { get; internal set; }
        public int Count { get; internal set; }
        public string Title { get; internal set; }
        public string Token { get; internal set; }
        public string Value { get; internal set; }
    }
}
