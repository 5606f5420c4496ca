/*
 * Exposes the full URL of a SharePoint site, marked never null.
 */
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.ContextInformation
{
    public interface IContextSiteUrlInformation
    {
        [NotNull] string SiteFullUrl { get; }
    }
}
