/*
 * Lists a CytefenUrl's path segments: its Folders as stored, followed by File when that is not
 * blank; GetUrlRelativeTo and UrlTools.IsRootUrl count and compare these lists.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
namespace Cytefen.UrlUtilities
{
    public static class CytefenUrlExtensions
    {
        [NotNull, ItemNotNull]
        public static IReadOnlyList<string> GetFoldersAndFile([NotNull] this CytefenUrl cytefenUrl)
        {
            var foldersAndFile = new List<string>();
            var folders = cytefenUrl.Folders;
            if (folders != null)
            {
                foldersAndFile.AddRange(folders);
            }

            var file = cytefenUrl.File;
            if (!string.IsNullOrWhiteSpace(file))
            {
                foldersAndFile.Add(file);
            }

            return foldersAndFile;
        }
    }
}
