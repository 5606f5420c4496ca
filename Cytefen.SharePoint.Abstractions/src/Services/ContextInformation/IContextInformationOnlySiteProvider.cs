/*
 * Asynchronously resolves site-level context information, meaning the request digest and version
 * details, for a SharePoint URL that must not be null.
 */
using System.Threading.Tasks;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Services.ContextInformation
{
    [PublicAPI]
    public interface IContextInformationOnlySiteProvider
    {
        Task<IContextInformationOnlySite> GetSiteLevelContextInformationAsync([NotNull] string sharePointUrl);
    }
}
