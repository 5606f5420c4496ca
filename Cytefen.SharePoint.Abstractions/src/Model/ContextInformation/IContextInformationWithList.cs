namespace Cytefen.SharePoint.Abstractions.Model.ContextInformation
{
    /// <summary>
    /// SharePoint context information (see <see cref="IContextInformation"/>) that also knows the list the URL points to
    /// </summary>
    public interface IContextInformationWithList : IContextInformation, IContextSiteAndWebAndListUrlInformation
    {
    }
}
