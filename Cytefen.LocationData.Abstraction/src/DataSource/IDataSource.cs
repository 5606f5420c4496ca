using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Schema.Providers;

namespace Cytefen.LocationData.Abstraction.DataSource
{
    /// <summary>
    /// A backend of locations (e.g. SharePoint): resolves locations and items, serializes location
    /// information and provides the field and search view schemas.
    /// </summary>
    public interface IDataSource :
        IContainerLocationProvider,
        IContainerLocationItemProvider,
        ISerializationProvider,
        ILocationFieldSchemaProvider,
        ISearchViewSchemaProvider
    {
    }
}
