/*
 * Holds the parameters of a search: sort order, filter criteria, refiner entries, search text and
 * the result source. Only SearchValue and ResultSource raise PropertyChanged, so a listener learns
 * nothing when OrderByList, FilterCriteria or RefinerCollection are replaced.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Sorting;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.Query.Refiner;

using JetBrains.Annotations;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    internal class SearchState : INotifyPropertyChanged
    {
        private SearchResultSource _resultSource;

        private string _searchValue;

        public OrderByList OrderByList { get; set; }

        public BaseFilterCriteria FilterCriteria { get; set; }
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the new text equals the old one,
        /// because there is no equality check.
        /// </summary>
        public string SearchValue { get => _searchValue; set { _searchValue = value; OnPropertyChanged(nameof(SearchValue)); } }

        public SearchResultSource ResultSource { get => _resultSource; set { _resultSource = value; OnPropertyChanged(nameof(ResultSource)); } }

        /// <summary>
        /// A plain auto-property, so assigning it raises no notification.
        /// </summary>
        public RefinerEntryCollection RefinerCollection { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
