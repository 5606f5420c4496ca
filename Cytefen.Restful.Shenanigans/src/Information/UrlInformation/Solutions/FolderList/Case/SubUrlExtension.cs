/*
 * Tests whether one URL's host-relative path starts with another's, comparing segment by segment,
 * ignoring case and after unescaping each segment.
 */
using Cytefen.UrlUtilities;
using System;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList.Case
{
    internal static class SubUrlExtension
    {
        public static bool IsEqualOrSubUrlOf(this CytefenUrl url, CytefenUrl subUrlOf)
        {
            // A missing parent URL never matches.
            if (subUrlOf == null)
            {
                return false;
            }

            var urlPath = url.GetHostRelativeUrl();
            var subUrlOfPath = subUrlOf.GetHostRelativeUrl();

            // Neither path is trimmed, so a leading "/" gives an empty first segment on both
            // sides. A trailing "/" on the parent adds an extra empty segment, so "/a/b" is not
            // counted as being under "/a/b/".
            var urlParts = urlPath.ToString().Split('/');
            var subUrlOfParts = subUrlOfPath.ToString().Split('/');

            // A shorter path cannot lie under a longer one.
            if (urlParts.Length < subUrlOfParts.Length)
            {
                return false;
            }

            for (var i = 0; i < subUrlOfParts.Length; i++)
            {
                if (!AreUrlPartsEqual(subUrlOfParts[i], urlParts[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool AreUrlPartsEqual(string partA, string partB)
        {
            if (partA == null && partB == null)
            {
                return true;
            }

            // Unescaping before the comparison makes "My%20Docs" equal to "my docs".
            return partA != null
                && partB != null
                && string.Equals(Uri.UnescapeDataString(partA), Uri.UnescapeDataString(partB), StringComparison.OrdinalIgnoreCase);
        }
    }
}
