/*
 * Turns parts of an XML view definition into query pieces: a filter tree, the fields to select and
 * the sort order. Every method resolves Field elements by their Name attribute against the same
 * fields dictionary, so names in the XML must match its keys. The filter path passes the first
 * child of the filter element to FilterBuilder, which picks a builder per element and recurses
 * through CombineFilterBuilder for And/Or nodes. The remaining methods return already-completed
 * tasks, so callers can await them although no work runs asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.Explorer.Query.Builders.Filters;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.Connect.Explorer.Modal;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Sorting;
using Cytefen.Connect.LoggerHelp;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.Explorer.Query.Builders
{
    internal class CytefenQueryBuilder
    {
        // ILogger implementtion
        private static readonly ILogger Logger = SerilogLogger.CreateLogger<CytefenExplorerModal>();

        /// <summary>
        /// Returns null for a missing or childless filter element, and also when building throws.
        /// The error is only logged, so a caller cannot tell a broken filter from no filter. Only
        /// the first child becomes the root: if the children are an And element followed by another
        /// element, only the And tree is built and the sibling is ignored.
        /// </summary>
        public static BaseFilterCriteria CreateBaseFilterCriteria(XElement filter, IReadOnlyDictionary<string, IField> fields, string searchTerm)
        {
                try
                {
                    if (filter == null || filter.Elements().Count() == 0)
                        return null;

                    return FilterBuilder.BuildFilter(
                        filter.Elements().FirstOrDefault(), fields, searchTerm);
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex.ToString(), "Something went wrong in CreateBaseFilterCriteria in CytefenQueryBuilder"); return null;
                }

            }

            /// <summary>
            /// Builds one SelectCriteria for each Field child. A Field with no Name attribute, or
            /// with a name missing from fields, throws inside the inner try and is skipped without
            /// logging. An empty result becomes null rather than an empty sequence. For example,
            /// two Field elements that both name unknown fields give a task whose result is null.
            /// </summary>
            public static Task<IEnumerable<SelectCriteria>> CreateViewFieldsCriretia(XElement viewFieldsElement, IReadOnlyDictionary<string, IField> fields)
            {
                try
                {
                    List<SelectCriteria> selectFields = new();
                    foreach (XElement fe in viewFieldsElement.Elements("Field"))
                    {
                        try
                        {
                            string fieldName = fe.Attribute("Name").Value;
                            SelectCriteria field = new(fields[fieldName]);
                            selectFields.Add(field);
                        }
                        catch { };
                    }
                    return Task.FromResult((IEnumerable<SelectCriteria>)(selectFields.Count > 0 ? selectFields : null));

                }
                catch (Exception)
                {
                    // A null viewFieldsElement throws when Elements is called on it and ends here,
                    // also giving a null result.
                    return Task.FromResult((IEnumerable<SelectCriteria>)(null));
                }
            }



            /// <summary>
            /// Uses the same resolution and skipping rules as CreateViewFieldsCriretia, but returns
            /// the IField objects themselves instead of wrapping them. No resolved fields likewise
            /// maps to null.
            /// </summary>
            public static Task<IEnumerable<IField>> GetViewFields(XElement viewFieldsElement, IReadOnlyDictionary<string, IField> fields)
            {
                try
                {
                    List<IField> selectFields = new List<IField>();
                    foreach (XElement fieldElement in viewFieldsElement.Elements("Field"))
                    {
                        try
                        {
                            string fieldName = fieldElement.Attribute("Name").Value;
                            selectFields.Add(fields[fieldName]);
                        }
                        catch { };
                    }
                    return Task.FromResult((IEnumerable<IField>)(selectFields.Count > 0 ? selectFields : null));

                }
                catch (Exception)
                {
                    return Task.FromResult((IEnumerable<IField>)(null));
                }
            }

            /// <summary>
            /// Each Field needs both a Name and an Asc attribute; a missing Asc throws and skips
            /// that field. Asc is lowercased before comparing, so Asc="True" gives Ascending and
            /// any other value, such as "yes", gives Descending. Unlike the other methods, finding
            /// no usable fields still returns an empty OrderByList, not null.
            /// </summary>
            public static Task<OrderByList> CreateOrderByCriteria(XElement orderByElement, IReadOnlyDictionary<string, IField> fields)
            {
                try
                {
                    OrderByList listSelectCriteria = new OrderByList();

                    
                        foreach (XElement fieldElement in orderByElement.Elements("Field"))
                        {
                            try
                            {
                                string fieldName = fieldElement.Attribute("Name").Value;
                                SortOrder sortOrder = fieldElement.Attribute("Asc").Value.ToLower() == "true" ? SortOrder.Ascending : SortOrder.Descending;
                                listSelectCriteria.AddOrUpdateSortCriteria(fields[fieldName], sortOrder);
                            }
                            catch { };
                        }
                        return Task.FromResult(listSelectCriteria);
                    
                   
                }
                catch (Exception)
                {
                    // Reached only when orderByElement itself is null, for example; the result is
                    // then null rather than an empty list.
                    return Task.FromResult((OrderByList)(null));
                }
            }

      
    }

}
