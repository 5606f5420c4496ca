/*
 * Holds the element names that select a getter; GetterFactory compares them case-sensitively and
 * has cases for five of the eight.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues.Getters
{
    class GetterTypes
    {
        public const string ContactValue = "ContactValue";
        public const string MailProperty = "MailProperty";
        public const string Today = "Today";
        public const string CurrentUser = "CurrentUser";
        public const string StaticValue = "StaticValue";
        public const string Conditional = "Conditional";
        public const string FirstValue = "FirstValue";
        public const string FileDetails = "FileDetails";
    }
}
