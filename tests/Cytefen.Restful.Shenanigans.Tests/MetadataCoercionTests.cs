/*
 * Drives UpdateValuesGenerator with fixed fields and regional settings, both parsed from
 * SharePoint Atom replies, and checks the strings it would post as form values. GenerateAsync
 * builds all inputs on each call: seven fields from one feed, a Norwegian-locale web at UTC+1, and
 * a client provider that throws if used. The first test covers culture, time zone and list
 * formatting. The second checks that bad targets are reported per value or on the whole result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Authentication.HttpClientProvider;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Information.RegionalSettings;
using Cytefen.Restful.Shenanigans.Metadata;
using Cytefen.SharePoint.Abstractions.Model;
using Xunit;

namespace Cytefen.Restful.Shenanigans.Tests
{
    /// <summary>
    /// Typed metadata turned into the form values of ValidateUpdateListItem, with the list's fields
    /// and the web's regional settings read from SharePoint's own XML.
    /// </summary>
    public class MetadataCoercionTests
    {
        /// <summary>
        /// Atom, OData data and OData metadata namespaces used in SharePoint's XML replies; the d:
        /// and m: prefixes in the templates bind to the last two.
        /// </summary>
        private const string Atom = "http://www.w3.org/2005/Atom";
        private const string D = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        private const string M = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

        /// <summary>The reply of _api/web/RegionalSettings?$expand=TimeZone for a Norwegian web (UTC+1, no daylight saving here).</summary>
        internal static readonly string RegionalSettingsEntry =
            $@"<entry xmlns=""{Atom}"" xmlns:d=""{D}"" xmlns:m=""{M}"">
                 <link rel=""http://schemas.microsoft.com/ado/2007/08/dataservices/related/TimeZone"" title=""TimeZone"">
                   <m:inline><entry><content type=""application/xml""><m:properties>
                     <d:Description>(UTC+01:00) Amsterdam, Berlin</d:Description><d:Id m:type=""Edm.Int32"">4</d:Id>
                     <d:Information m:type=""SP.TimeZoneInformation""><d:Bias m:type=""Edm.Int32"">-60</d:Bias><d:DaylightBias m:type=""Edm.Int32"">0</d:DaylightBias><d:StandardBias m:type=""Edm.Int32"">0</d:StandardBias></d:Information>
                   </m:properties></content></entry></m:inline>
                 </link>
                 <content type=""application/xml""><m:properties>
                   <d:DecimalSeparator>,</d:DecimalSeparator><d:ThousandSeparator> </d:ThousandSeparator><d:LocaleId m:type=""Edm.Int32"">1044</d:LocaleId>
                   <d:DateSeparator>.</d:DateSeparator><d:TimeSeparator>:</d:TimeSeparator><d:NegativeSign>-</d:NegativeSign><d:PositiveSign/>
                 </m:properties></content>
               </entry>";

        /// <summary>One entry of the feed _api/web/Lists(guid'...')/fields answers with.</summary>
        private static string FieldEntry(string internalName, int kind, string typeAsString) =>
            $@"<entry><content type=""application/xml""><m:properties>
                 <d:InternalName>{internalName}</d:InternalName><d:Title>{internalName}</d:Title>
                 <d:FieldTypeKind m:type=""Edm.Int32"">{kind}</d:FieldTypeKind><d:TypeAsString>{typeAsString}</d:TypeAsString>
                 <d:SchemaXml>&lt;Field Type=""{typeAsString}"" Name=""{internalName}"" /&gt;</d:SchemaXml>
               </m:properties></content></entry>";

        /// <summary>
        /// Each FieldEntry pairs a FieldTypeKind number with its TypeAsString; ContentTypeId and
        /// ContentType are both present so the duplicate-target case can arise.
        /// </summary>
        private static Task<Metadata.Objects.GenerateUpdateValuesResult> GenerateAsync(IReadOnlyDictionary<string, object> values)
        {
            var feed = XElement.Parse($@"<feed xmlns=""{Atom}"" xmlns:d=""{D}"" xmlns:m=""{M}"">" +
                FieldEntry("Amount", 9, "Number") + FieldEntry("Approved", 8, "Boolean") + FieldEntry("Received", 4, "DateTime") +
                FieldEntry("Tags", 15, "MultiChoice") + FieldEntry("LinkTitle", 12, "Computed") +
                FieldEntry("ContentTypeId", 25, "ContentTypeId") + FieldEntry("ContentType", 2, "Text") + "</feed>");
            // Keyed by internal name, which is the name the value dictionaries use.
            var fields = FieldInformation.RestXmlFactory.CreateFieldInformationCollection(feed).ToDictionary(f => f.InternalName, f => (IField) f);

            // A Bias of -60 minutes means local time is UTC minus bias, that is UTC plus 60
            // minutes.
            var regionalSettings = RegionalSettings.RestFactory.Parse(XElement.Parse(RegionalSettingsEntry));
            // The provider throws NotSupportedException on any request.
            var clientProvider = new CytefenHttpClientProvider(new NoHttpClientProvider(), "https://127.0.0.1/sites/s");

            return UpdateValuesGenerator.GenerateUpdateValuesAsync(clientProvider, new ListInformation(), fields, regionalSettings, values);
        }

        [Fact]
        public async Task TypedValuesBecomeFormValuesInTheWebsCultureAndTimeZone()
        {
            var result = await GenerateAsync(new Dictionary<string, object>
            {
                ["Amount"] = 1234.5,
                ["Approved"] = "Ja",
                ["Received"] = new DateTime(2024, 1, 15, 10, 0, 0, DateTimeKind.Utc),
                ["Tags"] = new[] { "a", "b" }
            });

            // The failure message lists each field's exception, so a failing run names the field
            // that broke.
            Assert.False(result.HasException, string.Join("; ", result.GeneratedUpdateValues.Select(v => v.FieldName + ": " + v.Exception)));
            // Flattens every generated value's field/value pairs into one lookup; ToDictionary
            // would throw if two values wrote the same field name.
            var form = result.GeneratedUpdateValues.SelectMany(v => v.FieldNameAndJsonValues).ToDictionary(v => v.FieldName, v => v.FieldValue);
            // The comma comes from the web's DecimalSeparator, and no thousand separator is
            // written even though the settings define one: 1234.5 becomes "1234,5".
            Assert.Equal("1234,5", form["Amount"]);
            // The string "Ja" is accepted as a boolean and written as "True".
            Assert.Equal("True", form["Approved"]);
            // 10:00 UTC minus the bias of -60 minutes gives 11:00 local, written with dashes and
            // colons rather than the web's "." date separator.
            Assert.Equal("2024-01-15 11:00:00", form["Received"]);
            // A multi-choice array is joined with ";#" and wrapped in ";#" at both ends: a, b
            // gives ";#a;#b;#".
            Assert.Equal(";#a;#b;#", form["Tags"]);
        }

        [Fact]
        public async Task UnknownComputedAndDuplicateTargetsAreReportedNotSent()
        {
            // An unknown name fails only its own entry; Amount in the same call still converts.
            var unknown = await GenerateAsync(new Dictionary<string, object> { ["Nope"] = "x", ["Amount"] = 1 });
            Assert.True(unknown.HasException);
            Assert.IsType<FieldNotFoundException>(unknown.GeneratedUpdateValues.Single(v => v.FieldName == "Nope").Exception);
            Assert.False(unknown.GeneratedUpdateValues.Single(v => v.FieldName == "Amount").HasException);

            var computed = await GenerateAsync(new Dictionary<string, object> { ["LinkTitle"] = "x" });
            // A computed field gets a coercion exception on its value instead of being sent.
            Assert.IsType<MetadataCoercionException>(computed.GeneratedUpdateValues.Single().Exception);

            // A content type id given for ContentType is written to ContentTypeId, so both name the same target.
            var duplicate = await GenerateAsync(new Dictionary<string, object> { ["ContentType"] = "0x0101", ["ContentTypeId"] = "0x0120" });
            // The conflict is reported on the result as a whole, not on either of the two values.
            Assert.True(duplicate.HasException);
            Assert.IsType<UnambiguousUpdateValueException>(duplicate.Exception);
        }

        /// <summary>Test stand-in: the coercers under test never send a request.</summary>
        private class NoHttpClientProvider : IHttpClientProvider
        {
            /// <summary>
            /// Any attempt to get an HttpClient ends in this exception.
            /// </summary>
            public Task<HttpClient> GetHttpClientAsync(string baseUrl) => throw new NotSupportedException("no requests in this test");
        }
    }
}
