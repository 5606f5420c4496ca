/*
 * Base for location builders: keeps the builder schema, and BuildAsync turns it plus a
 * field-values item into a location element.
 */
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Controllers.DataSource.LocationResolvers
{
    public abstract class BaseBuilder
    {
        private protected readonly XElement Schema;

        protected BaseBuilder(XElement schema)
        {
            Schema = schema;
        }

        public abstract Task<XElement> BuildAsync(IFieldValuesItem item, DataSourceProvider dataSourceProvider);
    }
}
