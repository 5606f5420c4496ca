using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.SharePoint.Schema;
using Cytefen.Restful.Shenanigans.Information.Item.Objects;

namespace Cytefen.LocationData.SharePoint.List.Validation
{
    internal static class UpdatedItemExceptionValidation
    {
        /// <summary>
        /// A failed update throws, except when it only set document links: a link that could not
        /// be written must not fail saving the document itself, so that failure is only logged.
        /// </summary>
        public static bool ShouldThrowError(SetMetadataResult result, IReadOnlyDictionary<string, object> values)
        {
            if (result == null || result.Success)
                return false;

            var onlyDocLinks = values != null && values.Count > 0 &&
                               values.Keys.All(k => k.Equals(BuiltInCytefenFieldNames.DocLink, StringComparison.OrdinalIgnoreCase));

            return !onlyDocLinks;
        }
    }
}
