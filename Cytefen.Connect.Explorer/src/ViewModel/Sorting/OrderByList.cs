/*
 * Holds at most one sort criterion per field, keyed by the field's InternalName. Adding an
 * existing field changes only its order, and removing an absent field does nothing. Clone gives a
 * copy whose criteria can be changed independently.
 */
using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;

namespace Cytefen.Connect.ViewModel.Sorting
{
    internal class OrderByList
    {
        private Dictionary<string, OrderCriteria> _fieldOrders = new Dictionary<string, OrderCriteria>();

        /// <summary>
        /// Each read builds a new list, so callers cannot alter the dictionary through it, though
        /// the OrderCriteria objects are shared.
        /// </summary>
        public IReadOnlyList<OrderCriteria> FieldOrders => _fieldOrders.Values.ToList();

        public void AddOrUpdateSortCriteria(IField field, SortOrder sortOrder)
        {
            string key = field.InternalName;
            if (_fieldOrders.ContainsKey(key))
            {
                // The stored Field is kept, so a different IField object with the same
                // InternalName only updates the order.
                _fieldOrders[key].Order = sortOrder;
                return;
            }
            _fieldOrders.Add(key, new OrderCriteria { Field = field, Order = sortOrder });
        }

        public void RemoveSortCriteria(IField field)
        {
            string key = field.InternalName;
            if (_fieldOrders.ContainsKey(key))
            {
                _fieldOrders.Remove(key);
            }
        }

        /// <summary>
        /// Copies the dictionary and each OrderCriteria. AddOrUpdateSortCriteria on an existing
        /// field of the clone therefore leaves the original unchanged.
        /// </summary>
        public OrderByList Clone()
        {
            return new OrderByList
            {
                _fieldOrders = _fieldOrders.ToDictionary(pair => pair.Key, pair => new OrderCriteria(pair.Value.Field, pair.Value.Order))
            };
        }
    }

    /// <summary>
    /// A plain mutable pair. The parameterless constructor is the one AddOrUpdateSortCriteria's
    /// object initialiser uses.
    /// </summary>
    internal class OrderCriteria
    {
        public OrderCriteria(IField field, SortOrder order)
        {
            Field = field;
            Order = order;
        }

        public OrderCriteria()
        {
        }

        public IField Field { get; set; }

        public SortOrder Order { get; set; }
    }
}
