/*
 * Produces a concrete location element from a builder schema by copying its Location child and
 * replacing the LocationUrl content with a URL computed by getters from the field-values item.
 * With a Getters list, the getters are tried in order, and the first URL whose container location
 * the matching data source reports as non-null wins; with a single Getter, its value is used
 * directly. Getter failures are logged rather than thrown, so LocationUrl ends up empty when
 * nothing succeeds, while a missing Location or LocationUrl element throws.
 */
using Cytefen.Connect.Controllers.DataSource.Getters;
using Cytefen.Connect.Controllers.DataSource.LocationResolvers;
using Cytefen.Connect.LoggerHelp;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.SharePoint.LocationInfo;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Controllers.DataSource.LocationBuilder
{
    public class SharePointLocationBuilder : BaseBuilder
    {
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;
        private static class Names
        {
            public static readonly XName Location = "Location";
            public static readonly XName LocationUrl = "LocationUrl";
            public static readonly XName Getter = "Getter";
            public static readonly XName Getters = "Getters";
        }

        public SharePointLocationBuilder(XElement schema) : base(schema)
        { }

        public override async Task<XElement> BuildAsync(IFieldValuesItem item, DataSourceProvider dataSourceProvider)
        {
            Logger.LogVerbose("[SharePointLocationBuilder][BuildAsync] Entered in method");
            var locationSchema = Schema.Element(Names.Location);

            if (locationSchema == null)
            {
                throw new Exception($"Malformed schema {Schema} for SharePointLocationBuilder");
            }
            Logger.LogVerbose("[SharePointLocationBuilder][BuildAsync] location schema is not null");

            // Parsing the serialized schema gives a detached deep copy, so the edits below leave
            // the shared builder Schema untouched.
            XElement newLocationElement = XElement.Parse(locationSchema.ToString());
            var locationUrlElement = newLocationElement.Element(Names.LocationUrl);

            if (locationUrlElement == null)
            {
                throw new ArgumentException($"Invalid Builder Schema {Schema}");
            }

            Logger.LogVerbose("[SharePointLocationBuilder][BuildAsync] location url element is not null");
            var locationUrlNode = locationUrlElement.Element(Names.Getters);

            if (locationUrlNode != null)
            {
                Logger.LogVerbose("[SharePointLocationBuilder][BuildAsync] getter element is not null");
                object locationUrlFromGetter = "";
                // Example: if the first Getter yields a URL whose container the data source
                // reports as missing, the loop moves on, and a second Getter's existing URL
                // becomes the value.
                var getters = locationUrlNode.Elements(Names.Getter);
                foreach (XElement getter in getters)
                {
                    try
                    {
                        var content = await GetterFactory
                            .CreateGetter(getter)
                            .GetValueAsync(item);

                        var locationUrlInformation = new SharePointLocationInformation(content.ToString());

                        var dataSource = dataSourceProvider.GetDataSourceByLocationInformation(locationUrlInformation);
                        // A data source that does not implement IContainerLocationProvider makes
                        // this cast throw; the catch below logs it and the next getter is tried.
                        var containerLocationProvider = (IContainerLocationProvider)dataSource;

                        if (await containerLocationProvider.GetContainerLocation(locationUrlInformation) is null)
                        {
                            continue;
                        }

                        locationUrlFromGetter = content;
                        break;
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("[SharePointLocationBuilder][BuildAsync] - Error - {$Error}", ex);
                    }
                }

                // SetValue replaces all child nodes, so the Getters markup is removed and only the
                // chosen URL text remains, or "" when every getter failed or was rejected.
                locationUrlElement.SetValue(locationUrlFromGetter);
            }
            else
            {
                Logger.LogVerbose("[SharePointLocationBuilder][BuildAsync] getter element is null");
                object locationUrlFromGetter = "";
                try
                {
                    // A missing Getter child passes null to the factory, which throws; that is
                    // logged like any getter failure and leaves the value empty.
                    var builderSchema = locationUrlElement.Element(Names.Getter);
                    locationUrlFromGetter = await GetterFactory.CreateGetter(builderSchema).GetValueAsync(item);
                }
                catch (Exception ex)
                {
                    Logger.LogError("[SharePointLocationBuilder][BuildAsync] - Error1 - {$Error}", ex);
                }
                
                locationUrlElement.SetValue(locationUrlFromGetter);
            }

            Logger.LogVerbose("[SharePointLocationBuilder][BuildAsync] Method exited");
            return newLocationElement;
        }
    }
}
