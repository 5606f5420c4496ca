/*
 * Checks how query criteria are built and how refiner selections behave. CombineFilterCriteria
 * keeps its operator and its children in the order given, and it demands at least two children.
 * RefinerEntryCollection groups values by their entry's Name and ignores a repeated add. Removing
 * an entry's last value removes the whole group. A clone is unaffected by later changes to the
 * source. Two small stubs supply the entry and value interfaces.
 */
using System;
using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.Query.Refiner;
using Xunit;

namespace Cytefen.LocationData.Query.Tests
{
    public class QueryCriteriaTests
    {
        [Fact]
        public void CombineNeedsAtLeastTwoCriteriaAndKeepsThemInOrder()
        {
            // A NotCriteria accepts a null inner criterion, and one NotCriteria can wrap another.
            var first = new NotCriteria(null);
            var second = new NotCriteria(first);

            var combined = new CombineFilterCriteria(CombineOperator.Or, first, second);
            // The same criterion object, first, appears in two combinations. Nothing stops a
            // criterion from being reused.
            var query = new LocationDataQuery(new CombineFilterCriteria(CombineOperator.And, combined, first));

            Assert.Equal(CombineOperator.Or, combined.CombineOperator);
            Assert.Equal(new BaseFilterCriteria[] { first, second }, combined.FilterCriteria);
            // Assert.Same shows that the query's Filter holds the very object passed in, not a
            // copy.
            Assert.Same(combined, ((CombineFilterCriteria) query.Filter).FilterCriteria[0]);
            // A single criterion is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => new CombineFilterCriteria(CombineOperator.And, first));
        }

        [Fact]
        public void RefinerSelectionGroupsByEntryDropsEmptyEntriesAndClonesIndependently()
        {
            var fileType = new Entry("FileType");
            var docx = new RefinerValue(fileType, "docx");
            var pdf = new RefinerValue(fileType, "pdf");
            var author = new RefinerValue(new Entry("Author"), "Ann");
            var selection = new RefinerEntryCollection();

            selection.AddRefiner(docx);
            // The second add of the same docx value is ignored. The clone later holds docx only
            // once.
            selection.AddRefiner(docx);
            selection.AddRefiner(pdf);
            selection.AddRefiner(author);
            // The clone is taken before the removals. The assertions below show that its lists are
            // not shared with the source.
            var clone = selection.Clone();
            selection.RemoveRefiner(author);
            // After removing docx, pdf remains. Author had one value, so removing it deleted the
            // "Author" key entirely.
            selection.RemoveRefiner(docx);

            Assert.Equal(new IRefinerValue[] { pdf }, selection.Items["FileType"]);
            Assert.False(selection.Items.ContainsKey("Author"));
            Assert.Equal(new IRefinerValue[] { docx, pdf }, clone.Items["FileType"]);
            Assert.Equal(new IRefinerValue[] { author }, clone.Items["Author"]);
        }

        /// <summary>
        /// Minimal entry stub with no values of its own. Only Name matters here, because it is the
        /// grouping key.
        /// </summary>
        private sealed class Entry : IRefinerEntry
        {
            public Entry(string name) => Name = name;
            public string Name { get; }
            public string Title => Name;
            public string TypeAsString => "Text";
            public IReadOnlyList<IRefinerValue> Values => Array.Empty<IRefinerValue>();
        }

        /// <summary>
        /// Value stub whose Title and Value both echo Token.
        /// </summary>
        private sealed class RefinerValue : IRefinerValue
        {
            public RefinerValue(IRefinerEntry entry, string token) { RefinerEntry = entry; Token = token; }
            public IRefinerEntry RefinerEntry { get; }
            public string Title => Token;
            public string Token { get; }
            public string Value => Token;
            public int Count => 1;
        }
    }
}
