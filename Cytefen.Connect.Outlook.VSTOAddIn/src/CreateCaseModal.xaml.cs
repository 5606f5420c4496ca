/*
 * Builds and fills a case-creation form inside the Outlook add-in. On load it starts data-source
 * registration and, when the first selected Outlook item is a mail, starts a contact task kept in
 * _contactCreationTask. Picking a bucket clears the form, resolves that bucket's case list data
 * source, container and views, and fills the view picker with a default selection.
 * PopulateCaseManagementFields then turns a view's fields, minus hidden and excluded ones, into
 * editor objects in ObjCaseViewModel.CaseObjects through the Add* builders, applying default
 * values by field name. Handler failures hide the parent window, while most single builders only
 * log and skip their field.
 */
using Cytefen.Connect.Lormenex.Tools;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.ViewModel.Case;
using Cytefen.Connect.ViewModel.Common;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.Connect.WpfControls.Settings.Case;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Cytefen.LocationData.Abstraction.DataSource;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using IField = Cytefen.Connect.DataProvider.Base.IField;

namespace Cytefen.Connect.Outlook.VSTOAddIn;

/// <summary>
/// Interaction logic for CreateCaseModal.xaml.
/// </summary>
public partial class CreateCaseModal : UserControl
{
    #region Properties

    /// <summary>
    /// Gets or sets logger.
    /// </summary>
    private static ILogger _logger;
   
    /// <summary>
    /// The task that adds or gets the contact of the selected mail.
    /// </summary>
    private Task<Contact> _contactCreationTask;
    #endregion
    #region Private Members
    
    private bool _isDeleting;
    /// <summary>
    /// These internal names are compared by exact, case-sensitive match in
    /// PopulateCaseManagementFields; the contact and company names send those fields to search
    /// editors instead of their schema type.
    /// </summary>
    private readonly string _contactPersonFieldName = "L0_CytefenContactLookup1";
    private readonly string _contactPersonIdFieldName = "L0_CytefenContactLookupId1";
    private readonly string _contactPersonCompanyFieldName = "CytefenCompanyLookup";
    private readonly string _contactPersonCompanyIdFieldName = "CytefenCompanyLookupId";
    private readonly string _responsibleFieldName = "CytefenResponsible";
    private readonly string _parentCaseTitleFieldName = "CytefenParentCaseTitleBase";
    private readonly string _parentCaseNoFieldName = "CytefenParentCaseNoBase";
    /// <summary>
    /// These fields never appear on the form, even when the view's hide list does not name them;
    /// the default HashSet comparer makes the match case-sensitive.
    /// </summary>
    private readonly HashSet<string> _excludedFieldsList = new() { "CytefenVacDays", "CytefenVacDaysPercent", "CytefenVacDaysRemaining"};
    private DataSourceProvider _dataSourceProvider;
    private readonly DispatcherTimer _contactSearchTimer = new();
    private readonly DispatcherTimer _companySearchTimer = new();
    private readonly DispatcherTimer _projectSearchTimer = new();
    private Telerik.Windows.Controls.RadAutoCompleteBox _contactRadAutobox;
    private Telerik.Windows.Controls.RadAutoCompleteBox _companyRadAutobox;
    private Telerik.Windows.Controls.RadAutoCompleteBox _projectRadAutobox;
    private Cytefen.LocationData.Abstraction.Schema.Information.IField _projectLocationDataField;
    [NotNull]
    private readonly Timer _peopleSearchTimer;
    /// <summary>
    /// Created with a size of 1 in the constructor.
    /// </summary>
    [NotNull]
    private readonly FixedSizeQueue<PeoplePickerSearchTask> _peoplePickerQueue;
    #endregion
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="CreateCaseModal"/> class.
    /// </summary>
    public CreateCaseModal()
    {
        // Assigned before InitializeComponent so anything wired up during it sees this instance;
        // the property initializer's instance is replaced.
        ObjCaseViewModel = new CaseViewModel();
        InitializeComponent();
        // The data work runs in the Loaded handler, after the control is in the visual tree, not
        // in the constructor.
        Loaded += CreateCaseModal_Loaded;
        // The single-argument Timer constructor leaves both due time and period infinite, so the
        // callback does not fire until the timer is changed.
        _peopleSearchTimer = new(PeopleSearchCallbackTimer);
        _peoplePickerQueue = new(1);
        // Bindings under the root element resolve against this control's own properties, such as
        // ObjCaseViewModel.
        CreateCaseRoot.DataContext = this;
        // The logger is static, so every new instance reassigns it; AddNoteField and
        // AddDateTimeField log their errors through it.
        _logger = SerilogLogger.CreateLogger<DataSourceProvider>();
        // Starting from an empty collection lets the Add* builders call Add, and the Clear calls
        // run, with no null check.
        ObjCaseViewModel.CaseObjects = new ObservableCollection<IFieldObject>();
    }
    #endregion
    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether buttons are visible or not.
    /// </summary>
    public bool IsButtonsVisible { get; set; }

    /// <summary> Gets or sets an observable collection of objects of <see cref="ICaseBucketList"/>. </summary>
    public ICaseBucketList ObjCaseBuketList { get; set; }

    /// <summary>
    /// Gets or sets the view model of case.
    /// </summary>
    public CaseViewModel ObjCaseViewModel { get; set; } = new();

    /// <summary> Gets or sets the selected <see cref="ICaseBucket"/>. </summary>
    public ICaseBucket SelectedCaseBucket { get; set; }
    /// <summary>
    /// Gets or sets the case list data source.
    /// </summary>
    public IDataSource CaseListDataSource { get; set; } = default;
    /// <summary>
    /// Gets or sets the case list container.
    /// </summary>
    public IContainerLocation CaseListContainer { get; set; } = default;
    #endregion
    #region Events

    /// <summary>
    /// Case Message success event.
    /// </summary>
    public event EventHandler SuccessMessageEvent;

    /// <summary>
    /// Case Message failure event.
    /// </summary>
    public event EventHandler FailureMessageEvent;
    /// <summary>
    /// Window close event.
    /// </summary>
    public event EventHandler CloseEvent;
    #endregion
    #region On Screen Load Event

    /// <summary>
    /// It will be called at the time of Loading of user control.
    /// </summary>
    /// <param name="sender">Object which is causing the event.</param>
    /// <param name="e">Arguments of the Event of Control.</param>
    private void CreateCaseModal_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            // The returned task is not awaited here, so the mail lookup below runs while
            // registration is still in progress.
            RegisterDataSourcesAndLoadBucketsAsync();
            Microsoft.Office.Interop.Outlook.MailItem objMailItem = null;
            Globals.ThisAddIn.Application.GetNamespace("MAPI");
            // Outlook's Selection collection is 1-based, so index 1 is the first selected item;
            // the as cast gives null for any item that is not a mail. Any exception here goes to
            // the catch, which hides the window.
            objMailItem = Globals.ThisAddIn.Application.ActiveExplorer().Selection[1] as Microsoft.Office.Interop.Outlook.MailItem;
            if (objMailItem != null)
            {
                //Contact creation task
                _contactCreationTask = EmailController.CreateOrGetContactAsync(objMailItem);
            }

            // Reached only when every step above succeeded.
            IsButtonsVisible = true;
        }
        catch (Exception)
        {
            // On any failure the modal hides its parent window instead of showing a partly loaded
            // form.
            HideParentWindow();
        }
        
    }
    #endregion
    #region WindowClose

    /// <summary>
    /// It will close the pop up in click of cancel button on pop up.
    /// </summary>
    /// <param name="sender">Object which is causing the event.</param>
    /// <param name="e">Arguments of the Event of Control.</param>
    private void btnCancelCreate_Click(object sender, RoutedEventArgs e)
    {
        // Closing is left to CloseEvent subscribers; no form state is reset here.
        CloseEvent?.Invoke(this, e);
    }
    #endregion
    #region Dismis Click

    /// <summary>
    /// It will hide the popup.
    /// </summary>
    /// <param name="sender">Object which is causing the event.</param>
    /// <param name="e">Arguments of the Event of Control.</param>
    private void btnDismis_Click(object sender, RoutedEventArgs e)
    {
        // Dismiss raises the same event as cancel.
        CloseEvent?.Invoke(this, e);
    }
    #endregion
    #region Navigate Case Click

    /// <summary>
    /// Open new created case in browser.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
    private void btnNavigateCase_Click(object sender, RoutedEventArgs e)
    {
        // Special characters are encoded first; Process.Start then hands the URL to the system's
        // default handler, and the modal closes afterwards.
        var caseFolderUrlEncoded = ObjCaseViewModel.CaseFolderUrl?.EncodeUrlForSpecialChars();
        Process.Start(caseFolderUrlEncoded);
        CloseEvent?.Invoke(this, e);
    }
    #endregion
    #region ComboBox Selection changed

    /// <summary>
    /// Change the combo box view if combo box Case Bucket selection changed.
    /// </summary>
    /// <param name="sender">Object which is causing the event.</param>
    /// <param name="e">Arguments of the Event of Control.</param>
    private async void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The loader is hidden in the finally block, so it goes away on success, on the non-bucket
        // path and on failure alike.
        this.ShowLoader();
        try
        {
            if (ObjCaseViewModel.CaseObjects != null)
            {
                // Clears the editors of the previous bucket so they are not mixed with the new
                // one's fields.
                ObjCaseViewModel.CaseObjects?.Clear();
            }

            var selected = (sender as ComboBox).SelectedItem;
            if (selected != null)
            {
                // Only CaseBucket items load views; any other selected item collapses the view
                // label and picker.
                if (selected is CaseBucket objCaseBucket)
                {
                    this.SelectedCaseBucket = objCaseBucket;
                    string ObjectUrl = objCaseBucket.CaseContainer.Location.Element(XName.Get("LocationUrl"))?.Value;
                    if (!string.IsNullOrEmpty(ObjectUrl))
                    {
                        Uri CaseListUrl = new(ObjectUrl);
                    }

                    // After ConfigureAwait(false) the rest may run off the UI thread, which is why
                    // the visibility changes below go through Dispatcher.Invoke.
                    await GetAndFillCaseViewAsync(objCaseBucket).ConfigureAwait(false);

                    // The create grid is shown only after the views have been loaded; the other
                    // branch leaves its visibility as it was.
                    Dispatcher.Invoke(() => { LblChooseView.Visibility = Visibility.Visible; ComboBoxView.Visibility = Visibility.Visible; GrdCreateCase.Visibility = Visibility.Visible; });
                }
                else
                {
                    Dispatcher.Invoke(() => { LblChooseView.Visibility = Visibility.Collapsed; ComboBoxView.Visibility = Visibility.Collapsed; });
                }
            }
        }
        catch (Exception)
        {
            // Same failure handling as on load: the parent window is hidden.
            HideParentWindow();
        }
        finally
        {
            this.HideLoader();
        }
    }

    /// <summary>
    /// Resolves in three steps: data source from the bucket's container location, then list
    /// container, then its views. Each step runs only when the one before gave a non-null result,
    /// and a missing result ends the method with no error.
    /// </summary>
    private async Task GetAndFillCaseViewAsync(CaseBucket objCaseBucket)
    {
        if (objCaseBucket?.CaseContainer is { Location: { } })
        {
            var caseListDataSource = CaseController.GetCaseListDataSource(objCaseBucket.CaseContainer.Location);
            // Assigned even when null, so a bucket with no data source clears the value left by an
            // earlier bucket.
            CaseListDataSource = caseListDataSource;
            if (objCaseBucket?.CaseContainer is { Location: { } } && caseListDataSource is { })
            {
                var caseListContainer = await CaseController.GetCaseListContainerAsync(objCaseBucket.CaseContainer.Location, caseListDataSource);
                // Stored before the null check, so a failed lookup also resets CaseListContainer
                // to null.
                CaseListContainer = caseListContainer;
                if (caseListContainer is { })
                {
                    // ConfigureAwait(false) lets the continuation leave the UI thread, so the
                    // combo box is updated through Dispatcher.Invoke below.
                    var caseListContainerViews = await CaseController.GetCaseListContainerViewsAsync(caseListContainer, caseListDataSource).ConfigureAwait(false);
                    // The default view is picked from the full, unfiltered view list.
                    var defaultView = GetDefaultView(caseListContainerViews, objCaseBucket.CaseContainer);

                    var viewList = caseListContainerViews.ToList();
                    // Views whose Id text starts with "0x0120" are left out of the picker. They
                    // are collected into a separate list first, because removing items from
                    // viewList while enumerating a query over it would throw.
                    var junkViews = viewList.Where(x => x.Id.ToString().StartsWith("0x0120")).ToList();
                    foreach (var junkV in junkViews)
                    {
                        _ = viewList.Remove(junkV);
                    }

                    // Items and selection are set together in one UI-thread call.
                    Dispatcher.Invoke(() => { ComboBoxView.ItemsSource = viewList; ComboBoxView.SelectedItem = defaultView; });
                }
            }
        }
    }

    /// <summary>
    /// Builds one editor per visible field of the given view, in the order the converted fields are
    /// returned. A null view only logs entry and exit. defaultValues must not be null, because
    /// ContainsKey on null throws and ends in the catch.
    /// </summary>
    private async Task PopulateCaseManagementFields(IView objCaseListView, Dictionary<string, object> defaultValues)
    {
      LoggerNew.LogInformation("Entered in {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());

      try
        {

            if (objCaseListView != null)
            {
                // The hide list comes from the selected bucket's container default view, not from
                // objCaseListView. SelectedCaseBucket must already be set by the bucket handler,
                // or this line throws and the window is hidden.
                var hideFields = SelectedCaseBucket.CaseContainer.DefaultView?.HideFields?.Fields;
                var allFields = objCaseListView.Fields;
                // A null at any step of the chain above becomes an empty list, so only
                // _excludedFieldsList then filters.
                hideFields ??= [];

                LoggerNew.LogVerbose("[CreateCaseModal][PopulateCaseManagementFields] checking the fields for excluded field set by tenant and admin");
                //Filtering fields that must be excluded from the form
                List<Cytefen.LocationData.Abstraction.Schema.Information.IField> filteredFields = allFields.Where(f => !(hideFields.Contains(f.InternalName) || _excludedFieldsList.Contains(f.InternalName))).ToList();


                // Cleared again so a repeated call, for example after a view change, does not
                // append a second set of editors.
                ObjCaseViewModel.CaseObjects?.Clear();
                LoggerNew.LogVerbose("[CreateCaseModal][PopulateCaseManagementFields] converting fields");
                var caseViewFields = await FileController.ConvertFieldsAsync(filteredFields);
                
                //Project path
                CaseBucket selectedBucket = (ComboBoxBucket?.SelectedItem as CaseBucket);
                // Null when no bucket is selected; then the project comparison below is never
                // true, so no field becomes a project field.
                string projectFieldName = selectedBucket?.ProjectFieldName;
                LoggerNew.LogVerbose("[CreateCaseModal][PopulateCaseManagementFields] parsing each fields");
                foreach (var caseViewField in caseViewFields)
                {
                    LoggerNew.LogVerbose("[CreateCaseModal][PopulateCaseManagementFields] creating field {Name}", caseViewField.Name);
                    if (defaultValues.ContainsKey(caseViewField.Name))
                    {
                        LoggerNew.LogVerbose("[CreateCaseModal][PopulateCaseManagementFields] default value for the field is present");
                        // Convert.ToString turns a null default into an empty string, and a
                        // DateTime into text in the current culture. AddDateTimeField later parses
                        // that text with DateTime.Parse under the same culture.
                        caseViewField.Value = Convert.ToString(defaultValues[caseViewField.Name]);
                    }
                    
                    var fieldToParse = caseViewField.Type;
                    // The contact and company names match exactly, while the project name matches
                    // case-insensitively through ToLower. The contact check runs first, so a field
                    // matching both the contact and project names is treated as a contact.
                    if (caseViewField.Name == _contactPersonFieldName)
                    {
                        fieldToParse = "CytefenContact";
                    }
                    else if (caseViewField.Name == _contactPersonCompanyFieldName)
                    {
                        fieldToParse = "CytefenCompany";
                    }else if (caseViewField.Name.ToLower() == projectFieldName?.ToLower()){
                        fieldToParse = "CytefenProject";
                    }
                    
                    // Every builder appends to CaseObjects, so form order follows caseViewFields.
                    // Only the people picker is awaited, so each of its fields is complete before
                    // the next field is built.
                    switch (fieldToParse)
                    {
                        case "Choice":
                            this.AddChoiceField(caseViewField);
                            break;
                        case "Lookup":
                            this.AddLookupField(caseViewField);
                            break;
                        case "Number":
                            this.AddNumberField(caseViewField);
                            break;
                        case "DateTime":
                            this.AddDateTimeField(caseViewField);
                            break;
                        case "Text":
                            this.AddTextField(caseViewField);
                            break;
                        case "Note":
                            this.AddNoteField(caseViewField);
                            break;
                        case "Currency":
                            this.AddCurrencyField(caseViewField);
                            break;
                        case "CytefenContact":
                            this.AddContactSearchField(caseViewField, defaultValues);
                            break;
                        case "CytefenCompany":
                            this.AddCompanySearchField(caseViewField, defaultValues);
                            break;
                        case "CytefenProject":
                            this.AddAutoCompleteField(caseViewField, defaultValues);
                            break;
                        case "User":
                        case "UserMulti":
                            await this.AddPeoplePickerField(caseViewField);
                            break;
                      // Types without a case, such as unknown schema types, get no editor;
                      // continue acts like break here because nothing follows the switch in the
                      // loop.
                      default:
                        //Skipping not handled types.
                        continue;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Editors added before the failure stay in CaseObjects while the window is hidden.
            LoggerNew.LogError(ex, "Something went wrong in {MethodName}", LoggerNew.GetCallingMemberDetails());
            this.HideParentWindow();
        }

        // The exit entry is logged whether or not an exception was caught.
        LoggerNew.LogInformation("Exited {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());
    }

    /// <summary>
    /// Has no try/catch, so an exception here reaches the catch in PopulateCaseManagementFields,
    /// which hides the window. Required fields get " *" appended to the label, so "Amount" shows as
    /// "Amount *".
    /// </summary>
    private void AddCurrencyField(IField field)
    {
        string currencyVal = field.Value;
        var textboxField = new TextBoxObject
        {
            Name = field.Name,
            DisplayName = field.Required ? (field.DisplayName + " *") : field.DisplayName,
            MinHeight = 30,
            Width = 300,
            Required = field.Required,
            Type = field.Type,
        };

        // An empty value stores the placeholder text itself in Value, shown smaller and gray; a
        // real value is shown at 14 in black.
        if (string.IsNullOrEmpty(currencyVal))
        {
            textboxField.FontSize = 12;
            textboxField.Foreground = Brushes.DarkGray;
            textboxField.Value = CytefenResource.TypeHere;
        }
        else
        {
            textboxField.FontSize = 14;
            textboxField.Foreground = Brushes.Black;
            textboxField.Value = currencyVal;
        }

        // The orange-red border depends on the original value, not the placeholder, and marks only
        // required fields that start empty.
        textboxField.BorderBrush = string.IsNullOrEmpty(currencyVal) && field.Required ? Brushes.OrangeRed : Brushes.WhiteSmoke;
        textboxField.OnKeyDown += TextBox_OnKeyDown;
        textboxField.OnKeyUp += TextBox_OnKeyUp;
        textboxField.OnGotFocus += TextBox_OnGotFocus;
        textboxField.OnLostFocus += TextBox_OnLostFocus;
        // PreviewTextInput runs CheckNumericalInput before text is accepted, a filter that only
        // currency fields get.
        textboxField.PreviewTextInput += this.CheckNumericalInput;
        ObjCaseViewModel.CaseObjects.Add(textboxField);
    }

    /// <summary>
    /// Same placeholder and border rules as the currency builder, but taller, multi-line through
    /// AcceptsReturn, and with no numeric filter. Exceptions are logged and the field is left off
    /// the form.
    /// </summary>
    private void AddNoteField(IField field)
    {
        try
        {
            string noteVal = field.Value;
            var textboxField = new TextBoxObject
            {
                Name = field.Name,
                DisplayName = field.Required ? (field.DisplayName + " *") : field.DisplayName,
                MinHeight = 60,
                Width = 300,
                Required = field.Required,
                Type = field.Type,
                AcceptsReturn = true
            };
            //If note type fields is empty, display default as 'Type here...'
            if (string.IsNullOrEmpty(noteVal))
            {
                textboxField.FontSize = 12;
                textboxField.Foreground = Brushes.DarkGray;
                textboxField.Value = CytefenResource.TypeHere;
            }
            else
            {
                textboxField.FontSize = 14;
                textboxField.Foreground = Brushes.Black;
                textboxField.Value = noteVal;
            }

            textboxField.BorderBrush = string.IsNullOrEmpty(noteVal) && field.Required ? Brushes.OrangeRed : Brushes.WhiteSmoke;
            textboxField.OnKeyDown += TextBox_OnKeyDown;
            textboxField.OnKeyUp += TextBox_OnKeyUp;
            textboxField.OnGotFocus += TextBox_OnGotFocus;
            textboxField.OnLostFocus += TextBox_OnLostFocus;
            ObjCaseViewModel.CaseObjects.Add(textboxField);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something went wrong in {methodName}", nameof(AddNoteField));
        }
    }

    private void AddDateTimeField(IField field)
    {
        try
        {
            string dateTimeVal = field.Value;
            var datePickerField = new DatePickerObject()
            {
                Name = field.Name,
                DisplayName = field.Required ? (field.DisplayName + " *") : field.DisplayName,
                MinHeight = 30,
                Width = 290,
                Required = field.Required,
                Type = field.Type
            };
            // With no value, Value holds the placeholder text and SelectedDate stays unset.
            if (string.IsNullOrEmpty(dateTimeVal))
            {
                datePickerField.FontSize = 12;
                datePickerField.Foreground = Brushes.DarkGray;
                datePickerField.Value = CytefenResource.TypeHere;
            }
            else
            {
                datePickerField.FontSize = 12;
                datePickerField.Foreground = Brushes.DarkGray;
                datePickerField.Value = dateTimeVal;
                // The raw text is kept in Value and parsed into SelectedDate with the current
                // culture. Text that does not parse throws FormatException, which the catch logs,
                // so this field does not appear on the form.
                datePickerField.SelectedDate = DateTime.Parse(dateTimeVal);
            }

            datePickerField.BorderBrush = string.IsNullOrEmpty(dateTimeVal) && field.Required ? Brushes.OrangeRed : Brushes.WhiteSmoke;
            datePickerField.OnGotFocus += DatePicker_OnGotFocus;
            datePickerField.OnLostFocus += DatePicker_OnLostFocus;
            ObjCaseViewModel.CaseObjects.Add(datePickerField);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something went wrong in {methodName}", nameof(AddDateTimeField));
        }
    }

    /// <summary>
    /// Orders the choices so the first item becomes the selected value. With no default, an empty
    /// entry is put first, so the picker starts blank. A default found in the list is moved to the
    /// front, so [A, B, C] with default B gives [B, A, C]. A default not in the list leaves the
    /// list unchanged.
    /// </summary>
    private void AddChoiceField(IField field)
    {
        try
        {
            // Attempting to set default value
            string val = field.Value;
            string defaultChoiceValue = field?.LocationDataField?.DefaultValue;

            List<string> choices;
            if (field.ChoiceFieldValues != null)
            {
                choices = field.ChoiceFieldValues.ToList();
            }
            else
            {
                choices = [];
            }
            if (string.IsNullOrWhiteSpace(defaultChoiceValue))
            {
                choices.Insert(0, string.Empty);
            }
            else if (choices.Contains(defaultChoiceValue))
            {
                choices.Remove(defaultChoiceValue);
                choices.Insert(0, defaultChoiceValue);
            }

            ComboBoxObject comboboxField = new()
            {
                Name = field.Name,
                DisplayName = field.Required ? (field.DisplayName + " *") : field.DisplayName,
                MinHeight = 30,
                Width = 300,
                Required = field.Required,
                Type = field.Type,
                Value = defaultChoiceValue,
                Choices = choices,
            };

            // Value is replaced by the first choice whenever one exists, so it ends up as the
            // default, an empty string or the first listed item. It keeps defaultChoiceValue only
            // when the list is empty and the default is non-blank.
            if (comboboxField.Choices.Count > 0)
            {
                comboboxField.FontSize = 14;
                comboboxField.Foreground = Brushes.Black;
                comboboxField.Value = comboboxField.Choices[0];
            }

            // The border checks the field's original value, not the choice chosen above.
            comboboxField.BorderBrush = string.IsNullOrEmpty(val) && field.Required ? Brushes.OrangeRed : Brushes.WhiteSmoke;
            comboboxField.OnGotFocus += ComboBox_OnGotFocus;
            comboboxField.OnLostFocus += ComboBox_OnLostFocus;
            ObjCaseViewModel.CaseObjects.Add(comboboxField);
        }
        catch (Exception ex)
        {
            // The field is left off the form when building it fails; other fields continue.
            LoggerNew.LogError(ex, "Something went wrong in {MethodName}", LoggerNew.GetCallingMemberDetails());
        }
    }
    #endregion
}
