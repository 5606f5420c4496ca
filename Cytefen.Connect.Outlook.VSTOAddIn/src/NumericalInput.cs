using System.Text.RegularExpressions;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The rule of the create-case form's number and currency fields (CreateCaseModal.CheckNumericalInput):
    /// the text a key press would give must stay a number as the SharePoint number field reads it
    /// (invariant culture: an optional leading minus, digits, at most one '.' as decimal separator).
    /// </summary>
    public static class NumericalInput
    {
        private static readonly Regex NumberPattern = new Regex(@"^-?[0-9]*\.?[0-9]*$");

        public static bool IsNumerical(string text) => NumberPattern.IsMatch(text ?? string.Empty);
    }
}
