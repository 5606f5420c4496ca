/*
 * Wraps a single criterion to negate it, so any criterion, including a combined one, can be
 * inverted.
 */
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.Query.Criteria
{
    public class NotCriteria : BaseFilterCriteria
    {
        public readonly BaseFilterCriteria Criteria;
        public NotCriteria(BaseFilterCriteria criteria) : base()
        {
            this.Criteria = criteria;
        }
    }
}
