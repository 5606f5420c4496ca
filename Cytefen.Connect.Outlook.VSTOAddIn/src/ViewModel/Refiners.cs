using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// A refiner entry of the search panel that the user can tick; the search view rebuilds its
    /// selection from the ticked entries.
    /// </summary>
    public abstract class RefinerEntryBase : INotifyPropertyChanged
    {
        private bool _isChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value)
                {
                    return;
                }

                _isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }
    }

    /// <summary>Refines a search by file extension.</summary>
    public class RefinerFileType : RefinerEntryBase
    {
        public string DocumentExtension { get; set; }
    }

    /// <summary>Refines a search by author.</summary>
    public class RefinerAuthor : RefinerEntryBase
    {
        public string AuthorName { get; set; }
    }

    /// <summary>Refines a search by a created-date range (the range query text).</summary>
    public class RefinerCreated : RefinerEntryBase
    {
        public string CreatedRangeQuery { get; set; }
    }

    /// <summary>Refines a search by item type.</summary>
    public class RefinerType : RefinerEntryBase
    {
        public string Type { get; set; }
    }
}
