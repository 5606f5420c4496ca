/*
 * WPF validation rule that accepts any non-empty string and rejects null or empty text with a
 * fixed message; unlike the Url check in CreateCompanyLinkValidation, it does not test the format.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.Settings.CompanyLinkControls
{
    public class UrlValidation : ValidationRule
    {
        /// <summary>
        /// Values to be Validated
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// A non-string value makes the cast throw, which is caught and returned as a failed result
        /// carrying the exception message.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty((string)value))
                {
                    return new ValidationResult(true, "");
                }
                else
                {
                    return new ValidationResult(false, "Url Cannot be Empty.");
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Illegal characters or " + e.Message);
            }
        }
    }
}
