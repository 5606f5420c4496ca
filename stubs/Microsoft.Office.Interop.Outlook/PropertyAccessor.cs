// Stand-in for the Outlook host (Microsoft.Office.Interop.Outlook), written from this project's callers:
// MAPI properties by their proptag schema name, kept per object.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public interface PropertyAccessor
    {
        /// <summary>Throws for a property the object does not have, as in Outlook.</summary>
        dynamic GetProperty(string SchemaName);
    }

    public class PropertyAccessorClass : PropertyAccessor
    {
        internal delegate bool DerivedProperty(string key, out object value);

        private static readonly Regex PropTag = new Regex(@"^http://schemas\.microsoft\.com/mapi/proptag/0x([0-9a-f]{4})([0-9a-f]{4})$", RegexOptions.IgnoreCase);

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly DerivedProperty _derived;

        internal PropertyAccessorClass(DerivedProperty derived = null)
        {
            _derived = derived;
        }

        public dynamic GetProperty(string SchemaName)
        {
            if (TryGet(SchemaName, out var value))
            {
                return value;
            }

            throw new COMException($"The property \"{SchemaName}\" is unknown or cannot be found.");
        }

        public void SetProperty(string SchemaName, object Value) => _values[Key(SchemaName)] = Value;

        /// <summary>Set values first, then those the object derives from its own state.</summary>
        internal bool TryGet(string schemaName, out object value)
        {
            var key = Key(schemaName);
            if (_values.TryGetValue(key, out value))
            {
                return true;
            }

            value = null;
            return _derived != null && _derived(key, out value);
        }

        /// <summary>One key for a property whether it is asked for as an 8-bit (001E) or Unicode (001F) string.</summary>
        internal static string Key(string schemaName)
        {
            var match = PropTag.Match(schemaName ?? string.Empty);
            if (!match.Success)
            {
                return schemaName;
            }

            var type = match.Groups[2].Value.ToUpperInvariant();
            return "0x" + match.Groups[1].Value.ToUpperInvariant() + (type == "001E" || type == "001F" ? "string" : type);
        }
    }
}
