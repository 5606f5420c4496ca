using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.ContextInformation
{
    /// <summary>
    /// SharePoint context information which includes the <see cref="IContextInformationOnlySite"/> plus information about the web  
    /// </summary>
    public interface IContextInformation : IContextInformationOnlySite, IContextSiteAndWebUrlInformation
    {
    }
}
