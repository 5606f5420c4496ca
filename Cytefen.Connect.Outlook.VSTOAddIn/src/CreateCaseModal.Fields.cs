using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel.Common;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.Connect.WpfControls.Common.Templates;
using Microsoft.Extensions.Logging;
using Telerik.Windows.Controls;
using IField = Cytefen.Connect.DataProvider.Base.IField;
using IView = Cytefen.LocationData.Abstraction.Schema.Information.IView;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The create-case form's fields: the builders PopulateCaseManagementFields calls for the field
    /// types the other pieces leave to it, the handlers the builders give the fields, the joining of a
    /// field object to the control the panel's templates (CreateCaseModal.xaml) make for it, and the
    /// reading of the values back for the new case item.
    /// </summary>
    public partial class CreateCaseModal
    {
        #region Fields of the chosen view

        /// <summary>
        /// Builds the fields of the view chosen in ComboBoxView, with the default values computed
        /// from the selected mail.
        /// </summary>
        private Task LoadCaseObjects(Dictionary<string, object> defaultValues)
        {
            return PopulateCaseManagementFields(ComboBoxView.SelectedItem as IView, defaultValues);
        }

        /// <summary>
        /// Like a currency field: a text box that takes numbers only (CheckNumericalInput), with the
        /// grey placeholder while empty.
        /// </summary>
        private void AddNumberField(IField field)
        {
            AddCurrencyField(field);
        }

        /// <summary>
        /// A drop-down of the lookup list's items (ConvertFieldsAsync read them). It shows "select a
        /// choice" until one is chosen; a default value equal to an item's ID or title chooses it.
        /// </summary>
        private void AddLookupField(IField field)
        {
            var lookupField = new LookupObject
            {
                Name = field.Name,
                DisplayName = field.Required ? (field.DisplayName + " *") : field.DisplayName,
                MinHeight = 30,
                Width = 300,
                Required = field.Required,
                Type = field.Type,
                FontSize = 14,
                Foreground = Brushes.Black,
                Value = CytefenResource.SelectChoice,
                BorderBrush = field.Required ? Brushes.OrangeRed : Brushes.WhiteSmoke,
            };

            foreach (var lookupChoice in (field as ILookupField)?.LookupChoices ?? new List<ILookupChoice>())
            {
                var choice = new ChoiceObject { Id = lookupChoice.Id, DisplayName = lookupChoice.DisplayValue };
                lookupField.Choices.Add(choice);
                if (!string.IsNullOrEmpty(field.Value) && (field.Value == lookupChoice.Id || field.Value == lookupChoice.DisplayValue))
                {
                    choice.IsSelected = true;
                    lookupField.SelectedChoice = choice;
                    lookupField.Value = choice.DisplayName;
                    lookupField.BorderBrush = Brushes.WhiteSmoke;
                }
            }

            lookupField.OnGotFocus += ComboBox_OnGotFocus;
            lookupField.OnLostFocus += ComboBox_OnLostFocus;
            ObjCaseViewModel.CaseObjects.Add(lookupField);
        }

        /// <summary>The contact person, searched in the contacts API (FindContacts).</summary>
        private void AddContactSearchField(IField field, Dictionary<string, object> defaultValues)
        {
            ObjCaseViewModel.CaseObjects.Add(CreateContactSearchObject(field, defaultValues, _contactPersonIdFieldName));
        }

        /// <summary>The contact person's company, searched in the contacts API (FindCompanies).</summary>
        private void AddCompanySearchField(IField field, Dictionary<string, object> defaultValues)
        {
            ObjCaseViewModel.CaseObjects.Add(CreateContactSearchObject(field, defaultValues, _contactPersonCompanyIdFieldName));
        }

        /// <summary>
        /// The contact or company of the mail's default values starts chosen: the field's value is its
        /// name, the default of the matching id field its uid.
        /// </summary>
        private ContactSearchObject CreateContactSearchObject(IField field, Dictionary<string, object> defaultValues, string idFieldName)
        {
            var contactSearchObject = new ContactSearchObject
            {
                Name = field.Name,
                DisplayName = field.Required ? (field.DisplayName + " *") : field.DisplayName,
                MinHeight = 30,
                Width = 300,
                Required = field.Required,
                Type = field.Type,
                FontSize = 14,
                Foreground = Brushes.Black,
                BorderBrush = Brushes.WhiteSmoke,
            };
            contactSearchObject.OnKeyDown += ContactSearch_OnKeyDown;

            string uid = defaultValues.TryGetValue(idFieldName, out var defaultUid) ? Convert.ToString(defaultUid) : null;
            if (!string.IsNullOrEmpty(field.Value) && !string.IsNullOrEmpty(uid))
            {
                contactSearchObject.SelectedContacts.Add(new CytefenContact { Name = field.Value, Uid = uid });
            }

            return contactSearchObject;
        }

        /// <summary>
        /// The project field: searched in the list its autocomplete definition names (FindProjects
        /// reads that definition from this field).
        /// </summary>
        private void AddAutoCompleteField(IField field, Dictionary<string, object> defaultValues)
        {
            _projectLocationDataField = field.LocationDataField;
            var projectSearchObject = new ProjectSearchObject
            {
                Name = field.Name,
                DisplayName = field.Required ? (field.DisplayName + " *") : field.DisplayName,
                MinHeight = 30,
                Width = 300,
                Required = field.Required,
                Type = field.Type,
                FontSize = 14,
                Foreground = Brushes.Black,
                BorderBrush = Brushes.WhiteSmoke,
                AllowMultiple = field.LocationDataField?.AllowMultipleValues ?? false,
                SearchTextChanged = ProjectSearch_SearchTextChanged,
                OnSelectionChanged = ProjectSearch_SelectionChanged,
            };
            projectSearchObject.OnKeyDown += ContactSearch_OnKeyDown;
            ObjCaseViewModel.CaseObjects.Add(projectSearchObject);
        }

        /// <summary>
        /// A user field, searched in the field's user list (OnAutoCompleteBoxSearchTextChanged). A
        /// default value (a user's e-mail or name) is searched there the same way and the first user
        /// found starts chosen.
        /// </summary>
        private async Task AddPeoplePickerField(IField field)
        {
            var peoplePickerObject = new PeoplePickerObject
            {
                Name = field.Name,
                DisplayName = field.Required ? (field.DisplayName + " *") : field.DisplayName,
                MinHeight = 30,
                Width = 300,
                Required = field.Required,
                Type = field.Type,
                FontSize = 12,
                Foreground = Brushes.LightGray,
                BorderBrush = field.Required ? Brushes.OrangeRed : Brushes.WhiteSmoke,
                AllowMultiple = (field as IUserField)?.AllowMultiple ?? false,
                WebUrl = field.WebUrl,
                LocationDataField = field.LocationDataField,
                SearchTextChanged = OnAutoCompleteBoxSearchTextChanged,
                OnSelectionChanged = PeoplePicker_SelectionChanged,
            };
            peoplePickerObject.OnKeyDown += PeoplePicker_OnKeyDown;
            peoplePickerObject.OnGotFocus += PeoplePicker_OnGotFocus;
            peoplePickerObject.OnLostFocus += PeoplePicker_OnLostFocus;

            if (!string.IsNullOrWhiteSpace(field.Value) && field.LocationDataField != null)
            {
                try
                {
                    var defaultUser = (await DoThePeoplePickerSearchAsync(field.LocationDataField, field.Value).ConfigureAwait(true)).FirstOrDefault();
                    if (defaultUser != null)
                    {
                        peoplePickerObject.SelectedUsers.Add(new User { Name = defaultUser.Name, LoginName = defaultUser.LoginName, Email = defaultUser.Email, UserItem = defaultUser.UserItem });
                        peoplePickerObject.BorderBrush = Brushes.WhiteSmoke;
                    }
                }
                catch (Exception ex)
                {
                    // The field is still shown, with nobody chosen.
                    _logger.LogError(ex, "Something went wrong in {methodName}", nameof(AddPeoplePickerField));
                }
            }

            ObjCaseViewModel.CaseObjects.Add(peoplePickerObject);
        }

        #endregion

        #region Field handlers

        /// <summary>The grey placeholder goes when the box gets focus, so the user types into an empty box.</summary>
        private void TextBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            if (textBox.Text == CytefenResource.TypeHere)
            {
                textBox.SetCurrentValue(TextBox.TextProperty, string.Empty);
            }

            ShowAsEntered(textBox);
        }

        /// <summary>A box left empty gets the placeholder back, and the red border when the field is required.</summary>
        private void TextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            if (string.IsNullOrEmpty(textBox.Text))
            {
                textBox.SetCurrentValue(TextBox.TextProperty, CytefenResource.TypeHere);
                textBox.FontSize = 12;
                textBox.Foreground = Brushes.DarkGray;
            }

            textBox.BorderBrush = textBox.Text == CytefenResource.TypeHere && (textBox.DataContext as ITextBoxObject)?.Required == true ? Brushes.OrangeRed : Brushes.WhiteSmoke;
        }

        /// <summary>Return in a one-line box moves on to the next field instead of reaching the dialog.</summary>
        private void TextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = (TextBox)sender;
            if (e.Key == Key.Return && !textBox.AcceptsReturn)
            {
                textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        /// <summary>The red border of a required field follows the typing: gone once there is text, back when the box is emptied.</summary>
        private void TextBox_OnKeyUp(object sender, KeyEventArgs e)
        {
            var textBox = (TextBox)sender;
            textBox.BorderBrush = string.IsNullOrEmpty(textBox.Text) && (textBox.DataContext as ITextBoxObject)?.Required == true ? Brushes.OrangeRed : Brushes.WhiteSmoke;
        }

        /// <summary>Refuses a key press whose text would not leave a number in the box (NumericalInput).</summary>
        private void CheckNumericalInput(object sender, TextCompositionEventArgs e)
        {
            var textBox = (TextBox)sender;
            var newText = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);
            e.Handled = !NumericalInput.IsNumerical(newText);
        }

        private void DatePicker_OnGotFocus(object sender, RoutedEventArgs e)
        {
            ShowAsEntered((Control)sender);
        }

        /// <summary>A field that gets focus is shown as one being filled in: no placeholder style, no red border.</summary>
        private static void ShowAsEntered(Control control)
        {
            control.FontSize = 14;
            control.Foreground = Brushes.Black;
            control.BorderBrush = Brushes.WhiteSmoke;
        }

        /// <summary>
        /// The chosen date becomes the field's Value, which the required-field check reads; without a
        /// date the placeholder comes back.
        /// </summary>
        private void DatePicker_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var datePicker = (DatePicker)sender;
            if (datePicker.DataContext is DatePickerObject datePickerField)
            {
                datePickerField.Value = datePicker.SelectedDate?.ToString(CultureInfo.CurrentCulture) ?? CytefenResource.TypeHere;
                datePicker.BorderBrush = datePicker.SelectedDate == null && datePickerField.Required ? Brushes.OrangeRed : Brushes.WhiteSmoke;
            }
        }

        private void ComboBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            ShowAsEntered((Control)sender);
        }

        /// <summary>
        /// A lookup's Value becomes the chosen item's title ("select a choice" while none is chosen),
        /// which the required-field check reads; a required field still without a value gets the red border.
        /// </summary>
        private void ComboBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var comboBox = (ComboBox)sender;
            if (comboBox.DataContext is LookupObject lookupField)
            {
                lookupField.Value = lookupField.SelectedChoice?.DisplayName ?? CytefenResource.SelectChoice;
            }

            var field = comboBox.DataContext as ITextBoxObject;
            comboBox.BorderBrush = field != null && field.Required && (string.IsNullOrEmpty(field.Value) || field.Value == CytefenResource.SelectChoice) ? Brushes.OrangeRed : Brushes.WhiteSmoke;
        }

        /// <summary>As the contact and company searches: more than 2 characters and 500 ms without typing start a project search.</summary>
        private void ProjectSearch_SearchTextChanged(object sender, EventArgs e)
        {
            _projectRadAutobox = (RadAutoCompleteBox)sender;
            string searchText = _projectRadAutobox.SearchText;
            StopProjectSearch();

            if (_isDeleting || string.IsNullOrEmpty(searchText))
            {
                _projectRadAutobox.Populate(string.Empty);
            }
            else if (searchText.Length > 2)
            {
                _projectSearchTimer.Interval = TimeSpan.FromMilliseconds(500);
                _projectSearchTimer.Tick += StartProjectSearch;
                _projectSearchTimer.Start();
            }
        }

        /// <summary>The project picked from the suggestions is chosen (it replaces the earlier one unless the field takes several).</summary>
        private void ProjectSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var radAutobox = (RadAutoCompleteBox)sender;
            var projectSearchObject = (radAutobox.DataContext as ProjectSearchTemplate)?.ProjectSearchObject;
            if (projectSearchObject != null && e.AddedItems != null && e.AddedItems.Count == 1 && e.AddedItems[0] is ICytefenProject project)
            {
                if (!projectSearchObject.AllowMultiple)
                {
                    projectSearchObject.SelectedProjects.Clear();
                }

                if (!projectSearchObject.SelectedProjects.Any(p => p.Id == project.Id))
                {
                    projectSearchObject.SelectedProjects.Add(project);
                }

                projectSearchObject.ProjectSuggestions.Clear();
                radAutobox.SelectedItem = null;
            }

            e.Handled = true;
        }

        /// <summary>
        /// The button beside a chosen contact, company, user or project removes it, through the
        /// field's delete handler.
        /// </summary>
        private void ChosenItem_DeleteClick(object sender, RoutedEventArgs e)
        {
            var deleteButton = (DeleteButton)sender;
            switch (deleteButton.Tag)
            {
                case IPeoplePickerObject peoplePickerObject when deleteButton.DataContext is IUser user:
                    PeoplePicker_OnUserDeleted(peoplePickerObject, deleteButton, new UserDeleteEventArgs(user, peoplePickerObject));
                    break;
                case IContactSearchObject contactSearchObject when deleteButton.DataContext is ICytefenContact contact:
                    if (contactSearchObject.Name == _contactPersonCompanyFieldName)
                    {
                        CompanySearch_OnContactDeleted(sender, new ContactDeleteEventArgs(contact, contactSearchObject));
                    }
                    else
                    {
                        ContactSearch_OnContactDeleted(sender, new ContactDeleteEventArgs(contact, contactSearchObject));
                    }
                    break;
                case IProjectSearchObject projectSearchObject when deleteButton.DataContext is ICytefenProject project:
                    projectSearchObject.SelectedProjects.Remove(project);
                    break;
            }
        }

        /// <summary>
        /// Joins the control the panel's template made for a field to the handlers the field object
        /// carries; a search box also gets its suggestion list and its search and selection handlers.
        /// </summary>
        private void CaseField_Loaded(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            // Loaded comes again each time the control is shown again; the handlers are joined once.
            if (element.Tag != null || element.DataContext is not ITextBoxObject field)
            {
                return;
            }

            element.Tag = field;
            Control control = element is ContentControl { Content: RadAutoCompleteBox box } ? box : (Control)element;
            if (field.OnKeyDown != null) control.KeyDown += field.OnKeyDown;
            if (field.OnKeyUp != null) control.KeyUp += field.OnKeyUp;
            if (field.OnGotFocus != null) control.GotFocus += field.OnGotFocus;
            if (field.OnLostFocus != null) control.LostFocus += field.OnLostFocus;
            if (field.PreviewTextInput != null) control.PreviewTextInput += field.PreviewTextInput;

            if (control is RadAutoCompleteBox autoCompleteBox)
            {
                autoCompleteBox.DisplayMemberPath = "Name";
                switch (field)
                {
                    case IPeoplePickerObject peoplePicker:
                        autoCompleteBox.ItemsSource = peoplePicker.UserSuggestions;
                        autoCompleteBox.SearchTextChanged += peoplePicker.SearchTextChanged;
                        autoCompleteBox.SelectionChanged += peoplePicker.OnSelectionChanged;
                        break;
                    case IProjectSearchObject projectSearch:
                        autoCompleteBox.ItemsSource = projectSearch.ProjectSuggestions;
                        autoCompleteBox.SearchTextChanged += projectSearch.SearchTextChanged;
                        autoCompleteBox.SelectionChanged += projectSearch.OnSelectionChanged;
                        break;
                    case IContactSearchObject contactSearch when contactSearch.Name == _contactPersonCompanyFieldName:
                        autoCompleteBox.ItemsSource = contactSearch.ContactSuggestions;
                        autoCompleteBox.SearchTextChanged += CompanySearch_SearchTextChanged;
                        autoCompleteBox.SelectionChanged += CompanytSearch_SelectionChanged;
                        break;
                    case IContactSearchObject contactSearch:
                        autoCompleteBox.ItemsSource = contactSearch.ContactSuggestions;
                        autoCompleteBox.SearchTextChanged += ContactSearch_SearchTextChanged;
                        autoCompleteBox.SelectionChanged += ContactSearch_SelectionChanged;
                        break;
                }
            }
        }

        #endregion

        #region Values for the new case

        /// <summary>
        /// The form's values for the new case item by field name, each in the form its SharePoint
        /// field takes: text as typed (the placeholder counts as no value), the chosen choice or date,
        /// a lookup's or project's item ID, the chosen users' e-mails, the chosen contact's or
        /// company's name with its uid in the matching id field. Fields without a value are not set.
        /// </summary>
        private Dictionary<string, object> GetFiledValues()
        {
            var values = new Dictionary<string, object>();
            foreach (var caseObject in ObjCaseViewModel.CaseObjects)
            {
                switch (caseObject)
                {
                    case ContactSearchObject contactSearchObject:
                        var contact = contactSearchObject.SelectedContacts.FirstOrDefault();
                        if (contact != null)
                        {
                            values[contactSearchObject.Name] = contact.Name;
                            values[contactSearchObject.Name == _contactPersonCompanyFieldName ? _contactPersonCompanyIdFieldName : _contactPersonIdFieldName] = contact.Uid;
                        }
                        break;
                    case PeoplePickerObject peoplePickerObject:
                        var emails = peoplePickerObject.SelectedUsers.Select(u => u.Email).ToList();
                        if (emails.Count > 0)
                        {
                            values[peoplePickerObject.Name] = peoplePickerObject.AllowMultiple ? emails : emails[0];
                        }
                        break;
                    case ProjectSearchObject projectSearchObject:
                        var projectIds = projectSearchObject.SelectedProjects.Select(p => p.Id).ToList();
                        if (projectIds.Count > 0)
                        {
                            values[projectSearchObject.Name] = projectSearchObject.AllowMultiple ? projectIds : projectIds[0];
                        }
                        break;
                    case LookupObject lookupObject:
                        if (int.TryParse(lookupObject.SelectedChoice?.Id, out var lookupId))
                        {
                            values[lookupObject.Name] = lookupId;
                        }
                        break;
                    case DatePickerObject datePickerObject:
                        if (datePickerObject.SelectedDate.HasValue)
                        {
                            values[datePickerObject.Name] = datePickerObject.SelectedDate.Value;
                        }
                        break;
                    default:
                        if (!string.IsNullOrEmpty(caseObject.Value) && caseObject.Value != CytefenResource.TypeHere)
                        {
                            values[caseObject.Name] = caseObject.Value;
                        }
                        break;
                }
            }

            return values;
        }

        #endregion
    }
}
