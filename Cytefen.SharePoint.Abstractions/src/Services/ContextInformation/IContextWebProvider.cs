using System.Threading.Tasks;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Services.ContextInformation
{
    /// <summary>
    /// An object that can retrieve the URL information of a site collection and web from a sharepoint URL
    /// </summary>
    [PublicAPI]
    public interface IContextWebProvider
    {
        /// <summary>
        /// Resolves a <see cref="IContextSiteAndWebUrlInformation"/> for the site collection and web that is the root 
        /// of the web for which the URL is intended to
        /// </summary>
        /// <remarks>
        /// The URL parameter DOES NOT have to point to the root of a site or web, it could for example be the URL
        /// to a list in a web
        /// </remarks>
        /// <param name="sharePointUrl">A sharepoint URL - could be to a site, to a web or a to a list</param>
        /// <returns>The URL information for the site collection and web that is the root of the web that the URL points to</returns>
        [Pure]
        [NotNull]
        [ItemNotNull]
        Task<IContextSiteAndWebUrlInformation> GetContextWebInformationAsync([NotNull] string sharePointUrl);
    }
}
