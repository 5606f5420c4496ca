using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.ContextInformation
{
    /// <summary>
    /// SharePoint context information at the Site level (meaning that the context only contains information about a site) 
    /// </summary>
    [PublicAPI]
    public interface IContextInformationOnlySite : IRequestDigestInformation, IVersionContextInformation
    {
        /// <summary>
        /// The time zone of the SharePoint site
        /// </summary>
    }
}
