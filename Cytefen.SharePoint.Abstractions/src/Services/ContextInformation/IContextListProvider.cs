using System.Threading.Tasks;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Services.ContextInformation
{
    /// <summary>
    /// An object that can retrieve the URL information of a list from a sharepoint URL
    /// </summary>
    [PublicAPI]
    public interface IContextListProvider
    {
        /// <summary>
        /// Gets the <see cref="IContextSiteAndWebAndListUrlInformation"/> for the list specified in the URL
        /// </summary>
        /// <param name="sharePointUrl">A SharePoint URL to a list</param>
        /// <returns>The URL information for the SharePoint list specified in the URL</returns>
        [Pure]
        [NotNull]
        [ItemNotNull]
        Task<IContextSiteAndWebAndListUrlInformation> GetContextListInformationAsync(
            [NotNull] string sharePointUrl);
    }
}
