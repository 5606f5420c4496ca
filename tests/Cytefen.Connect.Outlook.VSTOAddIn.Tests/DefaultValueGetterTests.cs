/*
 * Builds default-value getters from XML with GetterFactory and evaluates them against a
 * DefaultValuesContext that holds contact and file details. One test checks that FirstValue moves
 * on when a getter finds nothing. The other checks that a Conditional getter returns the values of
 * the rule whose file-extension conditions match.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues.Getters;
using Xunit;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Tests
{
    // The getters of the admin's default-value schema that fill a logged file's metadata.
    public class DefaultValueGetterTests
    {
        [Fact]
        public async Task FirstValueFallsBackWhenAnEarlierGetterFindsNothing()
        {
            // The contact details are empty, so ContactPerson gives nothing and FirstValue falls
            // back to the file name.
            var context = new DefaultValuesContext { ContactDetails = new ContactDetails(), FileDetails = new FileDetails { FileName = "Offer.pdf" } };
            var getter = GetterFactory.CreateGetter(XElement.Parse(
                "<FirstValue><ContactValue SourceProperty='ContactPerson' /><FileDetails SourceProperty='FileName' /></FirstValue>"));

            Assert.Equal("Offer.pdf", await getter.GetValueAsync(context));
        }

        [Fact]
        public async Task ConditionalRuleMatchesAnyOfItsFileExtensions()
        {
            // The upper-case "PDF" must match the condition 'pdf'. The first rule has no
            // conditions but is not the one chosen, and the matching rule's value Contract is
            // returned.
            var context = new DefaultValuesContext { FileDetails = new FileDetails { FileExtension = "PDF" } };
            var getter = GetterFactory.CreateGetter(XElement.Parse(
                "<Conditional><Rule><Values><Value>Other</Value></Values></Rule>" +
                "<Rule><Conditions><Condition Type='FileExtension' Value='pdf' /><Condition Type='FileExtension' Value='docx' /></Conditions>" +
                "<Values><Value>Contract</Value></Values></Rule>" +
                "<Rule><Conditions><Condition Type='FileExtension' Value='msg' /></Conditions></Rule></Conditional>"));

            // The value comes back as a sequence of strings, cast here so it can be compared with
            // the single expected value.
            Assert.Equal(new[] { "Contract" }, (IEnumerable<string>)await getter.GetValueAsync(context));
        }
    }
}
