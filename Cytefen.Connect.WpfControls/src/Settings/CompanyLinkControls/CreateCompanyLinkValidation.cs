/*
 * WPF validation rule whose Name selects which check runs on a bound value, so one class serves
 * several fields of the create form. Url must be non-empty and match the same URL pattern that
 * CreateCompanyLink uses; Title, LocationLookupField and Postfix must be non-empty; Create passes
 * any non-empty text with an empty message. Any other Name, null included, returns the valid
 * result without looking at the value.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace Cytefen.Connect.WpfControls.Settings.CompanyLinkControls
{
    /// <summary>
    /// Validation for Create Form
    /// </summary>
    public class CreateCompanyLinkValidation : ValidationRule
    {

        /// <summary>
        /// Values to be Validated
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name is compared case-sensitively, so "url" matches no check and is treated as valid. A
        /// value that is not a string makes the cast throw, and the catch turns that into a failed
        /// result whose message is "Illegal characters or " followed by the exception text.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string valueText = null;

            try
            {
                valueText = (string) value;
                if (Name == "Url")
                {
                    if (string.IsNullOrEmpty(valueText))
                    {
                        return new ValidationResult(false, "Url Cannot be Empty.");
                    }

                    MatchCollection url = Regex.Matches(valueText, @"^(http|http(s)?://)?([\w-]+\.)+[\w-]+(:\d+)?([/?#].*)?$");
                    if (url.Count == 0)
                    {
                        return new ValidationResult(false, "Url is not in valid format.");
                    }
                }

                if (Name == "Title" && string.IsNullOrEmpty(valueText))
                {
                    return new ValidationResult(false, "Title Cannot be Empty.");
                }

                if (Name == "LocationLookupField" && string.IsNullOrEmpty(valueText))
                {
                    return new ValidationResult(false, "Location Lookup Filed Cannot be Empty.");
                }
                if (Name == "Postfix")
                {
                    if (string.IsNullOrEmpty(valueText))
                    {
                        return new ValidationResult(false, "Postfix Value Cannot be Empty.");
                    }
                }

                if (Name == "Create")
                {
                    if (string.IsNullOrEmpty(valueText))
                    {
                        return new ValidationResult(false, "");
                    }
                    else
                    {
                        return new ValidationResult(true, "");
                    }
                }

                return ValidationResult.ValidResult;
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Illegal characters or " + e.Message);
            }
        }
    }
}
