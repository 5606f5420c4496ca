using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Represents the view model for the dialog used to add a new company, providing properties and logic for company
    /// information validation and data entry.
    /// </summary>
    /// <remarks>This class supports data validation by implementing the INotifyDataErrorInfo interface,
    /// allowing the UI to respond to validation errors for each property. Additionally, implements IAddCompanyPopUp to facilitate
    /// integration with modal dialog workflows. Raise the ErrorsChanged event to notify the UI when validation state changes.</remarks>
    public class DialogAddCompanyPopUp : BaseViewModel, IAddCompanyPopUp, INotifyDataErrorInfo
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
            new Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,4}$");

        #endregion

        #region PropertiesSetGet

        /// <summary>
        /// Gets or sets the identifier of the company.
        /// </summary>
        public int Id { get; set; }

        private string _companyName;
        /// <summary>
        /// Gets or sets the company name. Validation is triggered on set to ensure the value is not null or whitespace.
        /// Property change notifications are raised for both the value and validation errors.
        /// </summary>
        /// <remarks>Setting this property to an invalid value will raise validation errors, which can be
        /// observed via property change notifications.</remarks>
        public string CompanyName
        {
            // Bindings read the stored field, so the getter reflects any value, valid or not.
            get => _companyName;
            set
            {
                // The field is stored before validation, so an invalid name is kept and shown
                // while its error is reported.
                _companyName = value;
                // Called from the setter, so CallerMemberName supplies "CompanyName" as the key.
                // Moving this call into another method would change that key and the binding would
                // no longer find its errors.
                ValidateProperty(value);
                // Errors are raised before the value change is signalled, so the UI already has
                // the error state when it redraws the new value.
                SignalPropertyChanged(nameof(CompanyName));
            }
        }

        private string _companyEmail;
        /// <summary>
        /// Gets or sets the email address associated with the company.
        /// </summary>
        /// <remarks>No validation is performed when set. Property change notifications are
        /// raised to indicate updates to this property.</remarks>
        public string CompanyEmail
        {
            get => _companyEmail;
            set
            {
                // Unlike CompanyName, the email is not checked here. Only ValidateFields or a
                // caller can flag it.
                _companyEmail = value;
                SignalPropertyChanged(nameof(CompanyEmail));
            }
        }

        private string _companyPhone;
        /// <summary>
        /// Gets or sets the company’s contact telephone number.
        /// </summary>
        /// <remarks>This property does not validate the format of the phone number.</remarks>
        public string CompanyPhone
        {
            get => _companyPhone;
            set
            {
                _companyPhone = value;
                SignalPropertyChanged(nameof(CompanyPhone));
            }
        }

        private string _companyAddress;
        /// <summary>
        /// Gets or sets the street address of the company.
        /// </summary>
        /// <remarks>No specific validation is performed on the input string.</remarks>
        public string CompanyAddress
        {
            get => _companyAddress;
            set
            {
                _companyAddress = value;
                SignalPropertyChanged(nameof(CompanyAddress));
            }
        }

        private string _companyPostalCode;
        /// <summary>
        /// Gets or sets the postal code associated with the company.
        /// </summary>
        public string CompanyPostalCode
        {
            get => _companyPostalCode;
            set
            {
                _companyPostalCode = value;
                SignalPropertyChanged(nameof(CompanyPostalCode));
            }
        }

        private string _companyCityCode;
        /// <summary>
        /// Gets or sets the company’s city code.
        /// </summary>
        /// <remarks>Changing this property updates the company’s city code and notifies listeners of
        /// the change.</remarks>
        public string CompanyCityCode
        {
            get => _companyCityCode;
            set
            {
                _companyCityCode = value;
                SignalPropertyChanged(nameof(CompanyCityCode));
            }
        }

        private string _companyOrgNo;
        /// <summary>
        /// Gets or sets the organization number for the company.
        /// </summary>
        /// <remarks>This property does not validate the format or correctness of the value.</remarks>
        public string CompanyOrgNo
        {
            get => _companyOrgNo;
            set
            {
                _companyOrgNo = value;
                SignalPropertyChanged(nameof(CompanyOrgNo));
            }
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
        
        /// <summary>
        /// Gets a value indicating whether the entity contains validation errors.
        /// </summary>
        public bool HasErrors
        {
            // This counts only entries that hold at least one message. ValidateProperty adds an
            // entry even when the value passes, but such an empty entry is not counted here.
            get { return _validationErrors.Values.Any(errors => errors.Count > 0); }
        }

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
            // WPF asks with a null or empty name for errors on the whole object. This returns null
            // rather than an empty list, and for unknown names too.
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
            // The dictionary is replaced, not cleared, so errors left by earlier setter validation
            // are dropped. Properties not checked below lose any error without an ErrorsChanged
            // event being raised for them.
            _validationErrors = new Dictionary<string, List<string>>();

            // A set, so each property is notified once even if it gets several messages.
            var propertiesToNotify = new HashSet<string>();
            var hasValidationErrors = false;

            // Only the name is required here. Empty or whitespace-only input, for example "   ",
            // fails.
            if (string.IsNullOrWhiteSpace(CompanyName))
            {
                AddError(nameof(CompanyName), CytefenResource.RequiredErrorMessage);
                propertiesToNotify.Add(nameof(CompanyName));
            }

            if (propertiesToNotify.Count > 0)
            {
                Logger.LogVerbose("Property count {Count}",
                    propertiesToNotify.Count);
                // The result is true when there ARE errors. Callers must treat true as "do not
                // proceed".
                hasValidationErrors = true;
                foreach (var item in propertiesToNotify)
                {
                    // Events are raised only after all checks, so handlers see the complete error
                    // set.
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
            // This guards against the case where no caller name is supplied and null is passed
            // explicitly.
            if (string.IsNullOrEmpty(propertyName))
                return;

            // Any earlier messages for this property are cleared, so the list holds only the
            // result of this call.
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
                // Whitespace counts as empty. A value of "  " fails, but " a " passes.
                _validationErrors[propertyName].Add(CytefenResource.RequiredErrorMessage);
                Logger.LogVerbose("value is null");
            }

            // Validate email format
            if (propertyName.IndexOf("CompanyEmail", System.StringComparison.OrdinalIgnoreCase) == 0 && !_regEMail.IsMatch(value))
            {
                _validationErrors[propertyName].Add(CytefenResource.ValidEmail);
                Logger.LogVerbose("email not valid");
            }

            // This is raised even when no message was added, so the UI can remove an error shown
            // earlier.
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
            // The event is read twice, so a handler removed between the check and the call would
            // make the call on null. This only matters if handlers are removed from another
            // thread.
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
            // This appends to an existing entry, so calling it twice for one property gives two
            // messages, not one.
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
