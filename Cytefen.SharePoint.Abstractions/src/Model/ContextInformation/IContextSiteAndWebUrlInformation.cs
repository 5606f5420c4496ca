namespace Cytefen.SharePoint.Abstractions.Model.ContextInformation
{
    /// <summary>
    /// Information about a SharePoint site and web. 
    /// </summary>
    public interface IContextSiteAndWebUrlInformation : IContextSiteUrlInformation, IContextWebUrlInformation
    {

    }
}
