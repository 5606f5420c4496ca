/*
 * A fully settable set of company-link text fields; ActionName and WindowTitle have no counterpart
 * on ICompanyLink, and it holds no icons, XML or list reference.
 */
namespace Cytefen.Connect.WpfControls.Settings.CompanyLinks
{
    public interface INewCompanyLink
    {
        string Title { get; set; }
        string Url { get; set; }
        string Type { get; set; }
        string LocationLookupField { get; set; }
        string PostFix { get; set; }
        string Id { get; set; }
        string ActionName { get; set; }
        string ShowSitesType { get; set; }
        string QueryXml { get; set; }
        string Title2 { get; set; }
        string CollectionName { get; set; }
        string CytefenModuleName { get; set; }
        string CytefenModule { get; set; }
        string InstallationLanguage { get; set; }
        string WindowTitle { get; set; }
    }
}
