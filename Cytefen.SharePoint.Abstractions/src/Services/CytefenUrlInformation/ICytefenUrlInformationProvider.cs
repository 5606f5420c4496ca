using System.Threading.Tasks;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Services.CytefenUrlInformation
{
    /// <summary>
    /// An object capable of providing UrlInformation for URLs to items in a SharePoint farm
    /// </summary>
    [PublicAPI]
    public interface ICytefenUrlInformationProvider
    {
        /// <summary>
        /// Resolves an URL to its information
        /// </summary>
        [Pure]
        [NotNull]
        [ItemNotNull]
        Task<ICytefenUrlInformationResult> GetUrlInformationAsync([NotNull] string url);

        /// <summary>
        /// Gets the solution that a URL belongs to.
        /// </summary>
        [Pure]
        [NotNull]
        [ItemNotNull]
        Task<ICytefenSolution> GetSolutionInformationAsync([NotNull] string url);
    }
}
