/*
 * Tests SharePointLocationInformationSerializer. A full location is written to XML with its URLs
 * stored without the host part, and reading it back restores the full URLs, the type and the Id. A
 * location built from a URL alone is written without a LocationType element and reads back as
 * Unknown. XML without a URL fails to read. A URL-only location reports the URL one segment up as
 * its parent.
 */
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Xunit;

namespace Cytefen.LocationData.SharePoint.Tests
{
    public class LocationSerializerTests
    {
        private const string Host = "https://127.0.0.1";
        private readonly SharePointLocationInformationSerializer _serializer = new SharePointLocationInformationSerializer();

        [Fact]
        public void LocationRoundTripsWithUrlsStoredWithoutAuthority()
        {
            // The arguments are the type, location, site, web, list and folder URLs, then Id 7.
            var file = new SharePointLocationInformation(SharePointLocationType.File, Host + "/sites/a/Docs/F/a.docx",
                Host + "/sites/a", Host + "/sites/a/sub", Host + "/sites/a/Docs", Host + "/sites/a/Docs/F", 7);

            var xml = _serializer.Serialize(file);
            // Round-tripping through the XML text ensures that nothing survives only in the
            // XElement object.
            var back = (SharePointLocationInformation)_serializer.DeSerialize(XElement.Parse(xml.ToString()));

            // The stored WebUrl keeps only the path, yet it reads back as the full URL.
            Assert.Equal("/sites/a/sub", xml.Element("WebUrl").Value);
            // The type is stored as its enum name.
            Assert.Equal("File", xml.Element("LocationType").Value);
            Assert.Equal(SharePointLocationType.File, back.LocationType);
            Assert.Equal(file.LocationUrl, back.LocationUrl);
            Assert.Equal(file.SiteUrl, back.SiteUrl);
            Assert.Equal(file.WebUrl, back.WebUrl);
            Assert.Equal(file.ListUrl, back.ListUrl);
            Assert.Equal(file.FolderUrl, back.FolderUrl);
            Assert.Equal(7, back.Id);
        }

        [Fact]
        public void UrlOnlyLocationsStayUnknownAndAMissingUrlFails()
        {
            // This constructor takes only the location URL.
            var unknown = new SharePointLocationInformation(Host + "/sites/a/Docs");

            var back = (SharePointLocationInformation)_serializer.DeSerialize(_serializer.Serialize(unknown));

            // No LocationType element is written, and reading back gives Unknown.
            Assert.Null(_serializer.Serialize(unknown).Element("LocationType"));
            Assert.Equal(SharePointLocationType.Unknown, back.LocationType);
            Assert.Equal(Host + "/sites/a/Docs", back.LocationUrl);
            // An element with an Id but no URL cannot be read and throws SerializationException.
            Assert.Throws<SerializationException>(() => _serializer.DeSerialize(XElement.Parse("<Location><Id>3</Id></Location>")));
        }

        [Fact]
        public async Task AUrlOnlyLocationHasItsParentUrlAsParent()
        {
            // The last path segment is dropped, so /sites/a/Docs has /sites/a as its parent.
            var parent = await new SharePointLocationInformation(Host + "/sites/a/Docs").GetParentLocationInformation();

            Assert.Equal(Host + "/sites/a", ((SharePointLocationInformation)parent).LocationUrl);
        }
    }
}
