/*
 * Value getter chosen for Type "CurrentUser"; GetValueAsync ignores its schema and the
 * field-values item and returns a completed task holding an empty string.
 */
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Controllers.DataSource.Getters
{
    class CurrentUserGetter : BaseValueGetter
    {

        public CurrentUserGetter(XElement schema) : base(schema)
        { }


        public override Task<object> GetValueAsync(IFieldValuesItem fieldValuesItem= null)
        {
            return Task.FromResult<object>("");
        }

        private static class Names
        {
            public static readonly XName Value = "Value";
            public static readonly XName Getter = "Getter";
        }

    }
}
