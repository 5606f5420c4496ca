/*
 * Builds absolute URLs for a definition's target list or library and exposes definition lookup as
 * an IField extension. A relative TargetWebUrl is resolved against the FullHost of a
 * caller-supplied fallback URL. The two public-facing variants differ only in whether a "Lists"
 * segment is inserted before the root folder name.
 */
using CommunityToolkit.Diagnostics;
using Cytefen.SharePoint.Abstractions.Model;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.AutoComplete
{
    public static class CytefenAutoCompleteDefinitionExtensions
    {
        [NotNull]
        private static string GetAbsoluteUrlForTarget(
            [NotNull] CytefenAutoCompleteDefinition cytefenAutoCompleteDefinition,
            [NotNull] string fallbackHostUrl,
            bool isList)
        {
            Guard.IsNotNull(cytefenAutoCompleteDefinition, nameof(cytefenAutoCompleteDefinition));
            Guard.IsNotNullOrWhiteSpace(fallbackHostUrl, nameof(fallbackHostUrl));
            
            // Only the FullHost part of the fallback is kept, so any path it carries is dropped
            // before combining.
            fallbackHostUrl = new CytefenUrl(fallbackHostUrl).FullHost;
            var webUrl = new CytefenUrl(cytefenAutoCompleteDefinition.TargetWebUrl);
            var rootFolderName = cytefenAutoCompleteDefinition.TargetListRootFolderName;

            // An absolute TargetWebUrl is used unchanged and the fallback is ignored.
            if (webUrl.IsAbsolute == false)
                webUrl = (CytefenUrl)UrlTools.CombineUrls(fallbackHostUrl, webUrl);

            // Lists get a "Lists" segment between the web URL and the root folder name, giving
            // web/Lists/folder, while libraries combine to web/folder directly.
            return isList
                ? UrlTools.CombineUrls(webUrl, "Lists", rootFolderName)
                : UrlTools.CombineUrls(webUrl, rootFolderName)! // For some reason R# can't figure out that the result of CombineUrls won't be null)
                ;
        }

        [NotNull]
        internal static string GetAbsoluteUrlForTargetList(
            [NotNull] this CytefenAutoCompleteDefinition cytefenAutoCompleteDefinition,
            [NotNull] string fallbackHostUrl)
        {
            return GetAbsoluteUrlForTarget(cytefenAutoCompleteDefinition, fallbackHostUrl, true);
        }

        [NotNull]
        internal static string GetAbsoluteUrlForTargetLibrary(
            [NotNull] this CytefenAutoCompleteDefinition cytefenAutoCompleteDefinition,
            [NotNull] string fallbackHostUrl)
        {
            return GetAbsoluteUrlForTarget(cytefenAutoCompleteDefinition, fallbackHostUrl, false);
        }

        /// <summary>
        /// Thin wrapper over Get, so it has the same null and field-type exceptions.
        /// </summary>
        public static CytefenAutoCompleteDefinition GetCytefenAutoCompleteDefinition([NotNull] this IField cytefenAutoCompleteFieldInformation)
        {
            return CytefenAutoCompleteDefinition.Get(cytefenAutoCompleteFieldInformation);
        }
    }
}
