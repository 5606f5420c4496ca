/*
 * Checks that three query builders turn filter criteria into their target formats: a paged CAML
 * view, the JSON body of a search request, and a REST $filter string. The CAML and REST builders
 * get a dictionary of field descriptions, and the field a criterion names is looked up in it. The
 * CAML test walks the produced XML element by element. The search test parses the built JSON and
 * reads its "request" object. The REST test compares the whole query string.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Browsing.Search.Query.Builders.SearchBuilder;
using Cytefen.Restful.Shenanigans.Browsing.Web.Query.Builders.RestBuilder;
using Cytefen.Restful.Shenanigans.Browsing.Web.Schema;
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Cytefen.Restful.Shenanigans.Tests
{
    public class QueryBuilderTests
    {
        /// <summary>
        /// Parses one Field schema element into a FieldInformation; the CAML test then keys these
        /// by InternalName, the name its criteria refer to.
        /// </summary>
        private static FieldInformation Field(string schemaXml) =>
            FieldInformation.RestXmlFactory.CreateFieldInformationByFieldSchemaElement(XElement.Parse(schemaXml));

        [Fact]
        public void CamlViewTurnsCriteriaIntoAPagedWhereWithLookupIdsAndUtcDates()
        {
            // Each field type makes its criterion render differently: plain text, a user lookup,
            // and a date.
            var fields = new[]
            {
                Field(@"<Field Type=""Text"" Name=""Title"" />"),
                Field(@"<Field Type=""User"" Name=""Author"" />"),
                Field(@"<Field Type=""DateTime"" Name=""Modified"" />")
            }.ToDictionary(f => f.InternalName);

            // The assertions below show how three criteria under one And are nested:
            // And(And(BeginsWith, Eq), Gt), with the earlier pair inside and the last criterion at
            // the outer level.
            var filter = new CombineFilterCriteria(CombineOperator.And,
                new FieldFilterCriteria("Title", FilterOperator.BeginsWith, "Inv"),
                new FieldFilterCriteria("Author", FilterOperator.Equals, 7),
                new FieldFilterCriteria("Modified", FilterOperator.GreaterThan, new DateTime(2024, 1, 15, 10, 0, 0, DateTimeKind.Utc)));

            // The row limit of 30 is asked for, and the RowLimit element must also carry
            // Paged="TRUE".
            var view = CamlViewBuilder.CreateView(fields, filter, rowLimit: 30);

            Assert.Equal("TRUE", (string) view.Element("RowLimit").Attribute("Paged"));
            var where = view.Element("Query").Element("Where");
            var and = where.Element("And");
            var inner = and.Element("And");
            Assert.Equal("Inv", (string) inner.Element("BeginsWith").Element("Value"));
            var authorEq = inner.Element("Eq");
            // The user value 7 is compared by lookup id as an Integer, so the author is matched by
            // id and not by display name.
            Assert.Equal("TRUE", (string) authorEq.Element("FieldRef").Attribute("LookupId"));
            Assert.Equal("Integer", (string) authorEq.Element("Value").Attribute("Type"));
            // The UTC DateTime is written in ISO 8601 form with a trailing Z and no fractional
            // seconds.
            Assert.Equal("2024-01-15T10:00:00Z", (string) and.Element("Gt").Element("Value"));

            // A criterion naming a field missing from the dictionary is refused with
            // ArgumentException instead of being emitted.
            Assert.Throws<ArgumentException>(() => CamlViewBuilder.CreateView(fields, new FieldFilterCriteria("Nope", FilterOperator.Equals, "x")));
        }

        [Fact]
        public void SearchRequestCarriesRequiredFieldsDefaultPagingAndTheFilterAsRefinementFilter()
        {
            var query = new SearchQuery
            {
                SelectFields = new[] { "path", "Title" },
                SelectRefiners = new string[0],
                Filter = new FieldFilterCriteria("DocumentType", FilterOperator.Equals, "Contract")
            };

            var properties = SearchQueryBuilder.CreatePagedSearchExpression(query);
            // The paged expression supplies its own RowLimit, which is passed back to Build
            // together with start row 0.
            var request = (JObject) JObject.Parse(SearchByQueryPropertiesBuilder.Build(properties, 0, properties.RowLimit))["request"];

            Assert.Equal("Microsoft.Office.Server.Search.REST.SearchRequest", (string) request["__metadata"]["type"]);
            Assert.Equal("*", (string) request["Querytext"]);
            // Required properties come first; the requested "path" does not appear again beside
            // "Path", so it counts as the same property despite its case.
            Assert.Equal(new[] { "Path", "IsContainer", "contentclass", "DocId", "DefaultEncodingURL", "Title" },
                request["SelectProperties"]["results"].Select(t => (string) t));
            // An Equals criterion becomes a refinement filter written as field:equals("value").
            Assert.Equal(new[] { "DocumentType:equals(\"Contract\")" }, request["RefinementFilters"]["results"].Select(t => (string) t));
            // The query set no row limit, so 50 is the default page size.
            Assert.Equal(50, (int) request["RowLimit"]);
            Assert.Equal(0, (int) request["StartRow"]);
        }

        [Fact]
        public void WebQueryTextValuesKeepAmpersandHashPlusAndPercentInTheQueryString()
        {
            var query = RestQueryBuilder.CreateQuery(WebBrowsingSchemaProvider.GetWebFields(),
                new FieldFilterCriteria("Title", FilterOperator.Contains, "R&D #1+2%"));

            // Contains maps to substringof(value, field); &, #, + and % become %26, %23, %2B and
            // %25, so none of them is read as a query-string delimiter or escape, while the space
            // stays as is.
            Assert.Equal("$filter=substringof('R%26D %231%2B2%25', Title)", query);
        }
    }
}
