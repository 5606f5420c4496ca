namespace Cytefen.SharePoint.Abstractions.Model.ContextInformation
{
    /// <summary>
    /// Information about a SharePoint site, web and a list 
    /// </summary>
    public interface IContextSiteAndWebAndListUrlInformation : IContextSiteAndWebUrlInformation, IContextListUrlInformation     
    {

    }
}
