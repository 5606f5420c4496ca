/*
 * Gets a string from a nested getter built out of the schema's Getter child element, then prefixes
 * the schema's Authority attribute unless the string is already an absolute URI or already
 * contains that authority.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.Lormenex;
using Cytefen.LocationData.Abstraction.HandlerFunctions;

namespace Cytefen.Connect.Explorer.DataSource.Getters
{
    /// <summary>
    /// Ensures that a given value is an absolute url by adding a
    /// static Authority to the start if it is not already given
    /// </summary>
    internal class EnsureAbsoluteUrlGetter : BaseValueGetter
    {
        public EnsureAbsoluteUrlGetter(XElement schema) : base(schema)
        {
        }
        private static class Names
        {
            public static readonly XName Authority = "Authority";
            public static readonly XName Getter = "Getter";
        }
        public override async Task<object> GetValueAsync(IFieldValuesItem fieldValuesItem)
        {
            // Authority must be present, non-blank and a well-formed absolute URI; it is checked
            // on every call, before the nested getter is built.
            var authority = Schema.Attribute(Names.Authority)?.Value;
            if (string.IsNullOrWhiteSpace(authority) || 
                !Uri.IsWellFormedUriString(authority, UriKind.Absolute))
            {
                throw new Exception($"Invalid EnsureAbsoluteUrlGetter Schema {Schema} Authority property required");
            }

            var getterSchema = Schema.Element(Names.Getter);
            if (getterSchema == null)
            {
                throw new Exception($"Invalid EnsureAbsoluteUrlGetter Schema {Schema} Getter element required");
            }

            // The nested getter receives the same field values item, so getters can be chained
            // through schema nesting.
            var getter = GetterFactory.CreateGetter(getterSchema);

            // A result that is not a string also becomes null here and is returned as an empty
            // string below.
            var value = await getter.GetValueAsync(fieldValuesItem) as string;
                      
            if (value is null)
            {
                return string.Empty;
            }
            
            if (Uri.IsWellFormedUriString(value, UriKind.Absolute))
            {
                return value;
            }

            if (value.Contains(authority)) // don't want two authority paths appended to eachother
            {
                return value;
            }
            
            return authority + value;
        }
    }
}
