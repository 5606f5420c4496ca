/*
 * Groups at least two filter criteria under one CombineOperator, so criteria can nest into a tree
 * of And and Or nodes.
 */
using System;

namespace Cytefen.LocationData.Query.Criteria
{
    public class CombineFilterCriteria : BaseFilterCriteria
    {
        // Constructors
        public CombineFilterCriteria(CombineOperator combineOperator, params BaseFilterCriteria[] filterCriteria)
        {
            // Zero or one criterion throws; for example, passing a single field filter fails
            // instead of being wrapped.
            if (filterCriteria.Length <= 1)
            {
                throw new ArgumentException("Minimum 2 criteria needed for creating combined filter criteria");
            }
            CombineOperator = combineOperator;
            FilterCriteria = filterCriteria;
        }

        // Fields
        public readonly CombineOperator CombineOperator;
        public readonly BaseFilterCriteria[] FilterCriteria;
    }
}
