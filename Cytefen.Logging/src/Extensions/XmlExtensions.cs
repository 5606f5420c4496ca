/*
 * Extension helpers read an optional attribute from an XElement as int, bool or string, and return
 * the caller's default when the element or attribute is absent or conversion throws.
 */
using System;
using System.Xml.Linq;

namespace Cytefen.Logging.Extensions
{
    static class XmlExtensions
    {
        internal static int GetAttributeValueAsInt(this XElement element, string attributeName, int defaultValue = -1)
        {
            try
            {
                // A null element is allowed: the null-conditional call yields no attribute, and
                // the default is returned.
                var attribute = element?.Attribute(attributeName);
                if (attribute != null)
                {
                    // Convert.ToInt32 parses with the current culture; "12" gives 12, while "abc"
                    // or a value outside int range throws, and the catch makes the result the
                    // default (-1 unless given).
                    return Convert.ToInt32(attribute.Value);
                }
            }
            catch
            {
                // Suppress error
            }
            return defaultValue;
        }

        internal static bool GetAttributeValueAsBool(this XElement element, string attributeName, bool defaultValue = false)
        {
            try
            {
                var attribute = element?.Attribute(attributeName);
                if (attribute != null)
                {
                    // Convert.ToBoolean accepts "true" or "false" in any letter case; "1" or "yes"
                    // throws, so the default is returned.
                    return Convert.ToBoolean(attribute.Value);
                }
            }
            catch
            {
                // Suppress error
            }
            return defaultValue;
        }

        internal static string GetAttributeValueAsString(this XElement element, string attributeName, string defaultValue = "")
        {
            try
            {
                var attribute = element?.Attribute(attributeName);
                if (attribute != null)
                {
                    return attribute.Value;
                }
            }
            catch
            {
                // Suppress error
            }
            return defaultValue;
        }
    }
}
