/*
 * Checks the CAML that CamlViewBuilder writes for a single filter criterion, with fields built
 * from schema XML. Both cases are about the Value element: an IsNull filter must have none, and a
 * number must be formatted the same whatever the thread culture is.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Information.Field;
using Xunit;

namespace Cytefen.Restful.Shenanigans.Tests
{
    /// <summary>
    /// Filtering a list: the filter criteria turned into the CAML view that the list query sends.
    /// </summary>
    public class ListFilterTests
    {
        /// <summary>
        /// Builds field information from one Field schema element; the tests key the results by
        /// internal name, and the criteria name that key.
        /// </summary>
        private static FieldInformation Field(string schemaXml) =>
            FieldInformation.RestXmlFactory.CreateFieldInformationByFieldSchemaElement(XElement.Parse(schemaXml));

        [Fact]
        public void EmptyDateFilterBecomesIsNullWithoutAValue()
        {
            var fields = new[] { Field(@"<Field Type=""DateTime"" Name=""DueDate"" />") }.ToDictionary(f => f.InternalName);

            var view = CamlViewBuilder.CreateView(fields, new FieldFilterCriteria("DueDate", FilterOperator.IsNull, null));

            var isNull = view.Element("Query").Element("Where").Element("IsNull");
            Assert.Equal("DueDate", (string) isNull.Element("FieldRef").Attribute("Name"));
            // No Value element at all, not an empty one.
            Assert.Null(isNull.Element("Value"));
        }

        [Fact]
        public void DecimalNumberFilterIsWrittenWithADotWhateverTheCulture()
        {
            var fields = new[] { Field(@"<Field Type=""Number"" Name=""Amount"" />") }.ToDictionary(f => f.InternalName);
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 1.5 as "1,5", so culture-sensitive formatting would fail the assert
            // below.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var view = CamlViewBuilder.CreateView(fields, new FieldFilterCriteria("Amount", FilterOperator.GreaterThan, 1.5));

                Assert.Equal("1.5", (string) view.Element("Query").Element("Where").Element("Gt").Element("Value"));
            }
            finally
            {
                // Restored in finally, so a failing assert does not leave German culture on the
                // thread for later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
