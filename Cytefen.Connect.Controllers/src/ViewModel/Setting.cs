namespace Cytefen.Connect.ViewModel.Model
{
    /// <summary>
    /// Admin or user settings as returned by the settings API: one XML document with a root
    /// "Settings" element holding one element per tag.
    /// </summary>
    public class Setting
    {
        public string SettingXml { get; set; }
    }
}
