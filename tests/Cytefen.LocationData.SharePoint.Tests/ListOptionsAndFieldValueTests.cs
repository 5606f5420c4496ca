/*
 * Checks two parts of SharePoint list handling. ListOptions.CreateFromXml reads the List section
 * of the settings and falls back to defaults for anything missing, including an empty element or a
 * null element. The second test builds a list item from a handler and a raw row dictionary, then
 * lets CreateFieldValueCollection make one typed value for each field from its TypeAsString. It
 * checks that typed values come from the raw columns, and that a value reports itself writable
 * only after SetValue was called on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Abstraction;
using Cytefen.LocationData.SharePoint.List;
using Cytefen.LocationData.SharePoint.List.FieldValues.LookupValues;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Options;
using Cytefen.Restful.Shenanigans.Information.Item;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Cytefen.LocationData.SharePoint.Tests
{
    public class ListOptionsAndFieldValueTests
    {
        [Fact]
        public void ListOptionsComeFromTheSettingsListSectionWithDefaultsForWhatIsMissing()
        {
            // Each child of List fills one option group, and every group here sets only part of
            // its options.
            var options = ListOptions.CreateFromXml(XElement.Parse(
                "<Settings><List>" +
                "<CytefenLookup><ContactLookupFields /><DisableForFields><Field Name='Customer' /></DisableForFields></CytefenLookup>" +
                "<Schema><HiddenEditFields><Field Name='Secret' /></HiddenEditFields></Schema>" +
                "<Metadata AllowRequiredFileFieldValuesToBeEmpty='false' />" +
                "<DocumentLinks IncrementVersion='true'><Exceptions><Exception>Cases</Exception></Exceptions></DocumentLinks>" +
                "</List></Settings>"));
            var defaults = ListOptions.CreateFromXml(null);

            // ContactLookupFields is present but empty, which still yields the three default
            // contact fields.
            Assert.Equal(new[] { "Email", "Email2", "Email3" }, options.CytefenAutoComplete.ContactLookupFields);
            Assert.Equal(new[] { "Customer" }, options.CytefenAutoComplete.DisableForFields);
            // The result is exactly the configured Secret, with no default hidden fields added.
            Assert.Equal(new[] { "Secret" }, options.Schema.HiddenEditFields);
            Assert.False(options.Metadata.AllowRequiredFileFieldValuesToBeEmpty);
            Assert.True(options.DocLinks.IncrementVersion);
            Assert.Equal(new[] { "Cases" }, options.DocLinks.Exceptions);
            // Null XML yields ListSchema.DefaultHiddenEditFields, with empty file fields allowed
            // and version increment off.
            Assert.Equal(ListSchema.DefaultHiddenEditFields, defaults.Schema.HiddenEditFields);
            Assert.True(defaults.Metadata.AllowRequiredFileFieldValuesToBeEmpty);
            Assert.False(defaults.DocLinks.IncrementVersion);
        }

        [Fact]
        public async Task RowValuesBecomeTypedValuesAndOnlySetValuesAreWrittenBack()
        {
            const string list = DataSourceTests.Host + "/sites/a/Lists/Cases";
            var listInformation = new SharePointLocationInformation(SharePointLocationType.List, list,
                DataSourceTests.Host + "/sites/a", DataSourceTests.Host + "/sites/a", list, list);
            // The list handler comes from the data source's item provider, keyed by the list
            // location.
            var handler = DataSourceTests.CreateDataSource().SharePointHandlerItemProvider.GetListHandlerBySharePointLocationInfo(listInformation);
            // The item location carries Id 4, the list URL as both list and folder URL, and the
            // site and web of the list.
            var item = SharePointListItemFactory.CreateHandlerItem(handler,
                new SharePointLocationInformation(SharePointLocationType.ListItem, list + "/4_.000", listInformation.SiteUrl, listInformation.WebUrl, list, list, 4));
            // Display text is stored under a field's name, and the raw value under the name
            // followed by "." or ".value". Lookup and user fields are JSON arrays.
            item.SourceItem = ItemInformationWithMetadata.RestJsonFactory.Create(null, new Dictionary<string, object>
            {
                ["ID"] = "4",
                ["Amount"] = "1,234.5",
                ["Amount."] = "1234.5",
                ["Done"] = "Yes",
                ["Done.value"] = "1",
                ["Due"] = "12/13/2026 11:00 AM",
                ["Due."] = "2026-12-13T10:00:00Z",
                ["Customer"] = JArray.Parse("[{\"lookupId\":3,\"lookupValue\":\"Acme\",\"isSecretFieldValue\":false}]"),
                ["Owner"] = JArray.Parse("[{\"id\":\"6\",\"title\":\"Ann\",\"email\":\"ann@127.0.0.1\"}]")
            });
            // Each field's TypeAsString picks the kind of value created for it: Counter, Number,
            // Boolean, DateTime, Lookup or UserMulti.
            item.CreateFieldValueCollection(new IField[]
            {
                new Field("ID", "Counter"), new Field("Amount", "Number"), new Field("Done", "Boolean"), new Field("Due", "DateTime"),
                new Field("Customer", "Lookup"), new Field("Owner", "UserMulti", allowMultipleValues: true)
            });
            var values = item.FieldValues;

            // The Counter text "4" becomes the integer 4.
            Assert.Equal(4, await values["ID"].GetValue());
            // 1234.5 comes from the raw "Amount." column, not from the display text "1,234.5".
            Assert.Equal(1234.5, await values["Amount"].GetValue());
            Assert.Equal(true, await values["Done"].GetValue());
            // The display text says 11:00 AM, but the typed value is 10:00 UTC from the raw "Due."
            // column.
            Assert.Equal(new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Utc), await values["Due"].GetValue());
            // The display value of a lookup is its lookupValue.
            Assert.Equal("Acme", await values["Customer"].GetDisplayValue());
            // UserItems is read through reflection on the runtime type. Each item is built from
            // the id, title and email of one array entry.
            Assert.Equal("Ann", ((IReadOnlyList<UserItem>)values["Owner"].GetType().GetProperty("UserItems").GetValue(values["Owner"])).Single().Title);

            // A lookup value accepts a LookupItem.
            await values["Customer"].SetValue(new LookupItem { LookupId = 9, LookupValue = "Bolt" });
            // A multi-user value accepts a plain email string.
            await values["Owner"].SetValue("bo@127.0.0.1");

            // A lookup is written back as its LookupId alone, 9, with CanBeWritten true.
            Assert.Equal((true, (object)9), ((ISharePointFieldValue)values["Customer"]).GetSharePointWritableValue());
            // Users are written back as a sequence of the strings that were given.
            Assert.Equal(new[] { "bo@127.0.0.1" }, (IEnumerable<string>)((ISharePointFieldValue)values["Owner"]).GetSharePointWritableValue().Value);
            // Amount was read but never set, so it reports nothing to write.
            Assert.False(((ISharePointFieldValue)values["Amount"]).GetSharePointWritableValue().CanBeWritten);
        }

        /// <summary>
        /// Field stub. Only InternalName, TypeAsString and AllowMultipleValues vary, and
        /// GetLookupContainer throws if anything asks for it.
        /// </summary>
        private sealed class Field : ISharePointField
        {
            public Field(string internalName, string typeAsString, bool allowMultipleValues = false)
            {
                InternalName = internalName;
                TypeAsString = typeAsString;
                AllowMultipleValues = allowMultipleValues;
            }

            public string Title => InternalName;
            public string InternalName { get; }
            public string TypeAsString { get; }
            public IReadOnlyList<string> Choices => null;
            public Task<IContainerLocation> GetLookupContainer() => throw new NotSupportedException();
            public bool AllowMultipleValues { get; }
            public bool ReadOnly => false;
            public bool Required => false;
            public bool Sortable => false;
            public string DefaultValue => null;
            public IReadOnlyList<FilterOperator> SupportedFilterOperators => null;
            public IReadOnlyList<RefinerOperator> SupportedRefinerOperators => null;
            public int FieldTypeKind => 0;
            public string ShowField => null;
            public Guid LookupWebId => Guid.Empty;
            public Guid LookupList => Guid.Empty;
        }
    }
}
