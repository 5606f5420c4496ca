/*
 * Wraps one filter criteria as a node of the criteria tree; the wrapped criteria is fixed at
 * construction.
 */
namespace Cytefen.LocationData.Query.Criteria
{
    /// <summary>
    /// Negates the wrapped criteria.
    /// </summary>
    public class NotCriteria : BaseFilterCriteria
    {
        public readonly BaseFilterCriteria Criteria;

        public NotCriteria(BaseFilterCriteria criteria)
        {
            Criteria = criteria;
        }
    }
}
