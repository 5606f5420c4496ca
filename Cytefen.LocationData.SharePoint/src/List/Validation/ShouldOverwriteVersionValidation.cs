using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.SharePoint.Options;
using Cytefen.LocationData.SharePoint.Schema;

namespace Cytefen.LocationData.SharePoint.List.Validation
{
    internal static class ShouldOverwriteVersionValidation
    {
        /// <summary>
        /// An update that only sets document links overwrites the current version instead of
        /// adding one, unless the settings say links increment the version or the item's list is
        /// one of the listed exceptions (matched by list URL or list name, ignoring case).
        /// </summary>
        public static bool Validate(SharePointBaseListItem item, IReadOnlyDictionary<string, object> values, ListOptions listOptions)
        {
            if (values == null || values.Count == 0)
                return false;

            if (!values.Keys.All(k => k.Equals(BuiltInCytefenFieldNames.DocLink, StringComparison.OrdinalIgnoreCase)))
                return false;

            var docLinks = listOptions?.DocLinks;
            if (docLinks == null || docLinks.IncrementVersion)
                return false;

            var listUrl = item.ItemLocationInformation?.ListUrl?.TrimEnd('/') ?? string.Empty;
            var listName = listUrl.Substring(listUrl.LastIndexOf('/') + 1);
            var isException = docLinks.Exceptions?.Any(e =>
                                  !string.IsNullOrWhiteSpace(e) &&
                                  (listUrl.Equals(e.TrimEnd('/'), StringComparison.OrdinalIgnoreCase) ||
                                   listName.Equals(e.Trim('/'), StringComparison.OrdinalIgnoreCase))) ?? false;

            return !isException;
        }
    }
}
