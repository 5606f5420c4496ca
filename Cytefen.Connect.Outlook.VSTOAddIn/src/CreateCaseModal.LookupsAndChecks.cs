namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Cytefen.Connect.Controllers;
    using Cytefen.Connect.LoggerHelp;
    using Cytefen.Connect.Context;
    using Cytefen.Connect.Controllers.UtilityFunctions;
    using DataProvider.Base;
    using Controller;
    using Cytefen.Connect.Controllers.DataSource;
    using Cytefen.Connect.Controllers.Utility;
    using Cytefen.Connect.DataProvider.Base;
    using Cytefen.Connect.ViewModel.Common;
    using Cytefen.Connect.WpfControls.Common;
    using Cytefen.Connect.WpfControls.ModalPopUps;
    using Newtonsoft.Json;
    using Cytefen.LocationData.Abstraction.HandlerFunctions;
    using Cytefen.LocationData.Abstraction.Location;
    using Cytefen.LocationData.Abstraction.Schema.Information;
    using Cytefen.LocationData.SharePoint.LocationInfo;
    using ViewModel;
    using Cytefen.Restful.Shenanigans.Information.AutoComplete;
    using Cytefen.UrlUtilities;
    using Cytefen.LocationData.Abstraction.DataSource.Functions;
    using Cytefen.SharePoint.Abstractions.Model;
    using Cytefen.LocationData.Abstraction.Query;
    using Cytefen.LocationData.Query;
    using Cytefen.LocationData.Query.Criteria;
    using Cytefen.LocationData.Abstraction.Extensions;
    using Telerik.Windows.Controls;
    using JetBrains.Annotations;

 
    public partial class CreateCaseModal : UserControl
    {
        private static readonly LoggerHelpSingleton LoggerNew = LoggerHelpSingleton.Instance;

       private async Task<List<SearchProject>> FindProjects(string searchText, object sender)
        {
            // This depends on the private field name "_fieldInformation" inside the project field.
            // Renaming that field breaks the lookup, because the autocomplete definition needs the
            // SharePoint schema field instead of the location-data field.
            var internalField = ReflectionHelper.GetPrivateField<Cytefen.SharePoint.Abstractions.Model.IField>(_projectLocationDataField, "_fieldInformation");// because it needs cytefen sharepoint schema field instance
            var autoCompleteDefinition = CytefenAutoCompleteDefinition.Get(internalField);

            var baseServiceUrl = new CytefenUrl(autoCompleteDefinition.TargetWebUrl);
            if (baseServiceUrl.IsRelative)
            {
                // A relative target web URL is resolved against the host URL, which is read from a
                // private field of the data source provider. That field name must stay in step
                // too.
                baseServiceUrl = (CytefenUrl)UrlTools.CombineUrls(ReflectionHelper.GetPrivateField<string>(_dataSourceProvider, "_sharePointHostUrl"), (string)baseServiceUrl);
            }
            var requestUrl = $@"{baseServiceUrl}/Lists/{autoCompleteDefinition.TargetListRootFolderName}"; ;
            var locationInformation = new SharePointLocationInformation(requestUrl);
            var dataSource = _dataSourceProvider.GetDataSourceByLocationInformation(locationInformation);
            var projeContainer = await dataSource.GetContainerLocation(locationInformation);
            var fieldHandlers = await projeContainer.GetLocationHandlerFields();

            // Splits on single spaces only and drops blank pieces, so "acme  north " gives the two
            // terms "acme" and "north".
            var filterValue = searchText.Split(' ').ToList().Where(st => !string.IsNullOrEmpty(st.Trim())).ToList();
            var fs = new List<FieldFilterCriteria>();

            var returnFieldIntName = autoCompleteDefinition.SearchFields.FirstOrDefault()?.InternalName;

            foreach (var filterValueText in filterValue)
            {
                if (!string.IsNullOrEmpty(filterValueText))
                {
                    // Every term is matched against the first search field of the autocomplete
                    // definition, whichever field that is.
                    fs.Add(new FieldFilterCriteria(fieldHandlers[returnFieldIntName], FilterOperator.Contains, filterValueText));
                }
            }

            // With no terms, combined stays null and is passed to the query as is. One term is
            // used directly. Two or more are ANDed, so "acme north" matches only items containing
            // both words.
            BaseFilterCriteria combined = null;
            if(fs.Count == 1)
            {
                combined = fs[0];
            }
            else if (fs.Count > 1)
            {
                combined = new CombineFilterCriteria(CombineOperator.And, fs.ToArray());
            }

            var query = new LocationDataQuery(combined, null, null, null);
            var queryResult = await projeContainer.QueryPaged(query, null);
            var result = queryResult?.Items;

            List<SearchProject> searchProjects = new List<SearchProject>();
            // If queryResult or its Items is null, result is null here.
            foreach (var item in result)
            {
                // The first two mappings are a key/name pair, and IsKey decides which one holds
                // the int id and which the string name. Items are skipped when neither of the
                // first two mappings is the key. The casts throw if the stored values are not an
                // int and a string.
                if (autoCompleteDefinition.Mappings[0].IsKey)
                {
                    var projectId = (int)await item.FieldValues[autoCompleteDefinition.Mappings[0].Source.InternalName].GetValue();
                    var projectName = (string)await item.FieldValues[autoCompleteDefinition.Mappings[1].Source.InternalName].GetValue();

                    searchProjects.Add(new SearchProject() { Id = projectId, Name = projectName });
                }
                else if (autoCompleteDefinition.Mappings[1].IsKey)
                {
                    var projectId = (int)await item.FieldValues[autoCompleteDefinition.Mappings[1].Source.InternalName].GetValue();
                    var projectName = (string)await item.FieldValues[autoCompleteDefinition.Mappings[0].Source.InternalName].GetValue();

                    searchProjects.Add(new SearchProject() { Id = projectId, Name = projectName });
                }
            }
            return searchProjects;
        }

        /// <summary>
        /// The controller returns JSON text, which is deserialized into the search result list.
        /// </summary>
        private static async Task<List<SearchCompany>> FindCompanies(string searchText)
        {
            var companies = await CompanyController.FindCompanyAsync(searchText);
            return JsonConvert.DeserializeObject<List<SearchCompany>>(companies);
        }


        internal class PeoplePickerSearchTask
        {
            public PeoplePickerSearchTask([NotNull] ObservableCollection<IUserSuggestion> targetCollection, Cytefen.LocationData.Abstraction.Schema.Information.IField peopleField, [NotNull] string searchString)
            {
                TargetCollection = targetCollection;
                SearchString = searchString;
                PeopleField = peopleField;
            }

            [NotNull] public ObservableCollection<IUserSuggestion> TargetCollection { get; }

            [NotNull] public string SearchString { get; }

            public Cytefen.LocationData.Abstraction.Schema.Information.IField PeopleField { get; }
        }
        private void HideParentWindow()
        {
            try
            {
                // The dialog may be closed from a background continuation, so closing is
                // marshalled onto the control's UI thread. If the control is not hosted in a
                // window, nothing happens.
                this.Dispatcher.Invoke(() =>
                {
                    Window parentWindow = Window.GetWindow(this);
                    parentWindow?.Close();
                });
            }
            catch
            {
                throw;
            }
        }

        private void ShowCasesNoAccess()
        {
            // The message is shown before the dialog closes, with the current email-client window
            // as owner.
            ModalPopUpHelper.ShowMessage(Cytefen.Connect.Resources.Resources.CytefenResource.CasesNoAccess, Cytefen.Connect.Resources.Resources.CytefenResource.CaseErrorPopup, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            HideParentWindow();
        }

        private void ShowNoCaseBuckets()
        {
            ModalPopUpHelper.ShowMessage(Cytefen.Connect.Resources.Resources.CytefenResource.NoCaseBuckets, Cytefen.Connect.Resources.Resources.CytefenResource.CaseErrorPopup, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            HideParentWindow();
        }

        /// <summary>
        /// Any required lookup counts as not filled, whatever its value.
        /// </summary>
        private bool IsCompulsaryLookupFieldNotFilled(IFieldObject mo) => mo.Type == "Lookup" && mo.Required;
        /// <summary>
        /// The "type here" placeholder counts as empty, the same as a null or empty value. The two
        /// contact-person fields are left out here and are checked by
        /// IsCompulsaryContactPersonFieldEmpty instead.
        /// </summary>
        private bool IsCompulsaryFieldEmpty(IFieldObject mo) => mo.Name != _contactPersonFieldName && mo.Name != _contactPersonCompanyFieldName && mo.Required && (string.IsNullOrEmpty(mo.Value) || mo.Value == Cytefen.Connect.Resources.Resources.CytefenResource.TypeHere);

        private void CaseFormFieldsError()
        {
            ModalPopUpHelper.ShowMessage(Cytefen.Connect.Resources.Resources.CytefenResource.CaseFormError, Cytefen.Connect.Resources.Resources.CytefenResource.CaseErrorPopup, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
        }

        private void CreateCaseError()
        {
            ModalPopUpHelper.ShowMessage(Cytefen.Connect.Resources.Resources.CytefenResource.CreateCaseErrorMessage, Cytefen.Connect.Resources.Resources.CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
        }
        /// <summary>
        /// A required contact-person or contact-company field is reported whatever its value.
        /// </summary>
        private bool IsCompulsaryContactPersonFieldEmpty(IFieldObject mo) => (mo.Name == _contactPersonFieldName || mo.Name == _contactPersonCompanyFieldName) && (mo.Required);

        private string GetUserEmailAddress() => CytefenConnectContext.Instance.UserEmailId;

        private string GetUserDisplayName() => CytefenConnectContext.Instance.CurrentUserName;

        private object GetOutlookSession() => Globals.ThisAddIn.Application.Session.MAPIOBJECT;

#if false // repeat of HideLoader/ShowLoader: the ones built are in CreateCaseModal.Search.cs (they go through the Dispatcher; the callers call them off the UI thread after ConfigureAwait(false)); .2's HideLoader also enables the dialog's Create button as this one did
        private void HideLoader()
        {
            ItemGridPanel.Visibility = Visibility.Visible;
            Window parentWindow = Window.GetWindow(this);
            // Enable the OK button
            if (parentWindow != null)
            {
                // The OK button lives on the hosting dialog. It is reached through the "Root"
                // grid's dialog model and is only enabled once the fields are ready. Without a
                // window, grid or model, the button is left as it was.
                if ((parentWindow.FindName("Root") is System.Windows.Controls.Grid rootGrid))
                {
                    if (rootGrid.DataContext is IDialogModel dialogModel)
                    {
                        dialogModel.PrimaryButton.IsEnabled = true;
                    }
                }
            }
        }

        private void ShowLoader()
        {
            // Hidden keeps the panel's layout space while loading, so the dialog does not resize
            // when it reappears.
            ItemGridPanel.Visibility = Visibility.Hidden;
        }

#endif
        private bool IsContactCompanyField(IFieldObject co) => co.Name == _contactPersonCompanyFieldName;

        /// <summary>
        /// This is async void, so exceptions are caught and logged here. They cannot reach the
        /// caller.
        /// </summary>
        private async void AddTextField(Cytefen.Connect.DataProvider.Base.IField field)
        {
            try
            {
                string value = field.Value;
                // Required fields get " *" appended to the label. Name must stay the raw field
                // name, because the required-field checks compare against it.
                TextBoxObject fieldValueTextBox = new TextBoxObject
                {
                    Name = field.Name,
                    DisplayName = field.Required ? field.DisplayName + " *" : field.DisplayName,
                    MinHeight = 30,   //  Default is ActualHeight which is 19.96 and increase by +2 when vertical scroll bar appears
                    Width = 300,
                    Required = field.Required,
                    Type = field.Type
                };


                //Show Typing Placeholder if empty
                if (string.IsNullOrEmpty(value))
                {
                    // An empty value shows the placeholder in smaller grey text. The placeholder
                    // is stored as the Value, which is why the emptiness checks treat it as empty.
                    fieldValueTextBox.FontSize = 12;
                    fieldValueTextBox.Foreground = Brushes.DarkGray;
                    fieldValueTextBox.Value = Cytefen.Connect.Resources.Resources.CytefenResource.TypeHere;
                }
                else
                {
                    fieldValueTextBox.FontSize = 14;
                    fieldValueTextBox.Foreground = Brushes.Black;
                    fieldValueTextBox.Value = value;
                }

                // An orange-red border marks a required field that started empty. It is based on
                // the original value, not the placeholder.
                fieldValueTextBox.BorderBrush = string.IsNullOrEmpty(value) && field.Required ? Brushes.OrangeRed : Brushes.WhiteSmoke;

                // The handlers are wired before the box is added to CaseObjects, so the box reacts
                // to input as soon as it is shown.
                fieldValueTextBox.OnKeyDown += TextBox_OnKeyDown;
                fieldValueTextBox.OnKeyUp += TextBox_OnKeyUp;
                fieldValueTextBox.OnGotFocus += TextBox_OnGotFocus;
                fieldValueTextBox.OnLostFocus += TextBox_OnLostFocus;

                ObjCaseViewModel.CaseObjects.Add(fieldValueTextBox);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Something went wrong in {methodName}", nameof(AddTextField));
            }
        }
    }
}
