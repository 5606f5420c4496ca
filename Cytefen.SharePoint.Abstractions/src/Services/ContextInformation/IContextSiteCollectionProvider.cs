using System.Threading.Tasks;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Services.ContextInformation
{
    /// <summary>
    /// An object that can retrieve the URL information of a site collection from a sharepoint URL
    /// </summary>
    [PublicAPI]
    public interface IContextSiteCollectionProvider
    {
        /// <summary>
        /// Resolves a <see cref="IContextSiteUrlInformation"/> for the site collection that is the root of the site
        /// for which the URL is intended to 
        /// </summary>
        /// <remarks>
        /// The URL parameter DOES NOT have to point to the root of a site collection, it could for example be the URL
        /// to a list in a site
        /// </remarks>
        /// <param name="sharePointUrl">A sharepoint URL - could be to a site, to a web or a to a list</param>
        /// <returns>The URL information for the site collection that is the root of the site that the URL points to</returns>
        [Pure]
        [NotNull]
        [ItemNotNull]
        Task<IContextSiteUrlInformation> GetContextSiteCollectionInformationAsync([NotNull] string sharePointUrl);
    }
}
