/*
 * Base for value getters: stores the XML schema each getter reads its settings from, and
 * GetValueAsync computes an object, optionally from a field-values item.
 */
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Controllers.DataSource.Getters
{
    public abstract class BaseValueGetter
    {
        protected readonly XElement Schema;

        protected BaseValueGetter(XElement schema)
        {
            Schema = schema;
        }

        public abstract Task<object> GetValueAsync(IFieldValuesItem fieldValuesItem = null);
    }
}
