/*
 * Runs a nested Getter element, appends the suffix from the Value attribute to its string result
 * and URL-unescapes the combined text.
 */
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Explorer.DataSource.Getters
{
    internal class PostFixGetter : BaseValueGetter
    {
        public PostFixGetter(XElement schema) : base(schema)
        {

        }

        public override async Task<object> GetValueAsync(IFieldValuesItem fieldValuesItem)
        {
            var postFix = this.Schema.Attribute(Names.Value)?.Value;
            // Trailing whitespace goes first, then all trailing slashes, then all trailing
            // backslashes, so "/docs/ " becomes "/docs".
            postFix = postFix.TrimEnd().TrimEnd('/').TrimEnd('\\');

            var getterSchema = this.Schema.Element(Names.Getter);
            if (getterSchema == null)
            {
                throw new Exception($"Invalid PostFixGetter Schema {this.Schema} Getter element required");
            }

            var getter = GetterFactory.CreateGetter(getterSchema);

            // A non-null result that is not a string becomes null through "as", and the method
            // then returns an empty string.
            var value = await getter.GetValueAsync(fieldValuesItem) as string;

            if (value != null)
            {
                postFix = postFix.Trim();
                // For example, "site" plus "/My%20Docs" becomes "site/My Docs"; the trim above
                // also drops leading spaces from the suffix.
                return Uri.UnescapeDataString(value + postFix);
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
