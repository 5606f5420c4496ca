/*
 * Asynchronously gets a form digest and its timeout for a SharePoint URL. Both the task and its
 * result are marked never null.
 */
using System.Threading.Tasks;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Services.ContextInformation
{
    [PublicAPI]
    public interface IRequestDigestProvider
    {
        [Pure]
        [ItemNotNull]
        [NotNull]
        Task<IRequestDigestInformation> GetRequestDigestAsync([NotNull] string sharePointUrl);
    }
}
