using System.Threading.Tasks;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Services.ContextInformation
{
    /// <summary>
    /// An object that can retrieve <see cref="IContextInformationWithList"/> from a sharepoint URL
    /// </summary>
    [PublicAPI]
    public interface IContextInformationWithListProvider
    {
        /// <summary>
        /// Gets the <see cref="IContextInformationWithList"/> by looking at the URL and resolving it against
        /// the SharePoint API
        /// </summary>
        /// <param name="absoluteSharePointUrl">A SharePoint URL to a list</param>
        /// <returns>The context information (including the list) for the SharePoint URL</returns>
        [Pure]
        [NotNull]
        [ItemNotNull]
        Task<IContextInformationWithList> GetContextInformationWithListAsync([NotNull] string absoluteSharePointUrl);
    }
}
