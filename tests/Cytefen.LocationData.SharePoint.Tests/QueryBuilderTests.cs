/*
 * Checks the exact CAML and REST query text that the SharePoint query builders produce from
 * LocationDataQuery objects. The CAML test covers nested Or filters, a CDATA value, a null check,
 * paging, view scope, ordering and view fields. The REST tests cover the default list and web
 * filters, the Contains and BeginsWith function forms, and percent-encoding of special characters
 * in text values.
 */
using System.Xml.Linq;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.Query.Builders.CamlBuilder;
using Cytefen.LocationData.SharePoint.Query.Builders.RestBuilder;
using Cytefen.LocationData.SharePoint.Query.DeafultFilters;
using Cytefen.LocationData.SharePoint.Schema.List.BuiltInFields;
using Cytefen.LocationData.SharePoint.Schema.Web.Fields;
using Xunit;

namespace Cytefen.LocationData.SharePoint.Tests
{
    public class QueryBuilderTests
    {
        [Fact]
        public void CamlViewNestsCombinedFiltersToTheLeftAndCarriesPagingScopeOrderAndFields()
        {
            // In the expected XML, ID is written with Value Type Counter and FileRef with Type
            // Text.
            var id = IdField.Create();
            var fileRef = FileRefField.Create();
            // Three criteria under one Or become two nested Or elements: the first two pair up in
            // the inner one, and the third joins at the outer level.
            var query = new LocationDataQuery(
                new CombineFilterCriteria(CombineOperator.Or,
                    new FieldFilterCriteria(id, FilterOperator.IsEqualTo, 5),
                    new FieldFilterCriteria(fileRef, FilterOperator.Eq, new XCData("/sites/a/Docs/x.docx")),
                    new FieldFilterCriteria(fileRef, FilterOperator.IsNull, null)),
                new[] { new SelectCriteria(id) },
                new[] { new OrderByCriteria(id, SortOrder.Descending) },
                new QueryOptions { RowLimit = 10, ViewScope = "RecursiveAll" });

            // The row limit is marked Paged TRUE, and the XCData value keeps its CDATA section in
            // the output.
            var view = CamlQueryBuilder.CreatePagedQueryExpression(query);

            Assert.Equal(
                "<View Scope=\"RecursiveAll\"><RowLimit Paged=\"TRUE\">10</RowLimit><Query><Where><Or><Or>" +
                "<Eq><FieldRef Name=\"ID\" /><Value Type=\"Counter\">5</Value></Eq>" +
                "<Eq><FieldRef Name=\"FileRef\" /><Value Type=\"Text\"><![CDATA[/sites/a/Docs/x.docx]]></Value></Eq></Or>" +
                "<IsNull><FieldRef Name=\"FileRef\" /></IsNull></Or></Where>" +
                "<OrderBy><FieldRef Name=\"ID\" Ascending=\"FALSE\" /></OrderBy></Query>" +
                "<ViewFields><FieldRef Name=\"ID\" /></ViewFields></View>",
                view.ToString(SaveOptions.DisableFormatting));
            // With no query, the view holds only a paged row limit of 30.
            Assert.Equal("<View><RowLimit Paged=\"TRUE\">30</RowLimit></View>",
                CamlQueryBuilder.CreatePagedQueryExpression(null).ToString(SaveOptions.DisableFormatting));
        }

        [Fact]
        public void RestQueryOfTheDefaultListFilterTitleSearchAndDescendingOrder()
        {
            // The default list filter and the title search are joined with And, and the quote in
            // O'Neil is doubled inside the substringof literal.
            var query = new LocationDataQuery(
                new CombineFilterCriteria(CombineOperator.And, DefaultListFilter.Create(), TitleContainsFilter.Create("O'Neil")),
                new[] { new SelectCriteria(new TitleField()) },
                new[] { new OrderByCriteria(new TitleField(), SortOrder.Desc) });

            Assert.Equal(
                "$filter=((Hidden eq false and (BaseTemplate eq 101 or BaseTemplate eq 109)) and substringof('O''Neil', Title))" +
                "&$select=Title&$orderby=Title desc",
                RestQueryBuilder.BuildQuery(query));
            // The default web filter alone gives a single ne clause on WebTemplate, and an empty
            // query gives an empty string with no $ parts.
            Assert.Equal("$filter=WebTemplate ne 'APP'", RestQueryBuilder.BuildQuery(new LocationDataQuery(DefaultWebFilter.Create())));
            Assert.Equal("", RestQueryBuilder.BuildQuery(new LocationDataQuery()));
        }

        [Fact]
        public void RestBeginsWithFilterUsesFunctionSyntax()
        {
            var query = new LocationDataQuery(new FieldFilterCriteria(new TitleField(), FilterOperator.BeginsWith, "Sales"));

            // BeginsWith puts the field first inside startswith, the reverse of substringof's
            // order.
            Assert.Equal("$filter=startswith(Title, 'Sales')", RestQueryBuilder.BuildQuery(query));
        }

        [Fact]
        public void RestTextValuesKeepAmpersandHashPlusAndPercentInTheQueryString()
        {
            // &, #, + and % become %26, %23, %2B and %25, so R&D #1+2% is sent as R%26D
            // %231%2B2%25; the space is left as it is.
            Assert.Equal("$filter=Title eq 'R%26D %231%2B2%25'",
                RestQueryBuilder.BuildQuery(new LocationDataQuery(new FieldFilterCriteria(new TitleField(), FilterOperator.Eq, "R&D #1+2%"))));
            // The Contains form encodes the same way inside substringof.
            Assert.Equal("$filter=substringof('Q%26A', Title)", RestQueryBuilder.BuildQuery(new LocationDataQuery(TitleContainsFilter.Create("Q&A"))));
        }
    }
}
