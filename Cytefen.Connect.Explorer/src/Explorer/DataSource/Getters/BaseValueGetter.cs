/*
 * Abstract base for value getters: each keeps the XML schema element it was built from and returns
 * its value asynchronously.
 */
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.LocationData.Abstraction.HandlerFunctions;

namespace Cytefen.Connect.Explorer.DataSource.Getters
{
    internal abstract class BaseValueGetter
    {
        protected readonly XElement Schema;
        protected BaseValueGetter(XElement schema)
        {
            Schema = schema;
        }
        public abstract Task<object> GetValueAsync(IFieldValuesItem fieldValuesItem = null);
    }
}
