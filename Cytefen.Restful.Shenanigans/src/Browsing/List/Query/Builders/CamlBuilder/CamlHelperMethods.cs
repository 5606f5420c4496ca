/*
 * Reads and edits a SharePoint CAML view held as an XElement tree, using the element and attribute
 * names collected in CamlNames. The readers turn the View/Query/OrderBy block into OrderByCriteria
 * and the Scope attribute into a ListViewScopes value. The editors strip the OrderBy and
 * Aggregations blocks and replace ViewFields, mutating the element they are given rather than
 * returning a new one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder
{
    /// <summary>
    /// These names carry no XML namespace, so they match only elements and attributes that have no
    /// namespace.
    /// </summary>
    internal static class CamlNames
    {
        public static XName FieldRef = "FieldRef";
        public static XName Value = "Value";
        public static XName Values = "Values";
        public static XName Type = "Type";
        public static XName Name = "Name";
        public static XName LookupId = "LookupId";
        public static XName Integer = "Integer";
        public static XName View = "View";
        public static XName Query = "Query";
        public static XName Where = "Where";
        public static XName RowLimit = "RowLimit";
        public static XName Paged = "Paged";
        public static XName TrueValue = "TRUE";
        public static XName ViewFields = "ViewFields";
        public static XName Ascending = "Ascending";
        public static XName OrderBy = "OrderBy";
        public static XName Scope = "Scope";
        public static XName Aggregations = "Aggregations";
    }

    /// <summary>
    /// This class exposes methods to manipulate a CAML view.
    /// </summary>
    internal class CamlHelperMethods
    {
        public static IReadOnlyList<OrderByCriteria> ReadOrderByCriteria(XElement view)
        {
            // A null view, or a view with no Query or no Query/OrderBy, ends this chain as null;
            // an OrderBy with no FieldRef children gives an empty list instead.
            var orderByCriteria = view?
                .Element(CamlNames.Query)?
                .Element(CamlNames.OrderBy)?
                .Elements(CamlNames.FieldRef)
                .ToList();

            // Null, not an empty list, tells the caller that there was no OrderBy block to read.
            if(orderByCriteria == null)
                return null;

            return orderByCriteria.Select(
                c => new OrderByCriteria
                     {
                         FieldName = c.GetAttributeValueAsString(CamlNames.Name),
                         Order     =
                             c.GetAttributeValueAsBool(CamlNames.Ascending) == true
                                 ? SortOrder.Asc
                                 : SortOrder.Desc
                     }).ToList();
        }

        public static bool IsRecursiveViewXml(XElement viewXml)
        {
            // A null view is answered here, so this method never passes null to ReadViewScope.
            if (viewXml == null) return false;
            var viewScope = ReadViewScope(viewXml);
            // Only the two recursive scopes count; DefaultValue and every other scope give false.
            return viewScope == ListViewScopes.RecursiveAll || viewScope == ListViewScopes.Recursive;
        }

        /// <summary>
        /// The Scope attribute is read as a ListViewScopes value, and ListViewScopes.DefaultValue
        /// is passed as the fallback.
        /// </summary>
        public static ListViewScopes ReadViewScope(XElement view) =>
            view.GetAttributeValueAsEnum(CamlNames.Scope, ListViewScopes.DefaultValue);

        public static void RemoveOrderByCriteria(XElement view)
        {
            // Only an OrderBy directly under View/Query is removed, and view must not be null
            // because Element is called on it directly.
            var orderBy = view.Element(CamlNames.Query)?.Element(CamlNames.OrderBy);
            if (orderBy == null) return;
            orderBy.Remove();
        }

        public static void RemoveAggregations(XElement view)
        {
            // Only an Aggregations element that is a direct child of View is removed; one nested
            // inside Query stays.
            view.Element( CamlNames.Aggregations )?.Remove();
        }

        /// <summary>
        /// Replaces any ViewFields inside Query or directly under View, and always adds the new
        /// ViewFields directly under View.
        /// </summary>
        public static void AddOrReplaceViewFields(
            XElement view,
            IReadOnlyList<string> fieldNames)
        {
            if (view == null) throw new System.ArgumentNullException(nameof(view));

            var existingViewFields = view.Element(CamlNames.Query)?.Element(CamlNames.ViewFields);
            // Select throws for a null fieldNames here, before anything is removed, but the
            // FieldRef elements are only built when the XElement constructor in view.Add
            // enumerates the query; duplicate names give duplicate FieldRefs, and an empty list
            // gives an empty ViewFields.
            var fieldRefs = fieldNames.Select(
                fieldName => new XElement(
                    CamlNames.FieldRef,
                    new XAttribute(
                        CamlNames.Name,
                        fieldName)));

            existingViewFields?.Remove();
            // Element finds only the first direct ViewFields child, and running both removals
            // before the Add stops them from finding the new element.
            view.Element(CamlNames.ViewFields)?.Remove();

            view.Add(
                new XElement(CamlNames.ViewFields, fieldRefs));
        }
    }
}
