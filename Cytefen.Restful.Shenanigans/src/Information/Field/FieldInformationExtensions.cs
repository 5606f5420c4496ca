/*
 * Extension predicates that classify an IField by its JSLink, InternalName or TypeAsString. Only
 * the auto-complete lookup check accepts a null field and returns false for it. The other four
 * throw ArgumentNullException.
 */
using Cytefen.SharePoint.Abstractions.Model;

using JetBrains.Annotations;

using System;

namespace Cytefen.Restful.Shenanigans.Information.Field
{
    public static class FieldInformationExtensions
    {
        public static bool IsCytefenAutoCompleteLookupField([CanBeNull] this IField fieldInformation)
        {
            if (fieldInformation == null) { return false; }

            var jsLink = fieldInformation.JSLink;
            // A lowercased substring match, so the script name counts anywhere in JSLink and in
            // any letter case, for example with a path before it or with other scripts joined to
            // it.
            return !string.IsNullOrEmpty(jsLink) &&
                   jsLink!.ToLower().Contains("cytefen.fields.autocompletelookup.js")
                ;
        }

        public static bool IsContentTypeField([NotNull] this IField fieldInformation)
        {
            if (fieldInformation == null) { throw new ArgumentNullException(nameof(fieldInformation)); }
            // An exact, case-sensitive comparison.
            return fieldInformation.InternalName == "ContentType";
        }

        public static bool IsTaxonomyField([NotNull] this IField fieldInformation)
        {
            if (fieldInformation == null) { throw new ArgumentNullException(nameof(fieldInformation)); }
            // A substring test, so any type name containing "TaxonomyField" matches. A null
            // TypeAsString gives false.
            return fieldInformation.TypeAsString?.Contains("TaxonomyField") ?? false;
        }

        public static bool IsOldOnPremiseCytefenAutoCompleteField([NotNull] this IField fieldInformation)
        {
            if (fieldInformation == null) { throw new ArgumentNullException(nameof(fieldInformation)); }
            // An exact ordinal comparison. A null TypeAsString gives false.
            return fieldInformation.TypeAsString?.Equals("CytefenAutoCompleteLookupField") ?? false;
        }

        public static bool IsOldOnPremiseCytefenTermStoreField([NotNull] this IField fieldInformation)
        {
            if (fieldInformation == null) { throw new ArgumentNullException(nameof(fieldInformation)); }
            // An exact ordinal comparison. A null TypeAsString gives false.
            return fieldInformation.TypeAsString?.Equals("TermStoreCustomField") ?? false;
        }
    }
}
