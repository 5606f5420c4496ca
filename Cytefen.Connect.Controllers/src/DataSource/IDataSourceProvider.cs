/*
 * Resolves a data source from either an XML location schema element or a location information
 * object.
 */
using Cytefen.LocationData.Abstraction.DataSource;
using Cytefen.LocationData.Abstraction.Location;
using System.Xml.Linq;

namespace Cytefen.Connect.Controllers.DataSource
{
    public interface IDataSourceProvider
    {
        IDataSource GetDataSourceByLocationSchema(XElement locationSchema);
        IDataSource GetDataSourceByLocationInformation(ILocationInformation information);
    }
}
