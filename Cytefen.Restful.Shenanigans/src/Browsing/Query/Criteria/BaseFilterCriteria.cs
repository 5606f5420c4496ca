/*
 * Empty abstract root for the filter criteria types; only subclasses can construct it.
 */
namespace Cytefen.Restful.Shenanigans.Browsing.Query.Criteria
{
    public abstract class BaseFilterCriteria
    {
        protected BaseFilterCriteria() { }
    }
}
