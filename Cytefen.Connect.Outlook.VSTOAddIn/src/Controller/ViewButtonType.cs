namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    /// <summary>
    /// The list view a metadata button opens; its name is the view type asked of the schema
    /// provider (ViewTypes.ViewTypeEdit).
    /// </summary>
    public enum ViewButtonType
    {
        Edit
    }
}
