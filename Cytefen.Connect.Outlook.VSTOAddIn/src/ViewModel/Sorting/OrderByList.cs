namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Sorting
{
    using Cytefen.LocationData.Abstraction.Schema.Information;
    using Cytefen.LocationData.Query;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Order by list for sorting logic
    /// </summary>
    internal class OrderByList
    {
        /// <summary>
        /// The field orders
        /// </summary>
        private Dictionary<string, OrderCriteria> _fieldOrders = new Dictionary<string, OrderCriteria>();

        /// <summary>
        /// Gets the field orders.
        /// </summary>
        /// <value>
        /// The field orders.
        /// </value>
        public IReadOnlyList<OrderCriteria> FieldOrders => _fieldOrders.Values.ToList();

        /// <summary>
        /// Adds the new sort criteria or updates the sort order if the field is already added.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="sortOrder">The sort order.</param>
        public void AddOrUpdateSortCriteria(IField field, SortOrder sortOrder)
        {
            // Criteria are keyed by the field's internal name, so two field objects sharing that
            // name count as one sort column.
            var fieldName = field.InternalName;
            if (_fieldOrders.ContainsKey(fieldName))
            {
                // An existing field keeps its place and only its direction changes;
                // Dictionary.Values does not guarantee insertion order, particularly after
                // removals, so sort precedence rests on how the dictionary happens to enumerate.
                _fieldOrders[fieldName].Order = sortOrder;
                return;
            }

            // A null field throws at InternalName above, before anything is added.
            _fieldOrders.Add(fieldName, new OrderCriteria { Field = field, Order = sortOrder });
        }

        /// <summary>
        /// Removes the sort criteria.
        /// </summary>
        /// <param name="field">The field.</param>
        public void RemoveSortCriteria(IField field)
        {
            var fieldName = field.InternalName;
            // Removing a field that is not present does nothing.
            if (_fieldOrders.ContainsKey(fieldName))
            {
                _fieldOrders.Remove(fieldName);
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public OrderByList Clone()
        {
            // Each OrderCriteria is copied too, so AddOrUpdateSortCriteria on an existing field in
            // the clone leaves the original unchanged.
            return new OrderByList
            {
                _fieldOrders = _fieldOrders.ToDictionary(k => k.Key, v => new OrderCriteria(v.Value.Field, v.Value.Order))
            };
        }
    }
}
