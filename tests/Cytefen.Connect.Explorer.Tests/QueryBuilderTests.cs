/*
 * Tests FilterBuilder.BuildFilter, which walks a filter element recursively. A comparison element
 * such as Eq or Contains becomes criteria on the field named by its Field child, looked up by
 * internal name in the dictionary passed in. And and Or become CombineFilterCriteria over their
 * two children. A comparison without a Value child uses the search term instead. An unknown
 * operator or field yields null, and a combine whose other side yields nothing returns the
 * remaining criteria alone. TestField provides an internal name and otherwise empty, fixed
 * answers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.Explorer.Query.Builders.Filters;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Xunit;

namespace Cytefen.Connect.Explorer.Tests
{
    /// <summary>
    /// A favourite's XML query filter turned into LocationData criteria. FilterBuilder.BuildFilter
    /// is what CytefenQueryBuilder.CreateBaseFilterCriteria runs on the Filter's first child;
    /// CytefenQueryBuilder itself does not load under Mono (its logger is typed by the WPF screen,
    /// CytefenExplorerModal, and PresentationFramework is missing there).
    /// </summary>
    public class QueryBuilderTests
    {
        /// <summary>
        /// Keyed by internal name, the form the filter's Field Name attribute uses; Assert.Same
        /// below checks that the criteria hold these very instances.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, IField> Fields = new Dictionary<string, IField>
        {
            ["Title"] = new TestField("Title"),
            ["Customer"] = new TestField("Customer")
        };

        [Fact]
        public void FavouriteFilterBuildsCombinedCriteriaAndUsesTheSearchTermWhereNoValueIsGiven()
        {
            var filter = XElement.Parse("<And><Eq><Field Name='Title'/><Value>Report</Value></Eq><Contains><Field Name='Customer'/></Contains></And>");

            // An And with two buildable children gives a CombineFilterCriteria that lists them in
            // document order, so index 0 is Title and index 1 is Customer.
            var criteria = (CombineFilterCriteria)FilterBuilder.BuildFilter(filter, Fields, "Acme");

            Assert.Equal(CombineOperator.And, criteria.CombineOperator);
            var title = (FieldFilterCriteria)criteria.FilterCriteria[0];
            var customer = (FieldFilterCriteria)criteria.FilterCriteria[1];
            Assert.Same(Fields["Title"], title.Field);
            Assert.Equal(FilterOperator.Eq, title.FilterOperator);
            Assert.Equal("Report", title.Value);
            Assert.Same(Fields["Customer"], customer.Field);
            Assert.Equal(FilterOperator.Contains, customer.FilterOperator);
            // The Contains has no Value child, so it took the search term "Acme".
            Assert.Equal("Acme", customer.Value);
        }

        [Fact]
        public void CombineKeepsTheOtherSideWhenOneSideHasNoValue()
        {
            var filter = XElement.Parse("<Or><Eq><Field Name='Title'/><Value>Report</Value></Eq><Contains><Field Name='Customer'/></Contains></Or>");

            // The Contains has no Value and the search term is empty, so it drops out and the Or
            // returns the Title criteria directly instead of a combine.
            var criteria = (FieldFilterCriteria)FilterBuilder.BuildFilter(filter, Fields, string.Empty);

            Assert.Equal("Report", criteria.Value);
        }

        [Fact]
        public void LookupIdFieldGivesLookupCriteriaAndAnUnknownOperatorOrFieldDropsTheCondition()
        {
            // LookupId='TRUE' on the Field element turns the Eq into LookupFieldFilterCriteria
            // with the value "7".
            var lookup = FilterBuilder.BuildFilter(XElement.Parse("<Eq><Field Name='Customer' LookupId='TRUE'/><Value>7</Value></Eq>"), Fields, string.Empty);

            Assert.Equal("7", Assert.IsType<LookupFieldFilterCriteria>(lookup).Value);
            // Like is not an operator the builder handles and "Missing" is not in Fields; both
            // give null instead of throwing.
            Assert.Null(FilterBuilder.BuildFilter(XElement.Parse("<Like><Field Name='Title'/><Value>x</Value></Like>"), Fields, string.Empty));
            Assert.Null(FilterBuilder.BuildFilter(XElement.Parse("<Eq><Field Name='Missing'/><Value>x</Value></Eq>"), Fields, string.Empty));
        }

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
