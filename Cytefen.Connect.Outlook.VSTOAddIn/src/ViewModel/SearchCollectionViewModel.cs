/*
 * Holds search results in an ObservableCollection and raises its own CollectionChanged on Add,
 * Remove and Reset. The ordering methods return new sorted lists and leave the stored collection
 * in its order.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using Cytefen.Connect.WpfControls.SearchTextBox;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class SearchCollectionViewModel : INotifyCollectionChanged, ISearchResultCollection
    {
        public ObservableCollection<ISearchResult> ListOfSearchResult { get; set; } =
            new ObservableCollection<ISearchResult>();

        public void Add(ISearchResult item)
        {
            ListOfSearchResult.Add(item);
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
        }

        public void Remove(ISearchResult item)
        {
            ListOfSearchResult.Remove(item);
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
        }

        /// <summary>
        /// Changes nothing; it only tells listeners to re-read the whole collection.
        /// </summary>
        public void Reset()
        {
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public ISearchResult this[int index] => ListOfSearchResult[index];

        public List<ISearchResult> OrderByDescendingRank()
        {
            // OrderByDescending is stable, so results with equal ranks keep their current relative
            // order.
            return this.ListOfSearchResult.OrderByDescending(x => x.Rank).ToList();
        }

        public List<ISearchResult> OrderByRank()
        {
            return this.ListOfSearchResult.OrderBy(x => x.Rank).ToList();
        }

        public List<ISearchResult> OrderByDescendingTitle()
        {
            return this.ListOfSearchResult.OrderByDescending(x => x.Title).ToList();
        }

        public List<ISearchResult> OrderByTitle()
        {
            // Titles are compared with the default comparer for the Title property's type.
            return this.ListOfSearchResult.OrderBy(x => x.Title).ToList();
        }

        public void Clear()
        {
            // Raises no event from this class, only the ObservableCollection's own change event.
            // If the collection was set to null, this does nothing, whereas Add and Remove have no
            // such null check.
            ListOfSearchResult?.Clear();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void OnNotifyCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            CollectionChanged?.Invoke(this, args);
        }
    }
}
