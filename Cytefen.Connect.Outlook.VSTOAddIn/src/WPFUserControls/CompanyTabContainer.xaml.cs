/*
 * Loads a company's contact documents from the service API into a Telerik grid and opens a
 * selected document in the panel's embedded browser preview. LoadFileTabAsync builds a request
 * path from the customer id and contact id. It turns the JSON reply into the view model's
 * collection and shows either the grid or a "No files found." text. The preview menu and a row
 * double-click both build the preview URL from the row's WebUrl, FolderUrl and DocumentUrl. Both
 * save the current width in _actualWidth, narrow the tab control and show the preview panel, and
 * the preview's close event restores that saved width. The filter handlers cut the grid's filter
 * menus down to range-style operators.
 */
using Cytefen.Connect.Common.Constants;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using JetBrains.Annotations;
using Microsoft.Toolkit.Diagnostics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using System.Windows.Automation.Peers;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// Interaction logic for CompanyTabContainer.xaml
    /// </summary>
    public partial class CompanyTabContainer : UserControl
    {
        /// <summary>
        /// Read once, when the control is built, from the shared context; both preview paths remove
        /// this prefix from the row's URLs, so they assume WebUrl, DocumentUrl and FolderUrl begin
        /// with it.
        /// </summary>
        readonly string _tenantUrl = CytefenConnectContext.Instance.TenantUrl;
        /// <summary>
        /// Static, so every new instance overwrites the value shared by all instances with the
        /// current app setting.
        /// </summary>
        private static string _serviceApiUrl = string.Empty;
        private static ILogger _logger;


        /// <summary>
        /// Grid width saved just before the tab control is narrowed for a preview;
        /// previewFileView_CloseEvent writes it back to the tab control.
        /// </summary>
        private double _actualWidth;

        public CompanyTabContainer()
        {
            this.InitializeComponent();
            // The value is null if the config file has no such key.
            _serviceApiUrl = ConfigurationManager.AppSettings["ApiServiceHostUrl"];
        }
        public async Task LoadFileTabAsync(string contactId)
        {
            string apiUrl = string.Empty;
            // Both ids are appended as they are, with no encoding: customer "C1" and contact "42"
            // give "api/ContactDocument/GetCompanyDocumentsByPartitionKey/C1/42".
            apiUrl = "api/ContactDocument/GetCompanyDocumentsByPartitionKey/" + CytefenConnectContext.Instance.CustomerId + "/" + contactId;


            var httpUtility = new HttpResponseUtilities(CytefenCommonConstants.ApiName.OutlookAddIn, apiUrl, CytefenConnectContext.Instance.ConnectedCompanyId);
            string serializedResponse = await httpUtility.GetResponseAsStringAsync();
            // A failed request gives an empty body and the JSON literal null gives null; either
            // way the list is null and the "No files found." text is shown.
            var allUserDetailsResponse = JsonConvert.DeserializeObject<List<ContactFileDetails>>(serializedResponse);
            if (allUserDetailsResponse != null && allUserDetailsResponse.Count > 0)
            {
                // A new collection replaces the old one on every load, so rows from an earlier
                // contact never mix with the new ones.
                CompanyFileDetailsViewModel.ContactFileResults = new ObservableCollection<ContactFileDetails>(allUserDetailsResponse);
                CompanyFilesResults.Visibility = Visibility.Visible;
                BorderCompanyFileResults.Visibility = Visibility.Visible;
                txtBlockNoFiles.Visibility = Visibility.Collapsed;

            }
            else
            {
                CompanyFilesResults.Visibility = Visibility.Collapsed;
                BorderCompanyFileResults.Visibility = Visibility.Collapsed;
                txtBlockNoFiles.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Created once per control and never replaced; only its ContactFileResults collection
        /// changes between loads.
        /// </summary>
        public ContactFileDetailsViewModel CompanyFileDetailsViewModel { get; } = new ContactFileDetailsViewModel();
        /// <summary>
        /// A row shape no built code uses; the grid is filled with ContactFileDetails.
        /// </summary>
        public class UserFileResult

        {
            public string ContactName { get; set; }
            public string EmailId { get; set; }
            public string ConversationId { get; set; }
            public DateTime SentReceivedDate { get; set; }
            public string DocumentDirection { get; set; }
            public bool HasAttachment { get; set; }
            public string DocumentUrl { get; set; }
            public string DocumentType { get; set; }
            public string CompanyId { get; set; }
            public string CompanyName { get; set; }
            public string DocumentName { get; set; }
            public string FolderUrl { get; set; }
            public string WebUrl { get; set; }
            public string FileItemGuid { get; set; }
            public string ClientId { get; set; }
        }
        private void PreviewMenu_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected (the menu opened over the grid before any row was clicked)
            // there is nothing to preview.
            var selectedItem = (ContactFileDetails)CompanyFilesResults.SelectedItem;
            if (selectedItem == null)
            {
                return;
            }
            // The row's item id is placed between %7B and %7D, the encoded braces, in the Doc.aspx
            // URL.
            var value = selectedItem.FileItemGuid;
            var allDocumentUrl = selectedItem.DocumentUrl;
            // The extension is the text after the last dot of the whole URL; a URL with no dot
            // yields the entire URL, which falls to the default case.
            var fileExtension = selectedItem.DocumentUrl.Split('.');
            var extensionType = fileExtension[fileExtension.Length - 1];
            var webUrl = selectedItem.WebUrl;
            // Replace web url
            var tenantUrl = _tenantUrl;
            // Throws ArgumentOutOfRangeException if WebUrl is shorter than the tenant URL; with
            // tenant T and WebUrl T + "/sites/A" the result is "/sites/A".
            var relativeUrl = webUrl.Remove(0, tenantUrl.Length);
            var getExtensionType = string.Empty;

            String allDocUrl = selectedItem.DocumentUrl;
            String allFolderUrl = selectedItem.FolderUrl;
            // Takes the first path segment under the web URL: FolderUrl T + "/sites/A/Docs/F" with
            // that WebUrl leaves "/Docs/F", which splits to "", "Docs", "F", giving "Docs". Throws
            // IndexOutOfRangeException when FolderUrl holds nothing past WebUrl.
            var subUrl = allFolderUrl.Replace(webUrl, "").Split('/')[1];
            var docUrl = allDocUrl.Replace(tenantUrl, "");
            var foldUrl = allFolderUrl.Replace(tenantUrl, "");
            // Continuing the example, this yields T +
            // "/sites/A/Docs/Forms/AllItems.aspx?id=/sites/A/Docs/F/x.pdf&parent=/sites/A/Docs/F"
            // followed by the action part.
            String differentExtUrl = webUrl + "/" + subUrl + "/Forms/AllItems.aspx?id=" + docUrl + "&parent=" + foldUrl + "&action = interactivepreview"; ;

            // Replace extension type

            switch (extensionType)
            {
                case "doc":
                    getExtensionType = "";
                    break;
                case "docx":
                    getExtensionType = "";
                    break;
                case "xls":
                    getExtensionType = "";
                    break;
                case "xlsx":
                    getExtensionType = "";
                    break;
                case "ppt":
                    getExtensionType = "";
                    break;
                case "pptx":
                    getExtensionType = "";
                    break;
                case "png":
                    getExtensionType = "";
                    break;
                case "jpg":
                    getExtensionType = "";
                    break;
                case "jpeg":
                    getExtensionType = "";
                    break;
                case "pdf":
                    getExtensionType = "";
                    break;
                case "txt":
                    getExtensionType = "";
                    break;
                case "eml":
                    getExtensionType = "";
                    break;
                default:
                    getExtensionType = "";
                    break;
            }
            string getUrlDisplay = _tenantUrl + getExtensionType + relativeUrl + "/_layouts/15/Doc.aspx?sourcedoc=%7B" + value + "%7D&action=interactivepreview";
            // The preview goes to the panel's own preview control, laid out and shown as a
            // double-click does, so closing it restores the width saved here.
            PreviewFile modal = previewFileView;
            if (string.IsNullOrEmpty(getExtensionType))
            {
                getUrlDisplay = differentExtUrl;
            }
            // Saved before the tab control is narrowed, so closing returns it to the width it had
            // when this preview opened.
            _actualWidth = grdTopBody.ActualWidth;
            tabControl.Width = 550;
            scrollViewerVisibility.Width = 350;
            // Matches the tab control's rendered height so the preview panel lines up beside it.
            scrollViewerVisibility.Height = tabControl.ActualHeight;
            scrollViewerVisibility.Visibility = Visibility.Visible;
            // new Uri throws UriFormatException if the assembled text is not an absolute URI, for
            // example when the tenant URL is empty.
            modal.webBrowserPreview.Source = new Uri(getUrlDisplay);
        }
        private void CompanyFilesResults_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // These width changes run before the click is checked to be on a row, so a
            // double-click on a header or an empty area also narrows the tab control and stores
            // the width for the close handler.
            _actualWidth = grdTopBody.ActualWidth;
            tabControl.Width = 550;
            scrollViewerVisibility.Width = 350;
            scrollViewerVisibility.Height = tabControl.ActualHeight;
            FrameworkElement fe = e.OriginalSource as FrameworkElement;
            // ParentOfType walks up the visual tree from the clicked element, so only clicks that
            // land inside a data row open a preview.
            if (fe != null && fe.ParentOfType<GridViewRow>() != null)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    var selectedItem = (ContactFileDetails)CompanyFilesResults.SelectedItem;
                    if (selectedItem != null)
                    {
                        var value = selectedItem.FileItemGuid;
                        var allDocumentUrl = selectedItem.DocumentUrl;
                        var fileExtension = selectedItem.DocumentUrl.Split('.');
                        var extensionType = fileExtension[fileExtension.Length - 1];
                        var webUrl = selectedItem.WebUrl;
                        // Replace web url
                        var tenantUrl = _tenantUrl;
                        var relativeUrl = webUrl.Remove(0, tenantUrl.Length);
                        var getExtensionType = string.Empty;

                        String allDocUrl = selectedItem.DocumentUrl;
                        String allFolderUrl = selectedItem.FolderUrl;
                        // Same first-segment rule as in PreviewMenu_Click; it throws when
                        // FolderUrl holds nothing past WebUrl.
                        var subUrl = allFolderUrl.Replace(webUrl, "").Split('/')[1];
                        var docUrl = allDocUrl.Replace(_tenantUrl, "");
                        var foldUrl = allFolderUrl.Replace(_tenantUrl, "");
                        String differentExtUrl = webUrl + "/" + subUrl + "/Forms/AllItems.aspx?id=" + docUrl + "&parent=" + foldUrl + "&action = interactivepreview"; ;
                        // Replace extension type
                        switch (extensionType)
                        {
                            case "doc":
                                getExtensionType = "";
                                break;
                            case "docx":
                                getExtensionType = "";
                                break;
                            case "xls":
                                getExtensionType = "";
                                break;
                            case "xlsx":
                                getExtensionType = "";
                                break;
                            case "ppt":
                                getExtensionType = "";
                                break;
                            case "pptx":
                                getExtensionType = "";
                                break;
                            case "png":
                                getExtensionType = "";
                                break;
                            case "jpg":
                                getExtensionType = "";
                                break;
                            case "jpeg":
                                getExtensionType = "";
                                break;
                            case "pdf":
                                getExtensionType = "";
                                break;
                            case "txt":
                                getExtensionType = "";
                                break;
                            case "eml":
                                getExtensionType = "";
                                break;
                            default:
                                getExtensionType = "";
                                break;
                        }
                        string getUrlDisplay = tenantUrl + getExtensionType + relativeUrl + "/_layouts/15/Doc.aspx?sourcedoc=%7B" + value + "%7D&action=interactivepreview";
                        PreviewFile modal = new PreviewFile();
                        if (string.IsNullOrEmpty(getExtensionType))
                        {
                            getUrlDisplay = differentExtUrl;
                        }
                        scrollViewerVisibility.Visibility = Visibility.Visible;
                        // Sets the shared preview control that the close event hides, so both open
                        // paths are undone by the same handler.
                        previewFileView.webBrowserPreview.Source = (new Uri(getUrlDisplay));
                    }
                }
            }
        }
        private void CompanyFilesResults_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {

        }

        /// <summary>
        /// Raised for each column's filter menu; it takes away the equality and null checks and
        /// their "or equal" variants, leaving greater-than and less-than as the default pair so two
        /// conditions form a range.
        /// </summary>
        private void CompanyFilesResults_OnFilterOperatorsLoading(object sender, FilterOperatorsLoadingEventArgs e)
        {
            e.AvailableOperators.Remove(FilterOperator.IsEqualTo);
            e.AvailableOperators.Remove(FilterOperator.IsNotEqualTo);
            e.AvailableOperators.Remove(FilterOperator.IsGreaterThanOrEqualTo);
            e.AvailableOperators.Remove(FilterOperator.IsLessThanOrEqualTo);
            e.AvailableOperators.Remove(FilterOperator.IsNull);
            e.AvailableOperators.Remove(FilterOperator.IsNotNull);
            e.DefaultOperator1 = FilterOperator.IsGreaterThan;
            e.DefaultOperator2 = FilterOperator.IsLessThan;
        }

        private void CompanyFilesResults_OnDistinctValuesLoading(object sender, GridViewDistinctValuesLoadingEventArgs e)
        {
            // Hides the list of distinct values so the column's filter shows only the operator
            // fields.
            e.Column.ShowDistinctFilters = false;
        }

        private void previewFileView_CloseEvent(object sender, EventArgs e)
        {
            scrollViewerVisibility.Visibility = Visibility.Collapsed;
            // Uses whatever width the last open path stored, either the preview menu or the
            // double-click.
            tabControl.Width = _actualWidth;
        }
    }
}
