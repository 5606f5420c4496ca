using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.LocationData.Query.Criteria
{
    /// <summary>
    /// One field and its direction. Neither is checked here.
    /// </summary>
    public class OrderByCriteria
    {
        public readonly SortOrder Order;
        public readonly IField Field;

        public OrderByCriteria(IField field, SortOrder sortOrder)
        {
            Field = field;
            Order = sortOrder;
        }
    }
}
