/*
 * Appends the schema's Value attribute to the string produced by a nested Getter element, then
 * unescapes the combination.
 */
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Controllers.DataSource.Getters
{
    internal class PostFixGetter : BaseValueGetter
    {
        public PostFixGetter(XElement schema) : base(schema)
        {
        }

        public override async Task<object> GetValueAsync(IFieldValuesItem fieldValuesItem)
        {
            var value = Schema.Attribute(Names.Value)?.Value;
            // Trailing whitespace, slashes and backslashes are removed in that order, e.g. "/docs/
            // " becomes "/docs".
            value = value.TrimEnd().TrimEnd('/').TrimEnd('\\');
            var getterElement = Schema.Element(Names.Getter);

            if (getterElement == null)
            {
                throw new Exception($"Invalid PostFixGetter Schema {Schema} Getter element required");
            }

            var url = await GetterFactory.CreateGetter(getterElement).GetValueAsync(fieldValuesItem) as string;

            if (url != null)
            {
                value = value.Trim();
                return Uri.UnescapeDataString(url + value);
            }

            return string.Empty;
        }


        private static class Names
        {
            public static readonly XName Value = "Value";
            public static readonly XName Getter = "Getter";
        }
    }
}
