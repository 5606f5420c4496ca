/*
 * Tests two rules of the create-case form. FileController.ConvertFieldsAsync turns the case view's
 * schema fields into form fields in schema order. It drops read-only fields, picks the class by
 * field type (LookupField for a lookup, UserField for a user field) and keeps a reference to the
 * schema field. NumericalInput.IsNumerical decides what text a number field accepts. The cases
 * here pin digits with an optional leading minus and at most one dot, an empty string, and no
 * comma.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Xunit;
using SchemaField = Cytefen.LocationData.Abstraction.Schema.Information.IField;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Tests
{
    // Rules of the create-case form ("create a case") that run without WPF.
    public class CaseRulesTests
    {
        /// <summary>
        /// A settable IField; GetLookupContainer throws, so the lookup field's empty choice list
        /// below shows that a failed container read is absorbed instead of failing the conversion.
        /// </summary>
        private sealed class Schema : SchemaField
        {
            public string Title { get; set; }
            public string InternalName { get; set; }
            public string TypeAsString { get; set; }
            public IReadOnlyList<string> Choices { get; set; }
            public bool AllowMultipleValues { get; set; }
            public bool ReadOnly { get; set; }
            public bool Required { get; set; }
            public bool Sortable => true;
            public string DefaultValue => null;
            public IReadOnlyList<FilterOperator> SupportedFilterOperators => new FilterOperator[0];
            public IReadOnlyList<RefinerOperator> SupportedRefinerOperators => new RefinerOperator[0];
            public Task<IContainerLocation> GetLookupContainer() => throw new NotImplementedException();
        }

        [Fact]
        public async Task TheCaseViewsSchemaBecomesTheFormsFieldsWithoutReadOnlyOnesAndWithAnUnreadableLookupKept()
        {
            var schema = new List<SchemaField>
            {
                new Schema { InternalName = "Title", Title = "Title", TypeAsString = "Text", Required = true },
                new Schema { InternalName = "CaseNo", Title = "Case number", TypeAsString = "Text", ReadOnly = true },
                new Schema { InternalName = "Status", Title = "Status", TypeAsString = "Choice", Choices = new[] { "Open", "Closed" } },
                new Schema { InternalName = "L0_CytefenContactLookup1", Title = "Contact", TypeAsString = "Lookup" },
                new Schema { InternalName = "Team", Title = "Team", TypeAsString = "UserMulti", AllowMultipleValues = true },
            };

            var fields = await FileController.ConvertFieldsAsync(schema);

            // CaseNo is read-only and is left out; the other four keep their schema order.
            Assert.Equal(new[] { "Title", "Status", "L0_CytefenContactLookup1", "Team" }, fields.Select(f => f.Name));
            Assert.True(fields[0].Required);
            Assert.Equal("Text", fields[0].Type);
            // LocationDataField is the very schema object passed in.
            Assert.Same(schema[0], fields[0].LocationDataField);
            Assert.Equal(new[] { "Open", "Closed" }, fields[1].ChoiceFieldValues);
            Assert.Empty(Assert.IsType<LookupField>(fields[2]).LookupChoices);
            // AllowMultipleValues on the UserMulti schema field carries over as AllowMultiple.
            Assert.True(Assert.IsType<UserField>(fields[3]).AllowMultiple);
        }

        [Fact]
        public void NumberFieldsTakeOnlyWhatTheSharePointNumberFieldReadsAsANumber()
        {
            // An empty string counts as numerical, and so does a number ending in a dot such as
            // "7.".
            foreach (var text in new[] { "", "12", "-3.5", "7." })
            {
                Assert.True(NumericalInput.IsNumerical(text), text);
            }

            // A comma would be read as a thousands separator (1,5 -> 15).
            foreach (var text in new[] { "1,5", "a", "1.2.3", "--1", "1-" })
            {
                Assert.False(NumericalInput.IsNumerical(text), text);
            }
        }
    }
}
