/*
 * Names one field to sort by and its direction, which is ascending unless stated.
 */
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using JetBrains.Annotations;
using System;

namespace Cytefen.Restful.Shenanigans.Browsing.Query.Criteria
{
    public class OrderByCriteria
    {
        public SortOrder Order { get; internal set; }

        public string FieldName { get; internal set; }

        public OrderByCriteria(string fieldName, SortOrder sortOrder = SortOrder.Asc)
        {
            // Blank or whitespace names throw ArgumentNullException even when they are not null.
            if (string.IsNullOrWhiteSpace(fieldName)) throw new ArgumentNullException(nameof(fieldName));
            this.FieldName = fieldName;
            this.Order = sortOrder;
        }
        /// <summary>
        /// The parameterless constructor lets code in this assembly fill the internal setters,
        /// bypassing the name check.
        /// </summary>
        internal OrderByCriteria() { }
    }
}
