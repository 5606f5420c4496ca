/*
 * Chooses a location builder from a schema's Type attribute; only "SharePoint" is recognised, and
 * a null schema or any other value throws NotSupportedException.
 */
using Cytefen.Connect.Controllers.DataSource.LocationBuilder;
using System;
using System.Xml.Linq;

namespace Cytefen.Connect.Controllers.DataSource.LocationResolvers
{
    public class LocationBuilderFactory
    {
        private static readonly XName Type = "Type";
        public static BaseBuilder CreatBuilder(XElement schema)
        {
            if (schema?.Attribute(Type)?.Value == BuilderTypes.SharePoint)
            {
                return new SharePointLocationBuilder(schema);
            }
            throw new NotSupportedException($"Schema not supported {schema}");
        }
    }
}
