/*
 * Wraps a single field; LocationDataQuery uses it for both selected and refiner fields.
 */
using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.LocationData.Query.Criteria
{
    public class SelectCriteria
    {
        public readonly IField Field;

        public SelectCriteria(IField field)
        {
            Field = field;
        }
    }
}
