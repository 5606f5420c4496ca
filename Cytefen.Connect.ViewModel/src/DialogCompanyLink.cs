/*
 * Holds the fields of a company-link dialog and validates them for WPF binding through
 * INotifyDataErrorInfo. Errors are kept per property name in one dictionary of message lists. Each
 * validated setter re-checks its own field as it is typed, while ValidateFields rebuilds the
 * dictionary for the whole form and picks the required fields from the selected link type. Both
 * paths raise ErrorsChanged so bound controls call GetErrors, and HasErrors reads the same
 * dictionary. Changing the link type, or leaving the Contact module, drops stored errors so that
 * checks made for the previous selection do not linger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Settings = Cytefen.Connect.WpfControls.Settings;

using System.ComponentModel;
using Cytefen.Connect.WpfControls.ModalPopUps;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Class DialogCompanyLink.
    /// </summary>
    public class DialogCompanyLink : BaseViewModel,  ICompanyLinkPopUp, INotifyDataErrorInfo
    {
        #region Public Properties
        /// <summary>
        /// Identifier
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Link Types Collectioion
        /// </summary>
        public List<string> LinkTypesCollectioion
        {
            get => _linkTypesCollectioion;
            set
            {
                _linkTypesCollectioion = value;
                SignalPropertyChanged(nameof(LinkTypesCollectioion));
            }
        }

        /// <summary>
        /// Drop down selected value for link types
        /// </summary>
        public string LinkTypeSelectedValue
        {
            get => _linkTypeSelectedValue;
            set
            {
                // Drops every stored error, since each link type requires a different set of
                // fields. HasErrors reports false from here until a field is validated again.
                ValidationErrors.Clear();
                _linkTypeSelectedValue = value;
                SignalPropertyChanged(nameof(LinkTypeSelectedValue));
            }
        }

        /// <summary>
        /// Company Link Title
        /// </summary>
        public string CompanyLinkTitle
        {
            get => _companyLinkTitle;
            set
            {
                _companyLinkTitle = value;
                // The field is assigned before validating so the check sees the new text.
                // CallerMemberName passes "CompanyLinkTitle" as the dictionary key.
                ValidateProperty(value);
                SignalPropertyChanged(nameof(CompanyLinkTitle));
            }
        }
        /// <summary>
        /// Company Link URL
        /// </summary>
        public string CompanyLinkUrl
        {
            get => _companyLinkUrl;
            set
            {
                _companyLinkUrl = value;
                // Must come after the assignment above, because for this property ValidateProperty
                // matches the URL pattern against CompanyLinkUrl itself rather than its value
                // argument.
                ValidateProperty(value);
                SignalPropertyChanged(nameof(CompanyLinkUrl));
            }
        }
        /// <summary>
        /// Sites Collectioion
        /// </summary>
        public List<string> SitesCollectioion
        {
            get => _sitesCollectioion;
            set
            {
                _sitesCollectioion = value;
                SignalPropertyChanged(nameof(SitesCollectioion));
            }
        }
        /// <summary>
        /// Drop down selected value for sites and place 
        /// </summary>
        public string SitesSelectedValue
        {
            get => _sitesSelectedValue;
            set
            {
                _sitesSelectedValue = value;
                SignalPropertyChanged(nameof(SitesSelectedValue));
            }
        }
        /// <summary>
        /// This is for POSTFIX value user entered
        /// </summary>
        public string PostFixValue
        {
            get => _postFixValue;

            set
            {
                _postFixValue = value;
                // These validated setters flag an empty value as required whatever the link type.
                // For example, clearing this while the type is not Linklist still stores an error
                // until ValidateFields or a link-type change replaces it.
                ValidateProperty(value);
                SignalPropertyChanged(nameof(PostFixValue));
            }
        }
        /// <summary>
        /// For Query XML
        /// </summary>
        public string QueryXml
        {
            get => _queryXml;
            set
            {
                _queryXml = value;
                SignalPropertyChanged(nameof(QueryXml));
            }
        }
        /// <summary>
        /// LocationLookUp
        /// </summary>
        public string LocationLookUp
        {
            get => _locationLookUp;
            set
            {
                _locationLookUp = value;
                ValidateProperty(value);
                SignalPropertyChanged(nameof(LocationLookUp));
            }
        }
        /// <summary>
        /// Cytefen Modules Collection
        /// </summary>
        public List<string> CytefenModulesCollection
        {
            get => _cytefenModulesCollection;
            set
            {
                _cytefenModulesCollection = value;
                SignalPropertyChanged(nameof(CytefenModulesCollection));
            }
        }
        /// <summary>
        /// Installation Languages
        /// </summary>
        public List<string> InstallationLanguages
        {
            get => _installationLanguages;
            set
            {
                _installationLanguages = value;
                SignalPropertyChanged(nameof(InstallationLanguages));
            }
        }
        /// <summary>
        /// Cytefen Modules Collection Selected Value
        /// </summary>
        public string CytefenModulesSelectedValue
        {
            get => _cytefenModulesSelectedValue;
            set
            {
                // Tests the old value before it is replaced. Leaving the Contact module removes
                // the contact-title error, because ValidateFields requires that title only for
                // Contact, and signals the title so its binding re-reads it.
                if (_cytefenModulesSelectedValue == CytefenModuleTypes.Contact)
                {
                    if (ValidationErrors.ContainsKey("CompanyLinksContactTitle"))
                    {
                        ValidationErrors.Remove("CompanyLinksContactTitle");
                    }
                    SignalPropertyChanged(nameof(CompanyLinksContactTitle));
                }
                _cytefenModulesSelectedValue = value;
                SignalPropertyChanged(nameof(CytefenModulesSelectedValue));
            }
        }
        /// <summary>
        /// Language Selected Value
        /// </summary>
        public string LanguageSelectedValue
        {
            get => _languageSelectedValue;
            set
            {
                _languageSelectedValue = value;
                SignalPropertyChanged(nameof(LanguageSelectedValue));
            }
        }
        /// <summary>
        /// Title of the invomodule
        /// </summary>
        public string CompanyLinksCytefenModuleTitle
        {
            get => _companyLinksCytefenModuleTitle;
            set
            {
                _companyLinksCytefenModuleTitle = value;
                ValidateProperty(value);
                SignalPropertyChanged(nameof(CompanyLinksCytefenModuleTitle));
            }
        }
        /// <summary>
        /// Title of the contact
        /// </summary>
        public string CompanyLinksContactTitle
        {
            get => _companyLinksContactTitle;
            set
            {
                _companyLinksContactTitle = value;
                // Checked here on every edit, even though ValidateFields only requires it when the
                // Contact module is selected.
                ValidateProperty(value);
                SignalPropertyChanged(nameof(CompanyLinksContactTitle));
            }
        }
        /// <summary>
        /// Name of the collection to be sent
        /// </summary>
        public string CompanyLinksCollectionName
        {
            get => _companyLinksCollectionName;
            set
            {
                _companyLinksCollectionName = value;
                ValidateProperty(value);
                SignalPropertyChanged(nameof(CompanyLinksCollectionName));
            }
        }

        /// <summary>
        /// Error Text
        /// </summary>
        public string ErrorText
        {
            get => _errorText;
            set
            {
                _errorText = value;
                SignalPropertyChanged(nameof(ErrorText));
            }
        }
        #endregion


        #region Private members
        /// <summary>
        /// Backing fields, each written only through its property setter so that PropertyChanged is
        /// raised.
        /// </summary>
        private List<string> _linkTypesCollectioion;
        private string _linkTypeSelectedValue;
        private string _companyLinkTitle;
        private string _companyLinkUrl;
        private List<string> _sitesCollectioion;
        private string _sitesSelectedValue;
        private string _postFixValue;
        private string _queryXml;
        private string _locationLookUp;
        private List<string> _cytefenModulesCollection;
        private List<string> _installationLanguages;
        private string _cytefenModulesSelectedValue;
        private string _languageSelectedValue;
        private string _companyLinksCytefenModuleTitle;
        private string _companyLinksContactTitle;
        private string _companyLinksCollectionName;
        private string _errorText;
        /// <summary>
        /// Shared by every instance and used only for entry, exit and verbose tracing. It has no
        /// effect on any validation result.
        /// </summary>
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;
        #endregion
        #region Methods
        /// <summary>
        /// Formatting the data in dialog
        /// </summary>
        /// <returns>pass the hasError flag</returns>  
        public bool ValidateFields()
        {
            Logger.LogInformation("Entered in method", Logger.GetCallingMemberDetailsWithFilePath());
            //remove all the previous error and add new again
            ValidationErrors = new Dictionary<string, List<string>>();
            // Names of the failing properties, gathered so that ErrorsChanged is raised once per
            // property after all checks have filled the dictionary.
            HashSet<string> errorListPropertyName = new HashSet<string>();

            bool hasError = false;

            {
                // Every type other than CytefenModule needs a title and a URL. Linklist
                // additionally needs LocationLookUp and PostFixValue.
                if (LinkTypeSelectedValue != CompanyLinkUiTypes.CytefenModule)
                {
                    Logger.LogVerbose("Checking for selected value is not invomodule");
                    if (string.IsNullOrWhiteSpace(CompanyLinkTitle))
                    {
                        AddError(nameof(CompanyLinkTitle), CytefenResource.RequiredErrorMessage);
                        errorListPropertyName.Add(nameof(CompanyLinkTitle));
                    }
                    //Check url is empty -Starts
                    if (string.IsNullOrWhiteSpace(CompanyLinkUrl))
                    {
                        AddError(nameof(CompanyLinkUrl), CytefenResource.RequiredErrorMessage);
                        errorListPropertyName.Add(nameof(CompanyLinkUrl));
                    }
                    else if (!Regex.IsMatch(CompanyLinkUrl, @"^(http|http(s)?://)?([\w-]+\.)+[\w-]+(:\d+)?([/?#]\S*)?$",
                        RegexOptions.IgnoreCase))
                    {
                        AddError(nameof(CompanyLinkUrl), "Url is not in valid format.");
                        errorListPropertyName.Add(nameof(CompanyLinkUrl));
                    }
                    //Check url is empty -Ends
                    if (LinkTypeSelectedValue == CompanyLinkUiTypes.Linklist)
                    {
                        Logger.LogVerbose("Checking for selected value is  Linklist");
                        if (string.IsNullOrWhiteSpace(LocationLookUp))
                        {
                            AddError(nameof(LocationLookUp), CytefenResource.RequiredErrorMessage);
                            errorListPropertyName.Add(nameof(LocationLookUp));
                        }
                        if (string.IsNullOrWhiteSpace(PostFixValue))
                        {
                            AddError(nameof(PostFixValue), CytefenResource.RequiredErrorMessage);
                            errorListPropertyName.Add(nameof(PostFixValue));
                        }
                    }
                }

                // Tested separately from the branch above, and the two conditions are exact
                // opposites, so exactly one of the two sets of checks runs for any selected value.
                if (LinkTypeSelectedValue == CompanyLinkUiTypes.CytefenModule)
                {
                    Logger.LogVerbose("Checking for selected value is  invomodule");
                    if (string.IsNullOrWhiteSpace(CompanyLinksCytefenModuleTitle))
                    {
                        AddError(nameof(CompanyLinksCytefenModuleTitle), CytefenResource.RequiredErrorMessage);
                        errorListPropertyName.Add(nameof(CompanyLinksCytefenModuleTitle));
                    }
                    // The contact title is required only when the Contact module is chosen; the
                    // module and collection titles are always required for this type.
                    if (CytefenModulesSelectedValue == CytefenModuleTypes.Contact)
                    {
                        if (string.IsNullOrWhiteSpace(CompanyLinksContactTitle))
                        {
                            Logger.LogVerbose("Checking for selected value is  invomodule and Contact");
                            AddError(nameof(CompanyLinksContactTitle), CytefenResource.RequiredErrorMessage);
                            errorListPropertyName.Add(nameof(CompanyLinksContactTitle));
                        }
                    }
                    if (string.IsNullOrWhiteSpace(CompanyLinksCollectionName))
                    {
                        AddError(nameof(CompanyLinksCollectionName), CytefenResource.RequiredErrorMessage);
                        errorListPropertyName.Add(nameof(CompanyLinksCollectionName));
                    }
                }
            }
            // Events are raised only after every check, so a handler that calls GetErrors or
            // HasErrors sees the complete result.
            if (errorListPropertyName.Count > 0)
            {
                Logger.LogVerbose("Property count {Count}", errorListPropertyName.Count);
                hasError = true;
                foreach (string property in errorListPropertyName)
                {
                    RaiseErrorsChanged(property);
                }
            }
            Logger.LogInformation("Exit method", Logger.GetCallingMemberDetailsWithFilePath());

            // True when at least one field failed; the messages are then available through
            // GetErrors.
            return hasError;
        }


        #endregion

        #region Data Validation
        /// <summary>
        /// Maps property names to their messages. A key with an empty list means the field was
        /// checked and passed, which is why HasErrors tests list counts rather than keys.
        /// ValidateFields replaces the whole instance.
        /// </summary>
        private Dictionary<string, List<string>> ValidationErrors = new Dictionary<string, List<string>>();

        /// <summary>
        /// Implementation of <see cref="INotifyDataErrorInfo" />.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Implementation of <see cref="INotifyDataErrorInfo" />.
        /// </summary>
        public bool HasErrors => ValidationErrors.Values.Any(errors => errors.Count > 0);

        /// <summary>
        /// Return the Error collection for the perticular perporty.
        /// </summary>
        /// <param name="propertyName">Name of the perporty</param>
        /// <returns>returns List of errors</returns>
        public IEnumerable GetErrors(string propertyName)
        {
            // A null or empty name, or a field never validated, yields null. Otherwise the stored
            // list itself is returned, so a later ValidateProperty that clears and refills it also
            // changes what the caller holds.
            if (string.IsNullOrEmpty(propertyName) || !ValidationErrors.ContainsKey(propertyName))
            {
                return null;
            }
            return ValidationErrors[propertyName];
        }

        /// <summary>
        /// Validate the filed based on the changed proeprty
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="propertyName">Name of the perporty</param>
        private void ValidateProperty(string value, [CallerMemberName] string propertyName = null)
        {
            Logger.LogInformation("Entered in method", Logger.GetCallingMemberDetailsWithFilePath());
            // The name comes from the calling setter through CallerMemberName; without it there is
            // no key to store errors under.
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }
            // Reuses the existing list rather than replacing it. A property seen for the first
            // time gets an empty list, which HasErrors counts as no error.
            if (ValidationErrors.ContainsKey(propertyName))
            {
                ValidationErrors[propertyName].Clear();
            }
            else
            {
                ValidationErrors.Add(propertyName, new List<string>());
            }
            Logger.LogVerbose("Cleared old property values {PropertyName}-- {Value}", propertyName, value);
            // Validate Required field
            if (string.IsNullOrWhiteSpace(value))
            {
                ValidationErrors[propertyName].Add(CytefenResource.RequiredErrorMessage);
                Logger.LogVerbose("value is null");
            }
            //Validatin of url in valid formats
          
            if (propertyName == "CompanyLinkUrl")
            {
                // Runs in addition to the required check. A blank URL therefore collects both
                // messages, because the pattern needs at least one dot.
                if (!Regex.IsMatch(CompanyLinkUrl, @"^(http|http(s)?://)?([\w-]+\.)+[\w-]+(:\d+)?([/?#]\S*)?$",
                    RegexOptions.IgnoreCase) && (ValidationErrors.ContainsKey(propertyName)))
                {
                    Logger.LogVerbose("Regex is not valid for the data");
                    ValidationErrors[propertyName].Add("Url is not in valid format.");
                }
            }

            // Raised even when the field is now valid, so bound controls re-read an emptied list.
            RaiseErrorsChanged(propertyName);
            Logger.LogInformation("Exit method", Logger.GetCallingMemberDetailsWithFilePath());
        }

        private void RaiseErrorsChanged(string propertyName)
        {
            //Notify the RaiseErrors Method with the propeter (binded) value is changed so it will invoke GeteError method.
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only appends; unlike ValidateProperty it never clears, so ValidateFields replaces the
        /// dictionary first to avoid keeping old messages.
        /// </summary>
        private void AddError(string propertyName, string errorMessage)
        {
            Logger.LogVerbose("Checkind dictionary for {PropertyName}", propertyName);
            //Check if dictionary already has this property
            if (ValidationErrors.ContainsKey(propertyName))
            {
                Logger.LogVerbose("Property not Exist");
                ValidationErrors[propertyName].Add(errorMessage);
            }
            //Add new property to the dictionary
            else
            {
                Logger.LogVerbose("Property Exist");
                ValidationErrors[propertyName] = new List<string> { errorMessage };
            }
        }

        #endregion
    }
}
