/*
 * Resolves a URL from a nested Getter element and makes it absolute by prefixing the schema's
 * Authority attribute when needed.
 */
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Controllers.DataSource.Getters
{
    public class EnsureAbsoluteUrlGetter : BaseValueGetter
    {
        public EnsureAbsoluteUrlGetter(XElement schema) : base(schema)
        {
        }

        public override async Task<object> GetValueAsync(IFieldValuesItem fieldValuesItem)
        {
            var userAuthority = Schema.Attribute(Names.Authority)?.Value;

            if (string.IsNullOrWhiteSpace(userAuthority) || !Uri.IsWellFormedUriString(userAuthority, UriKind.Absolute))
            {
                throw new Exception($"Invalid EnsureAbsoluteUrlGetter Schema {Schema} Authority property required");
            }

            var getterElement = Schema.Element(Names.Getter);

            if (getterElement == null)
            {
                throw new Exception($"Invalid EnsureAbsoluteUrlGetter Schema {Schema} Getter element required");
            }

            var url = await GetterFactory.CreateGetter(getterElement).GetValueAsync(fieldValuesItem) as string;

            if (url != null)
            {
                if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
                {
                    // url is good
                    return url;
                }
                
                if (url.Contains(userAuthority))
                { 
                        return url;
                }

                return userAuthority + url;
            }

            // Reached when the nested value is null or not a string.
            return string.Empty;
        }


        private static class Names
        {
            public static readonly XName Authority = "Authority";
            public static readonly XName Getter = "Getter";
        }

    }
}
