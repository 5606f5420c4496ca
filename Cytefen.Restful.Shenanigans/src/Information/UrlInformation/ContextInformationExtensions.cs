using System;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation
{
    internal static class ContextInformationExtensions
    {
        /// <summary>Helps determine if the specified context information originates from a request inside the <i>root</i> web.</summary>
        public static bool IsSiteCollectionRootWeb([NotNull] this IContextInformation contextInformation)
        {
            // The root web has the same URL as its site collection. The comparison ignores case,
            // so differently cased URLs still count as the root.
            return contextInformation.WebFullUrl.Equals(contextInformation.SiteFullUrl, StringComparison.OrdinalIgnoreCase);
        }
    }
}
