/*
 * Builds the paging-info strings that ask a list query for the page after a given item id. The
 * string can be scoped to a folder and can carry the last item's object type as sort behaviour.
 * The class also holds a paged view definition capped at MaximumRowLimit rows per page.
 */
using System;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Tools
{
    [PublicAPI]
    //// Reference https://blogs.msdn.microsoft.com/mcsitpro/2012/05/01/using-pagination-with-the-queryoptions-class-in-windows-powershell/
    public static class QueryPagingHelper
    {
        //// NOTE: Used instead of infinite to be tolerant against folders with large ammounts of items
        private static readonly int MaximumRowLimit = 5000;

        [NotNull]
        private static readonly string RequestContentType = "application/json;odata=verbose";

        /// <summary>
        /// The view covers items in all folders (Scope All), returns pages of at most 5000 rows and
        /// orders by Id, so the last id seen gives a stable page boundary.
        /// </summary>
        [NotNull]
        private static XElement AllItemsInFolderView { get; } = new XElement(
            "View",
            new XAttribute("Scope", "All"),
            new XElement("RowLimit",
                MaximumRowLimit,
                new XAttribute("Paged", true)
            ),
            new XElement("Query",
                new XElement("OrderBy",
                    new XElement("FieldRef",
                        new XAttribute("Name", "Id")
                    )
                )
            )
        );


        public static string GenerateNextPagePagingInfo(int currentLastId, string targetFolder, int lastFileSystemObjectType)
        {
            // A non-positive id means no page has been read yet, so an empty string is returned
            // instead of paging info.
            if (currentLastId <= 0)
            {
                return string.Empty;
            }

            // Example: id 120, folder "/sites/a/Docs/Sub" and type 1 give
            // "Paged=TRUE&p_ID=120&RootFolder=%2Fsites%2Fa%2FDocs%2FSub&p_SortBehavior=1", because
            // EscapeDataString also encodes slashes.
            var result = string.Format("Paged=TRUE&p_ID={0}&RootFolder={1}", currentLastId, Uri.EscapeDataString(targetFolder));
            // A negative object type omits p_SortBehavior, while zero is still written.
            if (lastFileSystemObjectType >= 0)
            {
                result += string.Format("&p_SortBehavior={0}", lastFileSystemObjectType);
            }

            return result;
        }

        public static string GenerateNextPagePagingInfo(int currentLastId, int lastFileSystemObjectType)
        {
            if (currentLastId <= 0)
            {
                return string.Empty;
            }

            var result = string.Format("Paged=TRUE&p_ID={0}", currentLastId);
            if (lastFileSystemObjectType >= 0)
            {
                result += string.Format("&p_SortBehavior={0}", lastFileSystemObjectType);
            }

            return result;
        }
    }
}
