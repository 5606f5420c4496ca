using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Query.Builders.Filters;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Sorting;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Query.Builders
{
    /// <summary>
    /// Reads a favourite's saved query (its Query element: Filter, OrderBy, ViewFields) into the
    /// criteria the open-folder view queries with.
    /// </summary>
    internal class CytefenQueryBuilder
    {
        private static readonly ILogger Logger = SerilogLogger.CreateLogger<CytefenQueryBuilder>();

        /// <summary>
        /// Null when the filter element is missing, has no children or can't be read. Only the
        /// first child is the filter root.
        /// </summary>
        public static BaseFilterCriteria CreateBaseFilterCriteria(XElement filter, IReadOnlyDictionary<string, IField> fields, string searchTerm)
        {
            try
            {
                if (filter == null || !filter.Elements().Any())
                    return null;

                XElement root = filter.Elements().First();
                return FilterBuilderFactory.GetBuilder(root).GenerateExpression(root, fields, searchTerm);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in CreateBaseFilterCriteria in CytefenQueryBuilder");
                return null;
            }
        }

        /// <summary>
        /// One sort criterion per &lt;Field Name="..." Asc="TRUE|FALSE"/&gt;, in document order; a
        /// field that is unknown or has no Asc attribute is skipped.
        /// </summary>
        public static OrderByList CreateOrderByCriteria(XElement orderByElement, IReadOnlyDictionary<string, IField> fields)
        {
            OrderByList orderByList = new OrderByList();
            foreach (XElement fieldElement in orderByElement.Elements("Field"))
            {
                string fieldName = fieldElement.Attribute("Name")?.Value;
                string ascending = fieldElement.Attribute("Asc")?.Value;
                if (fieldName != null && ascending != null && fields.TryGetValue(fieldName, out IField field))
                {
                    orderByList.AddOrUpdateSortCriteria(field, ascending.ToLower() == "true" ? SortOrder.Ascending : SortOrder.Descending);
                }
            }
            return orderByList;
        }

        /// <summary>
        /// The select criteria of the &lt;Field Name="..."/&gt; children that name a known field;
        /// null when there are none.
        /// </summary>
        public static IEnumerable<SelectCriteria> CreateViewFieldsCriteria(XElement viewFieldsElement, IReadOnlyDictionary<string, IField> fields)
        {
            return GetViewFields(viewFieldsElement, fields)?.Select(field => new SelectCriteria(field)).ToList();
        }

        /// <summary>
        /// The fields the &lt;Field Name="..."/&gt; children name, in their order, unknown names
        /// skipped; null when there are none.
        /// </summary>
        public static IEnumerable<IField> GetViewFields(XElement viewFieldsElement, IReadOnlyDictionary<string, IField> fields)
        {
            List<IField> viewFields = new List<IField>();
            foreach (XElement fieldElement in viewFieldsElement.Elements("Field"))
            {
                string fieldName = fieldElement.Attribute("Name")?.Value;
                if (fieldName != null && fields.TryGetValue(fieldName, out IField field))
                {
                    viewFields.Add(field);
                }
            }
            return viewFields.Count > 0 ? viewFields : null;
        }
    }
}
