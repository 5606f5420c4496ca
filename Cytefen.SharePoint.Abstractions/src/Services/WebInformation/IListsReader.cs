using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.SharePoint.Abstractions.Model.Lists;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Services.WebInformation
{
    /// <summary>
    /// A service capable of reading available lists on a SharePoint SPWeb
    /// </summary>
    [PublicAPI]
    public interface IListsReader
    {
        /// <summary>
        /// Returns some information about each of the lists on the SharePoint web that are available from the REST API
        /// </summary>
        /// <param name="absoluteWebUrl">The absolute URL of the SharePoint web to retrieve the list information from</param>
        /// <returns>Read only collection of <see cref="IMinimalListInformation"/></returns>
        [Pure]
        [NotNull, ItemNotNull]
        Task<IReadOnlyCollection<IMinimalListInformation>> GetListsAsync([NotNull] string absoluteWebUrl);
    }
}
