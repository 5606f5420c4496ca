/*
 * Names the CAML view scopes and maps the integer codes 0 through 3 onto them in the order
 * declared. Indexing List with any other code throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace Cytefen.LocationData.SharePoint.Query.Builders.CamlBuilder
{
    internal class ViewScopes
    {
        public  const string DefaultValue = "DefaultValue";
        public const string Recursive = "Recursive";
        public const string RecursiveAll = "RecursiveAll";
        public const string FilesOnly = "FilesOnly";

        public static Dictionary<int, string> List = new Dictionary<int, string>
        {
            {0, DefaultValue},
            {1, Recursive},
            {2, RecursiveAll},
            {3, FilesOnly}
        };
    }
}
