using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.Common.Constants;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.LocationData.Abstraction.Location;
using Newtonsoft.Json;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// The files tab of a selected contact in the contacts list: the documents stored for the
    /// contact (EmailController.CreateContactDocumentAsync saves each logged mail with the
    /// contact id as partition key), beside CompanyTabContainer's company documents.
    /// </summary>
    public partial class ContactTabContainer : UserControl
    {
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;

        public ContactTabContainer()
        {
            InitializeComponent();
        }

        public ContactFileDetailsViewModel ContactFileDetailsViewModel { get; } = new ContactFileDetailsViewModel();

        /// <summary>
        /// Fetches the contact's documents for the current customer, then shows either the grid
        /// or the "No files found." text.
        /// </summary>
        public async Task LoadFileTabAsync(string contactId)
        {
            var apiUrl = "api/ContactDocument/GetContactDocumentsByPartitionKey/" + CytefenConnectContext.Instance.CustomerId + "/" + contactId;
            var httpUtility = new HttpResponseUtilities(CytefenCommonConstants.ApiName.OutlookAddIn, apiUrl, CytefenConnectContext.Instance.ConnectedCompanyId);
            string serializedResponse = await httpUtility.GetResponseAsStringAsync();
            var contactFiles = JsonConvert.DeserializeObject<List<ContactFileDetails>>(serializedResponse);
            if (contactFiles != null && contactFiles.Count > 0)
            {
                ContactFileDetailsViewModel.ContactFileResults = new ObservableCollection<ContactFileDetails>(contactFiles);
                ContactFilesResults.Visibility = Visibility.Visible;
                txtBlockNoFiles.Visibility = Visibility.Collapsed;
            }
            else
            {
                ContactFilesResults.Visibility = Visibility.Collapsed;
                txtBlockNoFiles.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Lists the cases whose ContactPersonID is the contact's UID, each as its case number and
        /// title, or shows "No cases found." (also when the case lists can't be read, e.g. without
        /// the case module).
        /// </summary>
        public async Task LoadCasesTabAsync(string contactUid)
        {
            var cases = new List<string>();
            try
            {
                foreach (var caseItem in (await CaseController.GetContactCasesAsync(contactUid)).SelectMany(x => x.CaseItems))
                {
                    cases.Add($"{await FieldTextAsync(caseItem, "CaseNo")} {await FieldTextAsync(caseItem, "Title")}".Trim());
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {methodName}", nameof(LoadCasesTabAsync));
            }

            ContactCasesResults.ItemsSource = cases;
            txtBlockNoCases.Visibility = cases.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        private static async Task<string> FieldTextAsync(IHandlerItem caseItem, string fieldName)
        {
            return caseItem.FieldValues.TryGetValue(fieldName, out var fieldValue) ? (await fieldValue.GetDisplayValue())?.ToString() : string.Empty;
        }
    }
}
