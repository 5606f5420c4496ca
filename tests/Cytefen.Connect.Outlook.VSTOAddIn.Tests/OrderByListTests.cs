using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Sorting;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Xunit;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Tests
{
    // The grid's sort order as a list of field orders (the add-in's copy, which the Explorer screen also uses).
    public class OrderByListTests
    {
        [Fact]
        public void ChangingAFieldsOrderOnACloneLeavesTheOriginalAsItWas()
        {
            var title = new TestField("Title");
            var original = new OrderByList();
            original.AddOrUpdateSortCriteria(title, SortOrder.Ascending);

            var clone = original.Clone();
            clone.AddOrUpdateSortCriteria(title, SortOrder.Descending);

            Assert.Equal(SortOrder.Ascending, original.FieldOrders.Single().Order);
            Assert.Equal(SortOrder.Descending, clone.FieldOrders.Single().Order);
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
