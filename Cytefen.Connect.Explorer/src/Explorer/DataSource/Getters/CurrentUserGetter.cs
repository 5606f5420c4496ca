/*
 * Returns the current user's contact GUID from global state, boxed as an object; the schema and
 * the field values item passed in do not affect the result.
 */
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.LocationData.Abstraction.HandlerFunctions;

namespace Cytefen.Connect.Explorer.DataSource.Getters
{
    internal class CurrentUserGetter : BaseValueGetter
    {
        public CurrentUserGetter(XElement schema) : base(schema)
        {
        }
        private static class Names
        {
            public static readonly XName Value = "Value";
            public static readonly XName Getter = "Getter";
        }
        public override Task<object> GetValueAsync(IFieldValuesItem fieldValuesItem = null)
        {
            var userGuidId = GlobalVar.CurrentUserContactGuid;
            return Task.FromResult((object) userGuidId);
        }
    }
}
