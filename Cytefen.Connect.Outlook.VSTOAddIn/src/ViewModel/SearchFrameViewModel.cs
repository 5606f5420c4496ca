/*
 * Holds the search result collection shown in a search frame. Assigning it always raises a
 * property change, even when the same instance is assigned again.
 */
using Cytefen.Connect.WpfControls.SearchTextBox;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class SearchFrameViewModel : BaseViewModel, ISearchFrame
    {
        private ISearchResultCollection _searchResultCollection;

        public ISearchResultCollection SearchResultCollection
        {
            get => _searchResultCollection;
            set
            {
                _searchResultCollection = value;
                SignalPropertyChanged("SearchResultCollection");
            }
        }
    }
}
