/*
 * Joins URL fragments, choosing each separator from the fragment boundaries and from the query or
 * fragment marks seen so far.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
namespace Cytefen.UrlUtilities
{
    internal static class InnerUrlTricks
    {
        /// <summary>
        /// Combines the link parts
        /// </summary>
        /// <param name="parts">The bits of the url to combine.</param>
        [NotNull, Pure]
        public static string Combine(IEnumerable<string> parts)
        {
            if (parts == null) throw new ArgumentNullException(nameof(parts));

            var link = "";
            bool hasQuestionMark = false,
                 hasPound = false;
            foreach (var fragment in parts)
            {
                if (string.IsNullOrEmpty(fragment))
                    continue;

                // '?' or '#' at the boundary sets the separator; after a '#' fragment pieces are
                // appended raw, after a '?' one they join with '&', else with '/'. Example: "a/",
                // "/b", "?x=1", "y=2", "#f" give "a/b?x=1&y=2#f".
                if (link.EndsWith("?") || fragment.StartsWith("?"))
                    link = CombineEnsureSingleSeparator(link, fragment, '?');
                else if (link.EndsWith("#") || fragment.StartsWith("#"))
                    link = CombineEnsureSingleSeparator(link, fragment, '#');
                else if (hasPound)
                    link += fragment;
                else if (hasQuestionMark)
                    link = CombineEnsureSingleSeparator(link, fragment, '&');
                else
                    link = CombineEnsureSingleSeparator(link, fragment, '/');

                // Once a '#' is seen, query mode ends for all later fragments.
                if (fragment.Contains("#"))
                {
                    hasQuestionMark = false;
                    hasPound = true;
                }
                else if (!hasPound && fragment.Contains("?"))
                    hasQuestionMark = true;
            }

            return link;
        }

        #region Private helper methods

        #region CreateNewBaseUrlFromThinkingAboutTheSlashes

        /// <summary>
        /// Returns the other side when one is empty; otherwise trims every copy of the separator at
        /// the join and puts back one, e.g. "a//" and "/b" with '/' give "a/b".
        /// </summary>
        [NotNull]
        private static string CombineEnsureSingleSeparator(string a, string b, char separator)
        {
            if (string.IsNullOrEmpty(a)) return b;
            if (string.IsNullOrEmpty(b)) return a;

            return a.TrimEnd(separator) + separator + b.TrimStart(separator);
        }

        #endregion CreateNewBaseUrlFromThinkingAboutTheSlashes

        #endregion
    }
}
