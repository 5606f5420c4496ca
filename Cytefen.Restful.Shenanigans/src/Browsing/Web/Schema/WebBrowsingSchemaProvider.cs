/*
 * Builds field schemas by reflecting over the public properties of ListInformation and
 * WebInformation. Only properties whose type name is in TypeMapping are kept, and each one becomes
 * a SharePointWebField under its mapped label. The result is keyed by property name, and the query
 * builder and operations provider use it to check field names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cytefen.Restful.Shenanigans.Browsing.Interfaces;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Information.Web;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Schema
{
    internal class WebBrowsingSchemaProvider
    {
        /// <summary>
        /// Keys are short Type.Name values, so a nullable property (named "Nullable`1") or any type
        /// not listed here is left out of the schema.
        /// </summary>
        private static readonly Dictionary<string, string> TypeMapping = new Dictionary<string, string>()
        {
            {"String", "Text"},
            {"Int32", "Number"},
            {"Guid", "Guid"},
            {"DateTime", "DateTime"},
            {"Boolean", "Boolean"},
        };

        public static IReadOnlyDictionary<string, IBrowsingField> GetListFields()
        {
            return typeof(ListInformation).GetProperties()
                .Where(p =>
                {
                    var typeName = p.PropertyType.Name;
                    if (TypeMapping.ContainsKey(typeName)) return true;
                    return false;
                })
                .Select(p =>
                {
                    var asString = TypeMapping[p.PropertyType.Name];
                    return new SharePointWebField(p.Name, asString);
                })
                .ToDictionary(i => i.InternalName, v => (IBrowsingField) v);
        }

        public static IReadOnlyDictionary<string, IBrowsingField> GetWebFields()
        {
            return typeof(WebInformation).GetProperties()
                .Where(p =>
                {
                    var typeName = p.PropertyType.Name;
                    if (TypeMapping.ContainsKey(typeName)) return true;
                    return false;
                })
                .Select(p =>
                {
                    var asString = TypeMapping[p.PropertyType.Name];
                    return new SharePointWebField(p.Name, asString);
                })
                .ToDictionary(i => i.InternalName, v => (IBrowsingField) v);
        }
    }
}
