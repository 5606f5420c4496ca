/*
 * Builds a REST URL that addresses one list item by list GUID and item id through the @a1 and @a2
 * parameter aliases, then appends the method name and any extra query parameters.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Tools
{
    internal static class ApiUrlBuilder
    {
        internal static string BuildApiUrl(string contextUrl, Guid listId, int listItemId, string apiMethodName, string additionalUrlParams)
        {
            var additionalParamsPostFix = string.Empty;
            if (!string.IsNullOrWhiteSpace(additionalUrlParams))
            {
                additionalParamsPostFix = "&" + additionalUrlParams;
            }

            // Format B wraps the GUID in braces and both values are single-quoted; an item id of
            // 7, for example, gives "&@a2='7'".
            var itemListIdParam = Uri.EscapeUriString($"'{listId:B}'");
            var itemIdParam = Uri.EscapeUriString($"'{listItemId}'");
            var queryUrl = contextUrl +
                           "/_api/web/Lists(@a1)/GetItemById(@a2)/" +
                           apiMethodName +
                           "?@a1=" + itemListIdParam +
                           "&@a2=" + itemIdParam +
                           additionalParamsPostFix;

            return queryUrl;
        }
    }
}
