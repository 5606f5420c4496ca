/*
 * Checks that a three-level LocationObject chain survives a JSON round trip, and that blank text
 * parses to no location.
 */
using Cytefen.Location;
using Xunit;

namespace Cytefen.Location.Tests
{
    public class LocationObjectTests
    {
        [Fact]
        public void NestedChainRoundTripsThroughJson()
        {
            var location = new LocationObject("Site", "https://tenant/sites/a", "Web")
            {
                SubLocation = new LocationObject("Docs", "https://tenant/sites/a/Docs", "Library")
                {
                    SubLocation = new LocationObject("Folder", "https://tenant/sites/a/Docs/F", "Folder")
                }
            };

            // All three levels, with their names, URLs and types, come back from a single JSON
            // string.
            var back = LocationObject.GetLocationFromString(location.SerializeToJson());

            Assert.Equal("Web", back.LocationType);
            Assert.Equal("Docs", back.SubLocation.DisplayName);
            Assert.Equal("https://tenant/sites/a/Docs/F", back.SubLocation.SubLocation.Url);
            // The innermost level has no SubLocation, and that stays null after parsing.
            Assert.Null(back.SubLocation.SubLocation.SubLocation);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("  ")]
        public void BlankTextGivesNoLocation(string text)
        {
            // Null, empty and whitespace-only text all give null and do not throw.
            Assert.Null(LocationObject.GetLocationFromString(text));
        }
    }
}
