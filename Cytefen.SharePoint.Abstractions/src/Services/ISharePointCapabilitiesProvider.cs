using System.Threading.Tasks;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Services
{
    /// <summary>
    /// Gets the capabilities of a SharePoint server
    /// </summary>
    [PublicAPI]
    public interface ISharePointCapabilitiesProvider
    {
        /// <summary>
        /// Capabilities depend on the server version behind the URL.
        /// </summary>
        [Pure, NotNull, ItemNotNull]
        Task<ISharePointCapabilities> GetCapabilitiesAsync(string url);
    }
}
