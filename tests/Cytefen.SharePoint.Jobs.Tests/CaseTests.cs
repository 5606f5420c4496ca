/*
 * Runs the create-case flow against the tenant. A customer is added first so that the lookup field
 * has a choice. Then the case list's first view supplies the form fields, and a case item, its
 * folder and a logged mail follow. CaseController is used statically, so its DataSourceProvider
 * must be assigned before any other call to it.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Xunit;

namespace Cytefen.SharePoint.Jobs.Tests
{
    /// <summary>The create-case form: the case list's edit fields through FileController.ConvertFieldsAsync, the case item
    /// created through CaseController, its folder in the case library, and the mail logged into it.</summary>
    public class CaseTests
    {
        public CaseTests()
        {
            StandIn.Ensure();
        }

        /// <summary>
        /// CaseController reads a list's address from a Location element with a LocationUrl child,
        /// so this helper wraps a URL in that shape.
        /// </summary>
        private static XElement Location(string url) => new XElement("Location", new XElement("LocationUrl", url));

        [Fact]
        public async Task ACaseAndItsFolderAreCreatedFromAMailWithTheFormsFields()
        {
            // DataSourceProvider is static state on CaseController. Assigning it first is what
            // lets GetCaseListDataSource reach the tenant's data sources.
            CaseController.DataSourceProvider = await StandIn.DataSourcesAsync();
            var customersXml = Location(StandIn.Sales + "/Lists/Customers");
            var customersSource = CaseController.GetCaseListDataSource(customersXml);
            var customers = await CaseController.GetCaseListContainerAsync(customersXml, customersSource);
            // Adding "Contoso" to Customers is what gives the CaseCustomer lookup below a choice
            // to pick.
            await CaseController.CreateCaseItemAsync(customers, customersSource, new System.Collections.Generic.Dictionary<string, object> { ["Title"] = "Contoso" });

            var caseListXml = Location(StandIn.Sales + "/Lists/CaseList");
            var dataSource = CaseController.GetCaseListDataSource(caseListXml);
            var caseList = await CaseController.GetCaseListContainerAsync(caseListXml, dataSource);
            var view = (await CaseController.GetCaseListContainerViewsAsync(caseList, dataSource)).First();
            // ConvertFieldsAsync turns the view's list fields into form fields. The Lookup field
            // comes back as a LookupField whose LookupChoices are the Customers items.
            var formFields = await FileController.ConvertFieldsAsync(view.Fields.ToList());

            var customer = (LookupField)formFields.Single(f => f.Name == "CaseCustomer");
            Assert.True(customer.Required);
            var contoso = customer.LookupChoices.Single(c => c.DisplayValue == "Contoso");
            Assert.Equal(new[] { "Open", "Closed" }, formFields.Single(f => f.Name == "CaseStatus").ChoiceFieldValues);

            var subject = "Order 42 from Contoso";
            // The lookup is set with the chosen item's id as an int, so the choice's string Id is
            // parsed. CaseStatus must be one of Open or Closed.
            var newCase = await CaseController.CreateCaseItemAsync(caseList, dataSource, new System.Collections.Generic.Dictionary<string, object>
            {
                ["Title"] = subject, ["CaseCustomer"] = int.Parse(contoso.Id), ["CaseStatus"] = "Open",
            });
            Assert.Equal(subject, await newCase.FieldValues["Title"].GetValue());

            // The case folder is named after the mail subject, and the mail is then uploaded into
            // it as subject plus ".msg".
            var folder = await new FolderOperations().CreateFolder(StandIn.Documents, subject);
            Assert.True(folder.isSuccess, folder.message);
            var logged = await new UploadFile().UploadSingleFileAsync(StandIn.Documents + "/" + subject, subject + ".msg", Encoding.UTF8.GetBytes("Subject: " + subject));
            Assert.Equal(BaseTypes.UploadStatus.Created, logged.Status);
        }
    }
}
