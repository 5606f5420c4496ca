/*
 * Checks how search queries are built. The first test has SearchViewFilterBuilder turn view-filter
 * XML into criteria, using the search fields, and RefinementFilterBuilder render the criteria as a
 * refinement expression. The second test shows how chosen refiner values combine. The third test
 * has CreatePagedSearchExpression merge a view's row limit, select properties, refiners and own
 * filter with the query's free text and filter.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Refiner;
using Cytefen.LocationData.SharePoint.Query.Builders.SearchBuilder;
using Cytefen.LocationData.SharePoint.Query.Builders.SearchBuilder.SharePoint;
using Cytefen.LocationData.SharePoint.Schema.Search;
using Cytefen.LocationData.SharePoint.Schema.Search.Query;
using Cytefen.LocationData.SharePoint.Search.Refiners;
using Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues;
using Xunit;

namespace Cytefen.LocationData.SharePoint.Tests
{
    public class SearchQueryTests
    {
        [Fact]
        public async Task ViewFilterXmlBecomesARefinementFilter()
        {
            // The fields are needed so that each Field attribute in the XML resolves to a known
            // search field.
            var fields = await DataSourceTests.CreateDataSource().GetSearchFields();
            var filterXml = XElement.Parse(
                "<RefinerFilter><Or>" +
                "<RefinerFilterCriteria Field='FileType' Operator='equals'><Value>docx</Value></RefinerFilterCriteria>" +
                "<Not><RefinerFilterCriteria Field='Size' Operator='&gt;='><Value>10</Value></RefinerFilterCriteria></Not>" +
                "</Or></RefinerFilter>");

            // Or maps to or(), Not maps to not(), and each criterion becomes Field:operator(...).
            var filter = SearchViewFilterBuilder.Build(filterXml, fields);

            // A >= operator becomes an open-ended range from 10 to max marked "ge", and the equals
            // value is quoted.
            Assert.Equal("or(FileType:equals(\"docx\"),not(Size:range(10, max, from=\"ge\")))",
                RefinementFilterBuilder.BuildFilterExpression(filter));
            // A RefinerFilter with no children gives null rather than an empty expression.
            Assert.Null(SearchViewFilterBuilder.Build(XElement.Parse("<RefinerFilter />"), fields));
        }

        [Fact]
        public void ChosenRefinerValuesAreOredWithinARefinerAndAndedAcrossRefiners()
        {
            var fileType = new SearchRefinerEntry { Name = "FileType" };
            // This entry is set to combine with "and", but it has a single value and renders bare
            // below.
            var author = new SearchRefinerEntry { Name = "DisplayAuthor", CombineOperator = "and" };
            var chosen = new RefinerEntryCollection();
            // Tokens are passed through unchanged into the expression.
            chosen.AddRefiner(new BaseSearchRefinerValue { RefinerEntry = fileType, Token = "\"ǂǂ646f6378\"" });
            chosen.AddRefiner(new BaseSearchRefinerValue { RefinerEntry = fileType, Token = "\"ǂǂ706466\"" });
            chosen.AddRefiner(new BaseSearchRefinerValue { RefinerEntry = author, Token = "\"ǂǂ416e6e\"" });

            // RefinerOperator.And joins the groups, one group for each entry.
            var filter = RefinementFilterBuilder.BuildFilterExpression(new RefinerEntryCollectionCriteria(chosen, RefinerOperator.And));

            // The two FileType values are wrapped in or(). The single author value appears alone,
            // and the groups keep the order in which they were added.
            Assert.Equal("and(or(FileType:\"ǂǂ646f6378\",FileType:\"ǂǂ706466\"),DisplayAuthor:\"ǂǂ416e6e\")", filter);
        }

        [Fact]
        public async Task SearchRequestTakesTheViewsLimitsFieldsRefinersAndFilterPlusTheQuery()
        {
            var dataSource = DataSourceTests.CreateDataSource();
            var views = await dataSource.GetSearchViews();
            var fields = await dataSource.GetSearchFields();
            // The query supplies free text, a filter of its own and the Documents view.
            var query = new LocationDataQuery
            {
                FreeTextFilter = "offer",
                Filter = new FieldRefinerCriteria(fields["FileType"], RefinerOperator.Equals, "pdf"),
                Options = new QueryOptions { View = views.Single(v => v.InternalName == "Documents") }
            };

            var properties = SearchQueryBuilder.CreatePagedSearchExpression(query, null);

            Assert.Equal("offer", properties.QueryText);
            // The row limit of 50 comes from the Documents view.
            Assert.Equal(50, properties.RowLimit);
            Assert.True(properties.TrimDuplicates);
            // The selected properties include ListItemID and the view's Size field, but not
            // DocIcon.
            Assert.Contains("ListItemID", properties.SelectProperties);
            Assert.Contains("Size", properties.SelectProperties);
            Assert.DoesNotContain("DocIcon", properties.SelectProperties);
            // The refiners listed are those of the Documents view, in its order.
            Assert.Equal(new[] { "FileType", "DisplayAuthor", "LastModifiedTime" }, properties.Refiners);
            // The view's own filter comes first and the query's filter second, as two separate
            // refinement filters rather than one combined expression.
            Assert.Equal(new[] { "IsDocument:equals(\"true\")", "FileType:equals(\"pdf\")" }, properties.RefinementFilters);
        }
    }
}
