/*
 * Collects query-string parts in call order and joins them with '&' in Build. Each With method
 * returns the same instance so calls chain, and a part is added only when its input is present.
 */
using System;
using System.Collections.Generic;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.RenderList
{
    /// <summary>
    /// Builds the query string of a RenderListDataAsStream request (without a leading '?' or '&amp;').
    /// Parts that are not given are left out; filter, sort and paging expressions are already url
    /// expressions and are added as they are.
    /// </summary>
    internal class UrlParametersBuilder
    {
        /// <summary>
        /// The order of the With calls is the order in the query, and calling a method twice adds
        /// its part twice.
        /// </summary>
        private readonly List<string> _parameters = new List<string>();

        [NotNull]
        public UrlParametersBuilder WithViewId(Guid? viewId)
        {
            // Format "B" wraps the GUID in braces, which EscapeDataString then encodes as %7B and
            // %7D.
            if (viewId.HasValue) _parameters.Add("View=" + Uri.EscapeDataString(viewId.Value.ToString("B")));
            return this;
        }

        [NotNull]
        public UrlParametersBuilder WithFolderUrl([CanBeNull] CytefenUrl folderUrl)
        {
            var url = folderUrl?.ToString();
            // The whole url is escaped, slashes included, so it travels as one parameter value.
            if (!string.IsNullOrWhiteSpace(url)) _parameters.Add("RootFolder=" + Uri.EscapeDataString(url));
            return this;
        }

        [NotNull]
        public UrlParametersBuilder WithRefinerFilter([CanBeNull] string refinerUrlFilterExpression) => WithExpression(refinerUrlFilterExpression);

        [NotNull]
        public UrlParametersBuilder WithOrderBy([CanBeNull] string orderByUrlExpression) => WithExpression(orderByUrlExpression);

        [NotNull]
        public UrlParametersBuilder WithOverrideRowLimit(int rowLimit)
        {
            // Zero or a negative limit adds nothing, leaving the row limit to the server.
            if (rowLimit > 0) _parameters.Add("RowLimit=" + rowLimit);
            return this;
        }

        [NotNull]
        public UrlParametersBuilder WithFreeTextSearch([CanBeNull] string freeTextSearch)
        {
            if (!string.IsNullOrWhiteSpace(freeTextSearch)) _parameters.Add("InplaceSearch=" + Uri.EscapeDataString(freeTextSearch));
            return this;
        }

        /// <summary>
        /// A NextHref as SharePoint sends it, e.g. "?Paged=TRUE&amp;p_ID=30".
        /// </summary>
        [NotNull]
        public UrlParametersBuilder WithPaginationToken([CanBeNull] string paginationToken) => WithExpression(paginationToken?.TrimStart('?'));

        [NotNull]
        public UrlParametersBuilder WithTryNewExperienceSingle(bool tryNewExperienceSingle)
        {
            if (tryNewExperienceSingle) _parameters.Add("TryNewExperienceSingle=TRUE");
            return this;
        }

        [NotNull]
        public string Build() => string.Join("&", _parameters);

        private UrlParametersBuilder WithExpression(string expression)
        {
            // Only leading and trailing '&' are trimmed, so joining cannot produce "&&" while the
            // expression's inner separators stay; the text itself is not escaped.
            if (!string.IsNullOrWhiteSpace(expression)) _parameters.Add(expression.Trim('&'));
            return this;
        }
    }
}
