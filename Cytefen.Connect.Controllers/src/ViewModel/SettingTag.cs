using Cytefen.Connect.ViewModel.Enums;

namespace Cytefen.Connect.ViewModel.Model
{
    /// <summary>
    /// Body of the settings API call that saves one tag value into the existing settings XML.
    /// </summary>
    public class SettingTag
    {
        public string ClientId { get; set; }

        public string UserId { get; set; }

        public bool IsAdmin { get; set; }

        public string Tag { get; set; }

        public string Value { get; set; }

        public SourceControlType SourceControlType { get; set; }

        public string SettingXml { get; set; }
    }
}
