/*
 * Exercises GetterFactory, which turns a Getter XML element into an object whose GetValueAsync
 * reads from an item's field values. Nested Getter elements form a chain. FieldValue reads the
 * named field, EnsureAbsoluteUrl puts its Authority before a relative value, and PostFix appends
 * its Value. Value and Item are minimal IFieldValue and IFieldValuesItem implementations that hold
 * one field each.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.Controllers.DataSource.Getters;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Xunit;

namespace Cytefen.Connect.Controllers.Tests
{
    public class GetterTests
    {
        /// <summary>
        /// GetValue and GetDisplayValue both return the same object; SetValue throws, so any getter
        /// that tried to write through it would fail the test.
        /// </summary>
        private sealed class Value : IFieldValue
        {
            private readonly object _value;
            public Value(object value) => _value = value;
            public IField Field => null;
            public Task<object> GetDisplayValue() => Task.FromResult(_value);
            public Task SetValue(object value) => throw new NotSupportedException();
            public Task<object> GetValue() => Task.FromResult(_value);
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        }

        private sealed class Item : IFieldValuesItem
        {
            /// <summary>
            /// Each item carries exactly one field, so asking for any other name finds nothing in
            /// FieldValues.
            /// </summary>
            public Item(string field, object value) => FieldValues = new Dictionary<string, IFieldValue> { { field, new Value(value) } };
            public IReadOnlyDictionary<string, IFieldValue> FieldValues { get; }
        }

        private static XElement Schema(string inner) => XElement.Parse(inner);

        [Fact]
        public async Task LinkListGetterChainBuildsAbsoluteLibraryUrlFromItemField()
        {
            // The chain a company link list stores: PostFix(EnsureAbsoluteUrl(FieldValue)).
            var schema = Schema(
                "<Getter Type='PostFix' Value='/Shared%20Documents/ '>" +
                "  <Getter Type='EnsureAbsoluteUrl' Authority='https://contoso.sharepoint.com'>" +
                "    <Getter Type='FieldValue' Field='SiteUrl' />" +
                "  </Getter>" +
                "</Getter>");

            var relative = await GetterFactory.CreateGetter(schema).GetValueAsync(new Item("SiteUrl", "/sites/p1"));
            var absolute = await GetterFactory.CreateGetter(schema).GetValueAsync(new Item("SiteUrl", "https://other.sharepoint.com/sites/p2"));

            // The PostFix "/Shared%20Documents/ " ends up URL-decoded and without its trailing
            // slash and space. A SiteUrl that is already absolute keeps its own host instead of
            // taking the Authority.
            Assert.Equal("https://contoso.sharepoint.com/sites/p1/Shared Documents", relative);
            Assert.Equal("https://other.sharepoint.com/sites/p2/Shared Documents", absolute);
        }

        [Fact]
        public async Task FieldValueGetterRejectsMissingOrEmptyFields()
        {
            var getter = GetterFactory.CreateGetter(Schema("<Getter Type='FieldValue' Field='SiteUrl' />"));

            // A missing field and an empty value both throw; ThrowsAsync<Exception> demands
            // exactly Exception, not a subclass of it.
            await Assert.ThrowsAsync<Exception>(() => getter.GetValueAsync(new Item("Other", "/x")));
            await Assert.ThrowsAsync<Exception>(() => getter.GetValueAsync(new Item("SiteUrl", "")));
        }

        [Fact]
        public async Task FactoryKnowsCurrentUserAndRejectsUnknownTypes()
        {
            // CurrentUser is called without an item and yields an empty string here; an unknown
            // Type fails in the factory itself, before any value is read.
            Assert.Equal("", await GetterFactory.CreateGetter(Schema("<Getter Type='CurrentUser' />")).GetValueAsync());
            Assert.Throws<NotSupportedException>(() => GetterFactory.CreateGetter(Schema("<Getter Type='Nope' />")));
        }
    }
}
