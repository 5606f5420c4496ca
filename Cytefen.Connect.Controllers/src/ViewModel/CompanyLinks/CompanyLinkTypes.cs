namespace Cytefen.Connect.ViewModel.CompanyLinks
{
    /// <summary>
    /// Values of a company link's stored Type: a plain SharePoint location, or a link list whose
    /// location is built from list fields by the getters in its Settings.
    /// </summary>
    public static class CompanyLinkTypes
    {
        public const string SharePoint = "SharePoint";
        public const string Linklist = "Linklist";
    }
}
