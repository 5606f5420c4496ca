/*
 * Merges two CAML View elements into a new one, with the second view generally taking precedence.
 * If either view is null or has no child elements, the other is returned unchanged. Otherwise the
 * result is built from three parts: a paged RowLimit, a Query whose Where clauses are joined under
 * And or Or and whose OrderBy is picked from one view, and a ViewFields element picked the same
 * way. Parts that neither view has are left out rather than added empty.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder
{
    internal class CamlViewMerger
    {
        /// <summary>
        /// Maps each combine operator to its CAML element name; an operator missing here makes
        /// MergeWhereClause throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<CombineOperator, string> OperatorStringLookup = new()
        {
            {CombineOperator.And, "And"},
            {CombineOperator.Or, "Or"}
        };

        public static XElement MergeViews(
            XElement view1,
            XElement view2,
            int? rowLimit = null,
            CombineOperator queryCombineOperator = CombineOperator.And
        )
        {
            // view1 is tested first, so when both views are empty or null the result is view2,
            // which may itself be null.
            if (view1 == null || !view1.HasElements) return view2;
            if (view2 == null || !view2.HasElements) return view1;

            var mergedRowLimit = CreateRowLimitElement(view1, view2, rowLimit);
            var mergedQueryClause = MergeQuery(view1, view2, queryCombineOperator);
            var mergedViewFields = GetViewFields(view1, view2);

            var mergedView = new XElement(CamlNames.View, mergedRowLimit);

            if (mergedQueryClause != null)
                mergedView.Add(mergedQueryClause);
            if (mergedViewFields != null)
                mergedView.Add(mergedViewFields);

            return mergedView;
        }

        private static XElement CreateRowLimitElement(XElement view1, XElement view2, int? rowLimit = null)
        {
            var rowLimit1 = view1.GetElementValueAsInt(CamlNames.RowLimit);
            var rowLimit2 = view2.GetElementValueAsInt(CamlNames.RowLimit);

            // Precedence runs from the explicit argument, to view2, to view1, then to 30. For
            // example, no argument, view2 at 50 and view1 at 100 give 50; with no limit anywhere
            // the result is 30.
            var calculatedRowLimit = rowLimit ?? rowLimit2 ?? rowLimit1 ?? 30;

            return new XElement(CamlNames.RowLimit,
                new XAttribute(CamlNames.Paged, CamlNames.TrueValue),
                calculatedRowLimit
            );
        }

        [CanBeNull]
        private static XElement MergeQuery(XElement view1, XElement view2, CombineOperator queryCombineOperator)
        {
            var mergedOrderBy = GetOrderBy(view1, view2);
            var mergedWhere = MergeWhereClause(view1, view2, queryCombineOperator);

            // Returning null here keeps an empty Query element out of the merged view.
            if (mergedOrderBy == null && mergedWhere == null) return null;

            var result = new XElement(CamlNames.Query);
            // Where is added before OrderBy whatever order the source views used.
            if (mergedWhere != null)
                result.Add(mergedWhere);
            if (mergedOrderBy != null)
                result.Add(mergedOrderBy);

            return result;
        }

        [CanBeNull]
        private static XElement MergeWhereClause(XElement view1, XElement view2, CombineOperator queryCombineOperator)
        {
            var where1 = view1.Element(CamlNames.Query)?.Element(CamlNames.Where);
            var where2 = view2.Element(CamlNames.Query)?.Element(CamlNames.Where);

            if (where1 == null && where2 == null) return null;
            // If where1 is missing or empty, the result is where2 when present, otherwise the
            // empty where1, so no operator wrapper is built around a single side.
            if (where1?.HasElements != true) return where2 ?? where1;
            if (where2?.HasElements != true) return where1;

            var combineElementName = OperatorStringLookup[queryCombineOperator];

            // The children of both Where elements become siblings under one operator. For example,
            // Eq from view1 and Geq from view2 with And give Where/And/(Eq, Geq).
            return new XElement(CamlNames.Where,
                new XElement(combineElementName,
                    where1.Elements(),
                    where2.Elements()
                )
            );
        }

        [CanBeNull]
        private static XElement GetOrderBy(XElement view1, XElement view2)
        {
            var orderBy1 = view1.Element(CamlNames.Query)?.Element(CamlNames.OrderBy);
            var orderBy2 = view2.Element(CamlNames.Query)?.Element(CamlNames.OrderBy);

            if (orderBy1 == null && orderBy2 == null) return null;

            // OrderBy elements are not concatenated. A non-empty view2 OrderBy replaces view1's
            // entirely; otherwise view1's is returned, even if it is empty.
            if (orderBy2?.HasElements == true) return orderBy2;
            return orderBy1;
        }

        [CanBeNull]
        private static XElement GetViewFields(XElement view1, XElement view2)
        {
            var viewFields1 = view1.Element(CamlNames.ViewFields);
            var viewFields2 = view2.Element(CamlNames.ViewFields);

            if (viewFields1 == null && viewFields2 == null) return null;

            // ViewFields follows the same rule as OrderBy: a non-empty view2 list wins outright,
            // otherwise view1's list is kept.
            if (viewFields2?.HasElements == true) return viewFields2;
            return viewFields1;
        }
    }
}
