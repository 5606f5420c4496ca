using System.ComponentModel;
using System.Runtime.CompilerServices;

using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Sorting;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.Query.Refiner;

#pragma warning disable 1591

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    using JetBrains.Annotations;

    /// <summary>
    /// Holds the navigation position, favourite, grid filter and search text for browsing a
    /// container.
    /// </summary>
    internal class NavigateState : INotifyPropertyChanged
    {
        private SearchResultSource _resultSource;

        private string _searchValue;


        /// <summary>
        /// QueryState, OrderByList, ContainerLocation, SelectedFavorite and GridFilter raise no
        /// PropertyChanged, so views must be refreshed some other way after assigning them.
        /// </summary>
        public QueryState QueryState { get; set; }

        /// <summary>
        /// Gets or sets order by list
        /// </summary>
        public OrderByList OrderByList { get; set; }

        /// <summary>
        /// Gets or sets container location
        /// </summary>
        public IContainerLocation ContainerLocation { get; set; }
        /// <summary>
        /// Gets or sets selected favorite
        /// </summary>
        public Favorite SelectedFavorite { get; set; }
        /// <summary>
        /// Gets or sets grid filter value
        /// </summary>
        public BaseFilterCriteria GridFilter { get; set; }
        /// <summary>
        /// Gets or sets search value
        /// </summary>
        public string SearchValue { get => _searchValue; set { _searchValue = value; OnPropertyChanged(nameof(SearchValue)); } }

        /// <summary>
        /// SearchValue and ResultSource notify on every set, even when the value is unchanged.
        /// </summary>
        public SearchResultSource ResultSource { get => _resultSource; set { _resultSource = value; OnPropertyChanged(nameof(ResultSource)); } }

        /// <summary>
        /// Raises no PropertyChanged.
        /// </summary>
        public RefinerEntryCollection RefinerSelection { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual so derived states can hook or redirect notifications.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
