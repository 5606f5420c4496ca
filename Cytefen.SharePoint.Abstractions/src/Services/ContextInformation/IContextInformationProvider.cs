using System.Threading.Tasks;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Services.ContextInformation
{
    /// <summary>
    /// An object that can retrieve <see cref="IContextInformation"/> from a sharepoint URL
    /// </summary>
    [PublicAPI]
    public interface IContextInformationProvider
    {
        /// <summary>
        /// Gets the <see cref="IContextInformation"/> by looking at the URL and resolving it against
        /// the SharePoint API
        /// </summary>
        /// <param name="sharePointUrl">A SharePoint URL (to any Site, Web or List)</param>
        /// <returns>The context information for the SharePoint URL</returns>
        [Pure]
        [NotNull, ItemNotNull]
        Task<IContextInformation> GetContextInformationAsync([NotNull] string sharePointUrl);
    }
}
