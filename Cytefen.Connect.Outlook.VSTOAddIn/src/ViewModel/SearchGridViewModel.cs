using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// The rows the explorer grid shows (after site-system rows are filtered out).
    /// </summary>
    public class SearchGridViewModel : INotifyPropertyChanged
    {
        private List<DataGridRowRecord> _searchResults;

        public event PropertyChangedEventHandler PropertyChanged;

        public List<DataGridRowRecord> SearchResults
        {
            get => _searchResults;
            set
            {
                _searchResults = value;
                SignalPropertyChanged();
            }
        }

        private void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Binding source of the navigate view's action bar; it carries no state of its own.
    /// </summary>
    public class NavigateActionsViewModel
    {
    }
}
