namespace Cytefen.Connect.ViewModel.Enums
{
    /// <summary>
    /// The kind of settings control a saved tag value comes from.
    /// </summary>
    public enum SourceControlType
    {
        Textbox,
        Checkbox,
        RadioButton,
        CompanyLinks
    }
}
