/*
 * Escapes and unescapes the five XML special characters with plain string replacement driven by
 * one table. Escaping walks the table in enumeration order. Unescaping walks it backwards, so the
 * ampersand pair runs first when escaping and last when unescaping.
 */
using System.Collections.Generic;
using System.Linq;

namespace Cytefen.Model.Tools
{
    internal class XmlTools
    {
        /// <summary>
        /// Entries are applied in the order enumerated. With "&amp;" handled first, escaping "&lt;"
        /// gives "&amp;lt;" and not "&amp;amp;lt;".
        /// </summary>
        private static readonly Dictionary<string, string> XmlConversionChars = new Dictionary<string, string>
        {
            { "&", "&amp;" },
            { "<", "&lt;" },
            { ">", "&gt;" },
            { "\"", "&quot;" },
            { "'", "&apos;" },
        };

        internal static string XmlEscape(string originalString)
        {
            // Null and empty input come back unchanged, in both this method and XmlUnescape.
            if (string.IsNullOrEmpty(originalString))
                return originalString;

            var result = originalString;

            foreach (KeyValuePair<string, string> character in XmlConversionChars)
            {
                result = result.Replace(character.Key, character.Value);
            }

            return result;
        }

        internal static string XmlUnescape(string originalString)
        {
            if (string.IsNullOrEmpty(originalString))
                return originalString;

            var result = originalString;

            // Walked in reverse so "&amp;" is decoded last. For example, "&amp;lt;" becomes
            // "&lt;", not "<".
            foreach (KeyValuePair<string, string> character in XmlConversionChars.Reverse())
            {
                result = result.Replace(character.Value, character.Key);
            }

            return result;
        }
    }
}
