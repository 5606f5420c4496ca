/*
 * Finds the balance folder that contains a URL inside a library. It first checks that the URL lies
 * under the library. It then drops the library's own path segments and takes as many further
 * segments as the structure's level count, plus one. The resulting folder URL and its last segment
 * are returned, or null if the URL does not reach that deep.
 */
using System;
using System.Linq;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList.Case;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList.BalanceStructure
{
    internal class FolderByBalanceStructureResolver
    {
        [CanBeNull]
        public static BalanceFolderInformation GetFolderInformationByStructure(BalanceFolderStructure folderStructure, CytefenUrl libraryUrl, CytefenUrl url)
        {
            // Name has no balance levels, so it is rejected outright. The solution classes check
            // for Name before calling this method to avoid the exception.
            if (folderStructure == BalanceFolderStructure.Name)
            {
                throw new ArgumentException($"Value {folderStructure} not supported");
            }

            // Case-insensitive prefix match on the unescaped path segments.
            if (!url.IsEqualOrSubUrlOf(libraryUrl))
            {
                return null;
            }

            // Trimming the slashes removes empty edge segments, so the segment counts of the two
            // URLs line up.
            var folderListRelative = libraryUrl.GetHostRelativeUrl().ToString().Trim('/').Split('/');
            var cytefenUrlParts = url.GetHostRelativeUrl().ToString().Trim('/').Split('/');

            // Skips by count alone. The prefix check above has already ensured that these leading
            // segments match the library's path.
            var relativeParts = cytefenUrlParts.Skip(folderListRelative.Length).ToList();

            var totalAllowedLevels = GetNumberOfBalanceLevels(folderStructure);
            // Requires at least one segment beyond the balance levels. With CaseQueueCaseNo (1
            // level), the parts ["Q"] give null, while ["Q","C7","doc"] continue.
            if (relativeParts.Count <= totalAllowedLevels)
            {
                return null;
            }

            // Continuing that example: Take(2) gives ["Q","C7"], so the result is the library URL
            // followed by "/Q/C7", with the name "C7".
            var urlPartsInBalanceFolderStructure = relativeParts.Take(totalAllowedLevels + 1).ToList();
            var folderName = urlPartsInBalanceFolderStructure.LastOrDefault();

            return new BalanceFolderInformation($"{libraryUrl}/{string.Join("/", urlPartsInBalanceFolderStructure)}", folderName);
        }

        private static int GetNumberOfBalanceLevels(BalanceFolderStructure folderStructure)
        {
            switch (folderStructure)
            {
                case BalanceFolderStructure.CaseQueueYearMonthCaseNo: return 2;
                case BalanceFolderStructure.CaseQueueCaseNo: return 1;
                // Name falls through to 0 here, but the check at the top of the public method has
                // already rejected it.
                case BalanceFolderStructure.Name: 
                default: return 0;
            }
        }
    }
}
