/*
 * Wraps a list of navigation entries and raises its own CollectionChanged event, carrying the
 * item, on Add and Remove. Replacing the whole list through the property setter raises only a
 * property change, not CollectionChanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Cytefen.Connect.WpfControls.SearchTextBox;
using Cytefen.Connect.ViewModel;


namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class NavigationInSearchCollectionViewModel : BaseViewModel, INavigationInSearchCollection
    {
        private List<INavigationInSearch> _listOfNavigationInSearch = new List<INavigationInSearch>();

        public List<INavigationInSearch> ListOfNavigationInSearch
        {
            get => _listOfNavigationInSearch;
            set
            {
                _listOfNavigationInSearch = value;
                SignalPropertyChanged("ListOfNavigationInSearch");
            }
        }

        public void Add(INavigationInSearch item)
        {
            _listOfNavigationInSearch.Add(item);
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
        }

        public void Remove(INavigationInSearch item)
        {
            // List.Remove just returns false when the item is absent, and a Remove notification is
            // still raised. Neither notification carries an index.
            _listOfNavigationInSearch.Remove(item);
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
        }

        /// <summary>
        /// An index outside the list throws ArgumentOutOfRangeException from List.
        /// </summary>
        public INavigationInSearch this[int index] => _listOfNavigationInSearch[index];

        private void OnNotifyCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            CollectionChanged?.Invoke(this, args);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Returns the list's struct enumerator, so a foreach over this type avoids boxing; the
        /// interface version below boxes it.
        /// </summary>
        public List<INavigationInSearch>.Enumerator GetEnumerator()
        {
            return _listOfNavigationInSearch.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
