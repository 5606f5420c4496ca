/*
 * Builds CAML-style XML fragments with the element and attribute names from CamlNames.
 * CreateViewElement composes the other builders into a View element. It adds a Scope attribute, a
 * RowLimit child, then an optional ViewFields child, then an optional Query/Where child wrapping
 * the supplied term. Children appear in the order of the Add calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.CamlTools
{
    [PublicAPI]
    public static class CamlHelper
    {
        /// <summary>
        /// Used only as the default rowLimit of CreateViewElement; a value passed explicitly is
        /// written unchanged.
        /// </summary>
        private const int MaximumRowLimit = 5000;

        public static XElement CreateFieldRef([NotNull] string fieldInternalName)
        {
            // An empty string still passes and yields a FieldRef with Name="".
            if (fieldInternalName == null) throw new ArgumentNullException(nameof(fieldInternalName));

            return new XElement(CamlNames.FieldRef, new XAttribute(CamlNames.Name, fieldInternalName));
        }

        public static XElement CreateValueElement(object value)
        {
            // A null value gives an empty Value element; other objects become text under
            // XElement's content rules.
            return new XElement(CamlNames.Value, value);
        }

        [NotNull]
        public static XElement CreateViewFieldsElement([CanBeNull] IEnumerable<string> viewFields)
        {
            // A null sequence turns into an empty ViewFields element instead of an exception.
            viewFields = viewFields ?? Enumerable.Empty<string>();

            // XElement enumerates the lazy Select at construction, so a null name in the sequence
            // throws here from CreateFieldRef.
            return new XElement(CamlNames.ViewFields, viewFields.Select(CreateFieldRef));
        }

        public static XElement CreateRowLimitElement(int rowLimit)
        {
            return new XElement(CamlNames.RowLimit, rowLimit);
        }

        public static XElement CreateViewElement(
            [CanBeNull] XElement queryTerm = null,
            [CanBeNull] IEnumerable<string> viewFields = null,
            int rowLimit = MaximumRowLimit,
            ViewScope viewScope = ViewScope.ItemsAndFoldersRecursive)
        {
            // Scope and RowLimit are always present; with the defaults the output is
            // Scope="RecursiveAll" and <RowLimit>5000</RowLimit>.
            var viewElement = new XElement(CamlNames.View,
                GetViewAttribute(viewScope),
                CreateRowLimitElement(rowLimit));

            // A null viewFields omits ViewFields entirely, while an empty sequence adds an empty
            // ViewFields element.
            if (viewFields != null)
                viewElement.Add(CreateViewFieldsElement(viewFields));

            // The term becomes the single child of Where, so combined conditions must already be
            // wrapped in one element.
            if (queryTerm != null)
                viewElement.Add(new XElement(CamlNames.Query, new XElement(CamlNames.Where, queryTerm)));

            return viewElement;
        }

        private static XAttribute GetViewAttribute(ViewScope viewScope)
        {
            switch (viewScope)
            {
                case ViewScope.Items:
                    return new XAttribute("Scope", "FilesOnly");
                case ViewScope.ItemsAndFolders:
                    return new XAttribute("Scope", "All");
                case ViewScope.ItemsRecursive:
                    return new XAttribute("Scope", "Recursive");
                case ViewScope.ItemsAndFoldersRecursive:
                    return new XAttribute("Scope", "RecursiveAll");
                default:
                    // Reached by an integer cast to ViewScope that matches no member.
                    throw new ArgumentOutOfRangeException(nameof(viewScope), viewScope, null);
            }
        }
    }
}
