/*
 * Chooses the refiner value class for a search refiner entry. The contentclass field gets its own
 * class whatever its type string. Boolean and DateTime fields get typed values, and any other
 * field gets the base refiner value.
 */
using Cytefen.Restful.Shenanigans.Information.Search.Result;

namespace Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues
{
    internal class RefinerValueFactory
    {
        public static BaseSearchRefinerValue CreateRefinerValue(SearchRefinerEntry entry, RefinerValue value)
        {
	        // This check runs before the type switch so the field name overrides the field type.
	        // The comparison is exact and case-sensitive.
	        if (entry.Field.InternalName == "contentclass")
		    {
				return new ContentClassSearchRefinerValue(entry, value);
		    }
	        switch (entry.Field.TypeAsString)
            {
                case "Boolean":
                    return new BooleanRefinerValue(entry, value);
                case "DateTime":
                    return new DateSearchRefinerValue(entry, value);
                default:
                    return new BaseSearchRefinerValue(entry, value);
            }
        }
    }
}
