/*
 * Turns a SearchQuery into SearchQueryProperties ready for a paged search request.
 * CreatePagedSearchExpression is the entry point. It builds the query text, sets paging from the
 * optional page size, then fills the select list from CreateSelectFieldList and the refiner list
 * from CreateRefinerFieldList. CreateSelectFieldList is public too, so callers can get the same
 * validated field list on its own; it throws on unknown names instead of passing them through.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Query.Builders.SearchBuilder
{
    public static class SearchQueryBuilder
    {
        [NotNull]
        [MustUseReturnValue]
        public static SearchQueryProperties CreatePagedSearchExpression([NotNull] this SearchQuery searchQuery)
        {
            if (searchQuery == null) throw new ArgumentNullException(nameof(searchQuery));

            string queryTextExpression = searchQuery.CreateSearchTextQueryExpression();
            SearchQueryProperties searchQueryProperties = new SearchQueryProperties(queryTextExpression);
            const int pageOffset = 0;
            // A null PageSize falls back to 100 rows, and the offset is fixed at 0, so this builds
            // a request for the first page only.
            int pageSize = searchQuery.PageSize ?? 100;
            SetPagingInformation(searchQueryProperties, pageOffset, pageSize);

            IReadOnlyList<string> selectFields = CreateSelectFieldList(searchQuery);
            // SelectProperties and Refiners are collections already exposed by the properties
            // object, so they are filled in place through Add.
            Add<string>(searchQueryProperties.SelectProperties, selectFields);

            List<SearchRefiner> refiners = CreateRefinerFieldList(searchQuery);
            Add(searchQueryProperties.Refiners, refiners);

            return searchQueryProperties;
        }

        /// <summary>
        /// Validates the requested names, keeping first-seen order and dropping duplicates through
        /// processedSelectFields. A name must be one of three things: a SelectFieldsEnumType member
        /// name, the enum's own type name, which expands to every member, or a name starting with
        /// two underscores, which is kept with the prefix stripped. Anything else throws. For
        /// example, ["__A", "__A"] yields ["A", "Title"].
        /// </summary>
        [NotNull]
        public static IReadOnlyList<string> CreateSelectFieldList([NotNull] this SearchQuery searchQuery)
        {
            if (searchQuery == null) throw new ArgumentNullException(nameof(searchQuery));

            // A null or empty selection returns an empty list, so Title is appended only when at
            // least one field was requested.
            if(searchQuery.SelectFields == null)
                return new List<string>();

            if(searchQuery.SelectFields.Count == 0)
                return new List<string>();

            string classSetTypeName = typeof(SearchCriteria.SelectFieldsEnumType).Name;

            HashSet<string> processedSelectFields = new HashSet<string>();
            List<string> selectedFields = new List<string>();
            foreach (string fieldName in searchQuery.SelectFields)
            {
                if(string.IsNullOrWhiteSpace(fieldName))
                {
                    throw new ArgumentException($"{nameof(searchQuery)} should not contained a field that is a empty or white space string.");
                }

                // Matching against member names is case-sensitive here (ignoreCase is false),
                // while the type-name check below ignores case.
                bool fieldInTheSelectFields = SearchCriteria.SelectFieldsEnumType.TryParse<SearchCriteria.SelectFieldsEnumType>(fieldName, false, out SearchCriteria.SelectFieldsEnumType _);

                if (fieldInTheSelectFields)
                {
                    string addedFieldName = fieldName;
                    bool addedFieldNameIsUnique = processedSelectFields.Add(addedFieldName);
                    if (addedFieldNameIsUnique)
                        selectedFields.Add(addedFieldName);
                    continue;
                }

                bool classSetTypeInSelectFields = String.Equals(fieldName, classSetTypeName, StringComparison.OrdinalIgnoreCase);

                if (classSetTypeInSelectFields)
                {
                    Array searchCriteriaSelectFields = Enum.GetValues(typeof(SearchCriteria.SelectFieldsEnumType));

                    // Skips members that are already present, so a field listed explicitly earlier
                    // keeps its original position.
                    foreach (SearchCriteria.SelectFieldsEnumType searchCriteriaSelectField in searchCriteriaSelectFields)
                    {
                        string fieldNameOfSet = searchCriteriaSelectField.ToString();
                        bool alreadyAdded = processedSelectFields.Contains(fieldNameOfSet);
                        if(alreadyAdded)
                            continue;

                        processedSelectFields.Add(fieldNameOfSet);
                        selectedFields.Add(fieldNameOfSet);
                    }

                    continue;
                }

                bool twoPrependedUnderscoreInSelectFields = fieldName.StartsWith("__");

                if(twoPrependedUnderscoreInSelectFields)
                {
                    // Only the first two characters are removed. Duplicates are checked on the
                    // stripped name, so "__X" after an enum member X adds nothing.
                    string customFieldName = fieldName.Remove(0, 2);
                    bool addedFieldNameIsUnique = processedSelectFields.Add(customFieldName);
                    if (addedFieldNameIsUnique)
                        selectedFields.Add(customFieldName);
                    continue;
                }

                throw new InvalidEnumArgumentException($"{nameof(searchQuery)} field '{fieldName}' is not supported, use the {classSetTypeName} class to access the list of available fields or prepend the field name with two underscores to bypass the verification.");
            }

            // Title is appended last unless it was already selected. The check uses the HashSet's
            // default comparer, which is case-sensitive.
            const string FieldNameToEnsureInResultFields = "Title";
            bool alreadyHasField = processedSelectFields.Contains(FieldNameToEnsureInResultFields);
            if(!alreadyHasField)
            {
                selectedFields.Add(FieldNameToEnsureInResultFields);
            }

            return selectedFields;
        }

        /// <summary>
        /// Each refiner name becomes a SearchRefiner with a fixed second argument of 10. Null or
        /// empty input gives an empty list.
        /// </summary>
        [NotNull]
        private static List<SearchRefiner> CreateRefinerFieldList([NotNull] SearchQuery searchQuery)
        {
            if (searchQuery == null) throw new ArgumentNullException(nameof(searchQuery));

            if(searchQuery.SelectRefiners == null || searchQuery.SelectRefiners.Count == 0)
                return new List<SearchRefiner>(0);

            List<SearchRefiner> refinerList = searchQuery.SelectRefiners
                .Select(field => new SearchRefiner(field, 10))
                .ToList();

            return refinerList;
        }

        private static void Add<T>(ICollection<T> targetList, IEnumerable<T> elementsToAdd)
        {
            foreach (T element in elementsToAdd)
            {
                targetList.Add(element);
            }
        }

        /// <summary>
        /// StartRow and RowsPerPage always take the given values, but RowLimit is set only when the
        /// size differs from 500. A size of 100 gives RowLimit 100, while a size of 500 leaves it
        /// null.
        /// </summary>
        private static void SetPagingInformation(SearchQueryProperties searchQueryProperties, int pageOffset, int pageSize)
        {
            searchQueryProperties.StartRow = pageOffset;
            searchQueryProperties.RowsPerPage = pageSize;
            
            const int defaultPageSize = 500;
            bool shouldBePaged = pageSize != defaultPageSize;
            searchQueryProperties.RowLimit = shouldBePaged ? (int?)pageSize : null;
        }
    }
}
