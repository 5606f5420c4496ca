/*
 * Shows a boolean refiner value as a localized Yes or No instead of its raw text.
 */
using Cytefen.LocationData.SharePoint.Localization;
using Cytefen.Restful.Shenanigans.Information.Search.Result;

namespace Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues
{
    internal class BooleanRefinerValue : BaseSearchRefinerValue
    {
        private const string True = "true";
        private const string Yes = "Yes";
        private const string No = "No";

        public BooleanRefinerValue(SearchRefinerEntry entry, RefinerValue value) : base(entry, value)
        {
            // Only the exact, case-sensitive string "true" counts as true; "True", null or any
            // other value gives No.
            var booleanValue = value.RefinementValue == True;
            Title = Localize.GetValue(booleanValue ? Yes : No);
        }
    }
}
