/*
 * Checks how the add-in's query builder turns a favourite's saved XML query into filter, order-by
 * and view-field criteria, using a fixed lookup of two text fields. Field names missing from the
 * lookup are dropped, and a condition without a value takes the search text passed in. A last test
 * checks that a cloned sort list can be changed without touching the list it was cloned from.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.Outlook.VSTOAddIn.Query.Builders;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Sorting;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query.Criteria;
using Xunit;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Tests
{
    // A favourite's saved query (its Query element) as the open-folder view lists a company link with it.
    public class BrowseRulesTests
    {
        /// <summary>
        /// Only Title and Customer are known; any other Field Name, such as Missing below, is not
        /// in this lookup.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, IField> Fields = new Dictionary<string, IField>
        {
            ["Title"] = new TestField("Title"),
            ["Customer"] = new TestField("Customer")
        };

        [Fact]
        public void SavedFilterCombinesConditionsAndComparesTheSearchTextWhereNoValueIsGiven()
        {
            // The Eq condition carries its own value. The Contains condition has no Value element,
            // so it takes the search text.
            var filter = XElement.Parse("<Filter><And><Eq><Field Name='Title'/><Value>Report</Value></Eq><Contains><Field Name='Customer'/></Contains></And></Filter>");

            // The third argument is the search text. With "Acme" both conditions stay, in document
            // order, under a CombineFilterCriteria with the And operator.
            var criteria = (CombineFilterCriteria)CytefenQueryBuilder.CreateBaseFilterCriteria(filter, Fields, "Acme");

            Assert.Equal(Cytefen.LocationData.Query.CombineOperator.And, criteria.CombineOperator);
            Assert.Equal("Report", ((FieldFilterCriteria)criteria.FilterCriteria[0]).Value);
            Assert.Equal("Acme", ((FieldFilterCriteria)criteria.FilterCriteria[1]).Value);
            // Without a search text the second condition drops out and the first stands alone.
            Assert.Equal("Report", ((FieldFilterCriteria)CytefenQueryBuilder.CreateBaseFilterCriteria(filter, Fields, null)).Value);
            // An empty Filter element gives no criteria at all, returned as null.
            Assert.Null(CytefenQueryBuilder.CreateBaseFilterCriteria(XElement.Parse("<Filter/>"), Fields, "Acme"));
        }

        [Fact]
        public void SavedOrderAndColumnsSkipUnknownFields()
        {
            // Asc='TRUE' gives ascending and Asc='false' descending. The unknown Missing field is
            // skipped, and the other fields keep their order.
            var orderBy = CytefenQueryBuilder.CreateOrderByCriteria(XElement.Parse("<OrderBy><Field Name='Customer' Asc='TRUE'/><Field Name='Missing' Asc='TRUE'/><Field Name='Title' Asc='false'/></OrderBy>"), Fields);

            Assert.Equal(new[] { "Customer", "Title" }, orderBy.FieldOrders.Select(o => o.Field.InternalName));
            Assert.Equal(new[] { true, false }, orderBy.FieldOrders.Select(o => o.Order == Cytefen.LocationData.Query.SortOrder.Ascending));
            Assert.Equal(new[] { "Title" }, CytefenQueryBuilder.GetViewFields(XElement.Parse("<ViewFields><Field Name='Title'/><Field Name='Missing'/></ViewFields>"), Fields).Select(f => f.InternalName));
            // When no known field remains, CreateViewFieldsCriteria returns null rather than an
            // empty criteria.
            Assert.Null(CytefenQueryBuilder.CreateViewFieldsCriteria(XElement.Parse("<ViewFields><Field Name='Missing'/></ViewFields>"), Fields));
        }

        // The grid's sort order (the add-in's OrderByList, which the Explorer screen also uses).
        [Fact]
        public void ChangingAFieldsOrderOnACloneLeavesTheOriginalAsItWas()
        {
            var original = new OrderByList();
            original.AddOrUpdateSortCriteria(Fields["Title"], Cytefen.LocationData.Query.SortOrder.Ascending);

            // The clone has its own field orders. AddOrUpdateSortCriteria replaces Title's entry
            // instead of adding a second one, so each list still holds exactly one entry.
            var clone = original.Clone();
            clone.AddOrUpdateSortCriteria(Fields["Title"], Cytefen.LocationData.Query.SortOrder.Descending);

            Assert.Equal(Cytefen.LocationData.Query.SortOrder.Ascending, original.FieldOrders.Single().Order);
            Assert.Equal(Cytefen.LocationData.Query.SortOrder.Descending, clone.FieldOrders.Single().Order);
        }

        /// <summary>
        /// Minimal IField for the lookup: every field has type Text and is sortable, with no
        /// choices, no lookup container and no supported operators.
        /// </summary>
        private sealed class TestField : IField
        {
            public TestField(string internalName)
            {
                InternalName = internalName;
            }

            public string Title => InternalName;
            public string InternalName { get; }
            public string TypeAsString => "Text";
            public IReadOnlyList<string> Choices => new string[0];
            public Task<IContainerLocation> GetLookupContainer() => Task.FromResult<IContainerLocation>(null);
            public bool AllowMultipleValues => false;
            public bool ReadOnly => false;
            public bool Required => false;
            public bool Sortable => true;
            public string DefaultValue => null;
            public IReadOnlyList<FilterOperator> SupportedFilterOperators => new FilterOperator[0];
            public IReadOnlyList<RefinerOperator> SupportedRefinerOperators => new RefinerOperator[0];
        }
    }
}
