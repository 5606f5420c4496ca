/*
 * Abstract base for schema-driven getters. Each getter keeps the XML element it was built from and
 * resolves a value asynchronously from a field-values item.
 */
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Explorer.DataSource.Getters
{
    internal abstract class BaseValueGetter
    {
        public BaseValueGetter(XElement schema)
        {
            this.Schema = schema;
        }

        protected XElement Schema { get; private set; }

        public abstract Task<object> GetValueAsync(IFieldValuesItem fieldValuesItem);
    }
}
