/*
 * Joins two or more filter criteria under one combine operator, so criteria can nest into a tree.
 */
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using JetBrains.Annotations;
using System;

namespace Cytefen.Restful.Shenanigans.Browsing.Query.Criteria
{
    public class CombineFilterCriteria : BaseFilterCriteria
    {
        public readonly CombineOperator CombineOperator;
        [NotNull]
        public readonly BaseFilterCriteria[] FilterCriteria;
        public CombineFilterCriteria(CombineOperator combineOperator, [NotNull] params BaseFilterCriteria[] filterCriteria) : base()
        {
            // A null array or a single criterion throws; for example, one argument gives Length 1,
            // which fails the check, so the smallest accepted group is two.
            if (filterCriteria == null || filterCriteria.Length <= 1)
            {
                throw new ArgumentException("Minimum 2 criteria needed for creating combined filter criteria");
            }
            this.CombineOperator = combineOperator;
            this.FilterCriteria = filterCriteria;
        }
    }
}
