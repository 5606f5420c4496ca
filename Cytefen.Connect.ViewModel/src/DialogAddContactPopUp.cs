using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.WpfControls.Company;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Represents the view model for the dialog used to add a new contact, providing properties and logic for contact
    /// information validation and data entry.
    /// </summary>
    /// <remarks>This class supports data validation by implementing the INotifyDataErrorInfo interface,
    /// allowing the UI to respond to validation errors for each property. Additionally, implements IAddContactPopUp to facilitate
    /// integration with modal dialog workflows. Raise the ErrorsChanged event to notify the UI when validation state changes.</remarks>
    public class DialogAddContactPopUp : BaseViewModel, IAddContactPopUp, INotifyDataErrorInfo
    {
        #region PrivateMembers

        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// Holds the validation errors where the key is the field name and the value is the list of error messages.
        /// </summary>
        private Dictionary<string, List<string>> _validationErrors = new Dictionary<string, List<string>>();

        /// <summary>
        /// Regular expression for validating email format.
        /// </summary>
        private readonly Regex _regEMail =
            new Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,}$");

        #endregion

        #region PropertiesSetGet
        /// <summary>
        /// Gets or sets the identifier of the Contact.
        /// </summary>
        public int Id { get; set; }

        private string _firstName;
        /// <summary>
        /// Gets or sets the Contact’s first name. Validation is triggered on set to ensure the value is not null or whitespace.
        /// Property change notifications are raised for both the value and validation errors.
        /// </summary>
        /// <remarks>Setting this property to an invalid value will raise validation errors, which can be
        /// observed via property change notifications.</remarks>
        public string FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
                // The setter name is used as the key through CallerMemberName, so this records
                // errors under "FirstName".
                ValidateProperty(value);
                SignalPropertyChanged(nameof(FirstName));
            }
        }

        private string _middleName;
        /// <summary>
        /// Gets or sets the middle name of the Contact.
        /// </summary>
        /// <remarks>The MiddleName property can be used to store and retrieve the contact's middle name. 
        /// Setting this property triggers the PropertyChanged event, allowing for reactive UI updating.</remarks>
        public string MiddleName
        {
            get => _middleName;
            set
            {
                _middleName = value;
                SignalPropertyChanged(nameof(MiddleName));
            }
        }

        private string _lastName;
        /// <summary>
        /// Gets or sets the Contact’s last name. Validation is triggered on set to ensure the value is not null or whitespace.
        /// Property change notifications are raised for both the value and validation errors.
        /// </summary>
        /// <remarks>Setting this property to an invalid value will raise validation errors, which can be
        /// observed via property change notifications.</remarks>
        public string LastName
        {
            get => _lastName;
            set
            {
                _lastName = value;
                // The last name is validated both on set and in ValidateFields. The first name is
                // validated only on set.
                ValidateProperty(value);
                SignalPropertyChanged(nameof(LastName));
            }
        }

        private ICompany _company;
        /// <summary>
        /// Gets or sets the company associated with the current object.
        /// </summary>
        /// <remarks>Setting this property updates the association and notifies any subscribers of the change.</remarks>
        public ICompany Company
        {
            get => _company;
            set
            {
                _company = value;
                SignalPropertyChanged(nameof(Company));
            }
        }

        private string _email;
        /// <summary>
        /// Gets or sets the email address associated with the contact.
        /// </summary>
        /// <remarks>The email address is validated for proper format when set. Property change
        /// notifications are raised to indicate updates or validation issues related to this property.</remarks>
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                // The key "Email" starts with "email", so the format rule in ValidateProperty
                // applies. An empty value gets both the required message and the format message.
                ValidateProperty(value);
                SignalPropertyChanged(nameof(Email));
            }
        }

        /// <summary>
        /// The flag only drives the UI. The Email setter still accepts and validates values while
        /// the field is read-only.
        /// </summary>
        private bool _isEmailReadonly = false;
        /// <summary>
        /// Gets or sets a value indicating whether the email address field is read-only and cannot be modified by the
        /// user.
        /// </summary>
        public bool IsEmailReadonly
        {
            get => _isEmailReadonly;
            set
            {
                _isEmailReadonly = value;
                SignalPropertyChanged(nameof(IsEmailReadonly));
            }
        }

        private string _phone;
        /// <summary>
        /// Gets or sets the contact’s telephone number in string format.
        /// </summary>
        /// <remarks>This property does not validate the format of the phone number.</remarks>
        public string Phone
        {
            get => _phone;
            set
            {
                _phone = value;
                SignalPropertyChanged(nameof(Phone));
            }
        }

        private List<ICompany> _companies;
        /// <summary>
        /// Gets or sets the collection of companies associated with the current entity.
        /// </summary>
        /// <remarks>Assigning a new value to this property raises the PropertyChanged event for
        /// Companies and ShowAutoCompleteMoreToolTip, allowing the UI to update dependent elements accordingly.</remarks>
        public List<ICompany> Companies
        {
            get => _companies;
            set
            {
                _companies = value;
                SignalPropertyChanged(nameof(Companies));
                // ShowAutoCompleteMoreToolTip has no setter of its own, so it must be signalled
                // here whenever the list is replaced. Changes made inside the same list are not
                // signalled.
                SignalPropertyChanged(nameof(ShowAutoCompleteMoreToolTip));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the autocomplete tooltip indicating more options should be displayed.
        /// </summary>
        public bool ShowAutoCompleteMoreToolTip
        {
            get
            {
                var companies = Companies;
                // The tooltip shows only above 20: with 21 companies it shows, and with 20 it does
                // not. A null list counts as none.
                if (companies != null && companies.Count > 20)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the entity contains validation errors.
        /// </summary>
        public bool HasErrors
        {
            // This counts only entries that hold at least one message; an entry left empty by a
            // passing setter check is not counted.
            get { return _validationErrors.Values.Any(errors => errors.Count > 0); }
        }

        /// <summary>
        /// Gets or sets the identifier representing the current status.
        /// </summary>
        public string StatusId { get; set; }
        /// <summary>
        /// Gets or sets additional notes or comments associated with the object.
        /// </summary>
        public string Notes { get; set; }
        /// <summary>
        /// Gets or sets GdprInfo
        /// </summary>
        public string GdprInfo { get; set; }

        #endregion

        #region MethodSetGet

        /// <summary>
        /// Gets the collection of validation errors for the specified property.
        /// </summary>
        /// <remarks>This method is typically used by data binding frameworks to retrieve validation errors
        /// for a given property.</remarks>
        /// <param name="propertyName">The name of the property for which to retrieve validation errors.</param>
        /// <returns>An enumerable collection of error messages associated with the specified property, or null if the
        /// name is null or empty or no entry exists.</returns>
        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName))
                return null;

            return _validationErrors[propertyName];
        }

        /// <summary>
        /// Validates all relevant fields in the form and updates validation errors for each property that fails
        /// validation.
        /// </summary>
        /// <remarks>Call this method to perform validation across all required fields. Any properties with
        /// invalid values will have validation errors recorded, which can be retrieved using the GetErrors method or
        /// observed via the ErrorsChanged event.</remarks>
        /// <returns>true if validation errors are found in any of the required fields; otherwise, false.</returns>
        public bool ValidateFields()
        {
            Logger.LogInformation("Entered in method",
                Logger.GetCallingMemberDetailsWithFilePath());
            // A fresh dictionary drops all setter-time errors. FirstName is not checked below, so
            // an earlier FirstName error disappears here.
            _validationErrors = new Dictionary<string, List<string>>();

            var propertiesToNotify = new HashSet<string>();
            var hasValidationErrors = false;

            if (string.IsNullOrWhiteSpace(LastName))
            {
                AddError(nameof(LastName), CytefenResource.RequiredErrorMessage);
                propertiesToNotify.Add(nameof(LastName));
            }

            // Here the email gets either the required message or the format message, never both.
            // The setter path can add both.
            if (string.IsNullOrWhiteSpace(Email))
            {
                AddError(nameof(Email), CytefenResource.RequiredErrorMessage);
                propertiesToNotify.Add(nameof(Email));
            }
            else if (!_regEMail.IsMatch(Email))
            {
                AddError(nameof(Email), CytefenResource.ValidEmail);
                propertiesToNotify.Add(nameof(Email));
            }

            if (propertiesToNotify.Count > 0)
            {
                Logger.LogVerbose("Property count {Count}",
                    propertiesToNotify.Count);
                // True means validation failed, the opposite of an "is valid" result.
                hasValidationErrors = true;
                foreach (var item in propertiesToNotify)
                {
                    RaiseErrorsChanged(item);
                }
            }
            Logger.LogInformation("Exit method",
                Logger.GetCallingMemberDetailsWithFilePath());
            return hasValidationErrors;
        }

        /// <summary>
        /// Validates the specified property value and updates validation errors accordingly.
        /// </summary>
        /// <remarks>This method checks the provided value against validation rules for the specified
        /// property. If the value is invalid, validation errors are recorded and notifications are raised. Validation
        /// rules include checking for null or empty values and verifying email format if applicable.</remarks>
        /// <param name="value">The new value to validate for the property. Can be null or empty depending on validation requirements.</param>
        /// <param name="propertyName">The name of the property to validate. This value is automatically supplied by the compiler if not specified.</param>
        private void ValidateProperty(string value, [CallerMemberName] string propertyName = null)
        {
            Logger.LogInformation("Entered in method",
                Logger.GetCallingMemberDetailsWithFilePath());
            if (string.IsNullOrEmpty(propertyName))
                return;

            if (_validationErrors.ContainsKey(propertyName))
            {
                _validationErrors[propertyName].Clear();
            }
            else
            {
                _validationErrors.Add(propertyName, new List<string>());
            }
            Logger.LogVerbose("Cleared old property values {PropertyName}-- {Value}",
                propertyName, value);
            // Validate required fields
            if (string.IsNullOrWhiteSpace(value))
            {
                _validationErrors[propertyName].Add(CytefenResource.RequiredErrorMessage);
                Logger.LogVerbose("value is null");
            }

            // Validate email format
            if (propertyName.IndexOf("email", System.StringComparison.OrdinalIgnoreCase) == 0 && !_regEMail.IsMatch(value ?? string.Empty))
            {
                _validationErrors[propertyName].Add(CytefenResource.ValidEmail);
                Logger.LogVerbose("email not valid");
            }

            // This is raised even when no error was found, so an error shown earlier is cleared in
            // the UI.
            RaiseErrorsChanged(propertyName);
            Logger.LogInformation("Exit method",
                Logger.GetCallingMemberDetailsWithFilePath());
        }

        /// <summary>
        /// Notifies subscribers that the validation errors for the specified property have changed.
        /// </summary>
        /// <remarks>This method raises the ErrorsChanged event, which can be used to update validation
        /// feedback in scenarios such as data binding.</remarks>
        /// <param name="propertyName">The name of the property whose validation errors have changed. This parameter identifies which property's
        /// validation state to update.</param>
        private void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Adds an error message for the specified property name.
        /// </summary>
        /// <remarks>If the property name already exists in the error collection, the error message is
        /// appended to the existing list. Otherwise, a new entry is created for the property name.</remarks>
        /// <param name="propertyName">The name of the property for which to add the error message. Cannot be null or empty.</param>
        /// <param name="errorMessage">The error message to associate with the specified property. Cannot be null.</param>
        private void AddError(string propertyName, string errorMessage)
        {
            Logger.LogVerbose("Checking dictionary for {PropertyName}",
                propertyName);
            // Appending means a repeated call for one property stacks duplicate messages.
            if (_validationErrors.ContainsKey(propertyName))
            {
                Logger.LogVerbose("Property not Exist");
                _validationErrors[propertyName].Add(errorMessage);
            }
            else
            {
                Logger.LogVerbose("Property Exist");
                _validationErrors[propertyName] = new List<string> { errorMessage };
            }
        }

        #endregion
        #region EventsCollection
        /// <inheritdoc />
        public event System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs> ErrorsChanged;

        #endregion


    }

}
