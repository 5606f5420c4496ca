/*
 * Keeps search results in an observable collection that raises change notifications, with add,
 * remove, clear and reset, and four orderings by rank or title that each return a List.
 */
using System.Windows;
using Microsoft.Toolkit.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cytefen.Connect.WpfControls.SearchTextBox
{
    public interface ISearchResultCollection
    {
        ObservableCollection<ISearchResult> ListOfSearchResult { get; set; }
        void Add(ISearchResult item);
        void Remove(ISearchResult item);
        List<ISearchResult> OrderByDescendingRank();
        List<ISearchResult> OrderByRank();
        List<ISearchResult> OrderByDescendingTitle();
        List<ISearchResult> OrderByTitle();
        void Reset();
        void Clear();
    }
}
