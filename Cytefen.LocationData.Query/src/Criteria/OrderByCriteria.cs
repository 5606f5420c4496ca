/*
 * Pairs a field with a sort direction for ordering results; the one-argument constructor passes
 * SortOrder.Asc to the two-argument one.
 */
using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.LocationData.Query.Criteria
{
    public class OrderByCriteria
    {
        public readonly SortOrder Order;
        public readonly IField Field;

        /// <summary>
        /// Ascending order, as a list sorts by default.
        /// </summary>
        public OrderByCriteria(IField field) : this(field, SortOrder.Asc)
        {
        }

        public OrderByCriteria(IField field, SortOrder sortOrder)
        {
            Field = field;
            Order = sortOrder;
        }
    }
}
