/*
 * Lists the handler function interfaces a site handler supports, paged read-all and paged query,
 * as a new array on each access.
 */
using System;
using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.HandlerFunctions;

namespace Cytefen.LocationData.SharePoint.Site.SupportedFunctions
{
    internal class SupportedSiteHandlerFunctions
    {
        public static IReadOnlyList<Type> SupportedFunctions => new[]
        {
            typeof(IReadAllPaged),
            typeof(IQueryPaged)
        };
    }
}
