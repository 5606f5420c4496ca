using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Cytefen.Logging;
using Cytefen.MagicMirror;
using Cytefen.Restful.Shenanigans.Information.Metadata.Parsers;
using Cytefen.Restful.Shenanigans.ResultParser;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.ModelConverters
{
    /// <summary>
    /// Fills a model from an Atom entry: each d: property of entry/content/m:properties goes to the
    /// settable property of the same name (any case), converted to its type.
    /// </summary>
    public static class ModelConverter
    {
        [NotNull]
        public static T FromXmlEntry<T>([NotNull] XElement entry, [CanBeNull] ILogger logger) where T : new()
        {
            if (entry == null) throw new ArgumentNullException(nameof(entry));

            var model = new T();
            var properties = entry.Element(CommonXNamespaces.xmlns + "content")?.Element(CommonXNamespaces.m + "properties");
            if (properties == null) return model;

            foreach (var propertyElement in properties.Elements())
            {
                var property = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(p => p.CanWrite && string.Equals(p.Name, propertyElement.Name.LocalName, StringComparison.OrdinalIgnoreCase));
                if (property == null) continue;

                try
                {
                    var value = UniversalParser.Instance.Parse(propertyElement);
                    property.SetValue(model, ValueConverter.ConvertValue(value, AssemblyIndexer.GetTypeDetails(property.PropertyType)));
                }
                catch (Exception e)
                {
                    // A value that does not fit the model's property leaves it at its default.
                    logger?.Log($"Could not set {typeof(T).Name}.{property.Name} from {propertyElement}: {e.Message}", Severity.Warning);
                }
            }

            return model;
        }
    }
}
