/*
 * Checks ValidateFields on three dialog models. A true result means errors were found and a false
 * result means the form is valid. After each call, the Errors helper reads the messages stored for
 * one property through INotifyDataErrorInfo. The company-link tests show that the set of required
 * fields depends on LinkTypeSelectedValue and, for module links, on the chosen module.
 */
using System.Linq;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Xunit;

namespace Cytefen.Connect.ViewModel.Tests
{
    /// <summary>
    /// The form rules of the company-link, add-company and add-contact dialogs (ValidateFields,
    /// which the dialogs' Save/Create buttons run before anything is written).
    /// </summary>
    public class DialogValidationTests
    {
        /// <summary>
        /// GetErrors may return null for a property without errors, so null becomes an empty array
        /// and Assert.Empty can be used on any property.
        /// </summary>
        private static string[] Errors(System.ComponentModel.INotifyDataErrorInfo form, string property)
        {
            return form.GetErrors(property)?.Cast<string>().ToArray() ?? new string[0];
        }

        [Fact]
        public void CompanyLink_SharePointLink_NeedsTitleAndWellFormedUrl()
        {
            var link = new DialogCompanyLink { LinkTypeSelectedValue = CompanyLinkUiTypes.SharePoint, CompanyLinkUrl = "not-a-url" };

            // True here means the form has errors: the title is missing and "not-a-url" is not
            // well formed.
            Assert.True(link.ValidateFields());
            Assert.Equal(new[] { CytefenResource.RequiredErrorMessage }, Errors(link, nameof(DialogCompanyLink.CompanyLinkTitle)));
            // The url message is a fixed English text, not a resource string.
            Assert.Equal(new[] { "Url is not in valid format." }, Errors(link, nameof(DialogCompanyLink.CompanyLinkUrl)));

            link.CompanyLinkTitle = "Projects";
            link.CompanyLinkUrl = "https://contoso.sharepoint.com/sites/projects";
            // With a title and a well-formed url, no errors are left, so the call returns false.
            Assert.False(link.ValidateFields());
        }

        [Fact]
        public void CompanyLink_AcceptsAnyTopLevelDomainAndPath()
        {
            var link = new DialogCompanyLink { LinkTypeSelectedValue = CompanyLinkUiTypes.SharePoint, CompanyLinkTitle = "Partner", CompanyLinkUrl = "https://partner.de" };
            // A two-letter top-level domain with no path is accepted.
            Assert.False(link.ValidateFields());

            link.CompanyLinkUrl = "https://en.wikipedia.org/wiki/Oslo_(city)";
            // A path containing underscores and parentheses is still a valid url.
            Assert.False(link.ValidateFields());
        }

        [Fact]
        public void CompanyLink_Linklist_AlsoNeedsLocationAndPostfix()
        {
            var link = new DialogCompanyLink { LinkTypeSelectedValue = CompanyLinkUiTypes.Linklist, CompanyLinkTitle = "Cases", CompanyLinkUrl = "https://contoso.sharepoint.com/sites/cases" };

            // Title and url are valid, yet the call still reports errors, because a link list also
            // requires a location and a postfix.
            Assert.True(link.ValidateFields());
            Assert.NotEmpty(Errors(link, nameof(DialogCompanyLink.LocationLookUp)));
            Assert.NotEmpty(Errors(link, nameof(DialogCompanyLink.PostFixValue)));
            // The errors come only from the extra fields; the url itself passes.
            Assert.Empty(Errors(link, nameof(DialogCompanyLink.CompanyLinkUrl)));
        }

        [Fact]
        public void CompanyLink_ModuleLink_NeedsContactTitleOnlyForContactModule()
        {
            var link = new DialogCompanyLink
            {
                LinkTypeSelectedValue = CompanyLinkUiTypes.CytefenModule,
                CompanyLinksCytefenModuleTitle = "Customers",
                CompanyLinksCollectionName = "Customer",
                CytefenModulesSelectedValue = CytefenModuleTypes.Contact
            };

            Assert.True(link.ValidateFields());
            // For the Contact module, the contact title is required.
            Assert.Equal(new[] { CytefenResource.RequiredErrorMessage }, Errors(link, nameof(DialogCompanyLink.CompanyLinksContactTitle)));
            // A module link does not need the plain link title.
            Assert.Empty(Errors(link, nameof(DialogCompanyLink.CompanyLinkTitle)));

            link.CytefenModulesSelectedValue = CytefenModuleTypes.Project;
            // For the Project module, no contact title is needed, so the same form becomes valid.
            Assert.False(link.ValidateFields());
        }

        [Fact]
        public void AddContact_NeedsLastNameAndValidEmail()
        {
            var contact = new DialogAddContactPopUp();

            Assert.True(contact.ValidateFields());
            Assert.NotEmpty(Errors(contact, nameof(DialogAddContactPopUp.LastName)));
            // An empty email gets only the required message, not also the format message.
            Assert.Equal(new[] { CytefenResource.RequiredErrorMessage }, Errors(contact, nameof(DialogAddContactPopUp.Email)));

            contact.LastName = "Nordmann";
            contact.Email = "ola@nordmann";
            Assert.True(contact.ValidateFields());
            // "ola@nordmann" has no dot in its domain, so it fails with the ValidEmail message.
            Assert.Equal(new[] { CytefenResource.ValidEmail }, Errors(contact, nameof(DialogAddContactPopUp.Email)));

            contact.Email = "ola.nordmann@example.no";
            Assert.False(contact.ValidateFields());
        }

        [Fact]
        public void AddContact_AcceptsEmailWithLongTopLevelDomain()
        {
            var contact = new DialogAddContactPopUp { LastName = "Nordmann", Email = "ola@nordmann.online" };

            // The six-letter top-level domain ".online" is accepted.
            Assert.False(contact.ValidateFields());
        }

        [Fact]
        public void AddCompany_NeedsNonBlankName()
        {
            var company = new DialogAddCompanyPopUp { CompanyName = "   " };

            // A name made only of spaces counts as blank.
            Assert.True(company.ValidateFields());
            Assert.NotEmpty(Errors(company, nameof(DialogAddCompanyPopUp.CompanyName)));

            company.CompanyName = "Contoso AS";
            Assert.False(company.ValidateFields());
        }
    }
}
