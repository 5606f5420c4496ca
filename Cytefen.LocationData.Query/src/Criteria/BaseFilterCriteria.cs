namespace Cytefen.LocationData.Query.Criteria
{
    /// <summary>
    /// This is base class for all other filter criteria subclasses.
    /// </summary>
    public abstract class BaseFilterCriteria
    {
    }
}
