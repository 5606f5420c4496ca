using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// What the search of this view (SearchDataAndUpdateGridAsync) shows around its results: the
    /// view's own loader, the empty and not-found notices, and the next page when the grid is
    /// scrolled to its end.
    /// </summary>
    public partial class OpenFolder
    {
        private void ShowLocalProgressBar()
        {
            Dispatcher.Invoke(() => LoaderViewModel.IsLoading = true);
        }

        private void HideLocalProgressBar()
        {
            Dispatcher.Invoke(() => LoaderViewModel.IsLoading = false);
        }

        /// <summary>
        /// The configured search view does not exist: nothing can be listed.
        /// </summary>
        private void ShowSearchViewNotFound()
        {
            Logger.LogWarning("The search view {view} of the result source was not found", _formStateHandler.Current.ResultSource?.View);
            txtBlockNoItem.Text = CytefenResource.NoResultsFound;
            txtBlockNoItem.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Empties the grid and hides the not-found notice of the last search before a new search fills it.
        /// </summary>
        private void ClearSearchGrid()
        {
            SearchRecords.Clear();
            DataGridRowViewModel.SearchResults = null;
            txtBlockNoItem.Visibility = Visibility.Hidden;
        }

        private void ShowNoSearchResults()
        {
            txtBlockNoItem.Text = CytefenResource.NoResultsFound;
            txtBlockNoItem.Visibility = Visibility.Visible;
        }

        private void ShowSearchGrid()
        {
            grdScrollSearchResults.Visibility = Visibility.Visible;
            TelerikSearchGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Appends the next page of the current search to the grid, shaped by the same view as the
        /// first page; after the last page (no GetNextPage) it does nothing.
        /// </summary>
        private async Task LoadNextSearchPageAsync(IView view, Stopwatch watch)
        {
            if (_currentSearchPage?.GetNextPage is null)
            {
                return;
            }

            try
            {
                ShowLocalProgressBar();
                watch.Restart();
                _currentSearchPage = await _currentSearchPage.GetNextPage();
                watch.Stop();

                DynamicListSource listSource = new DynamicListSource(view);
                if (_currentSearchPage?.Items != null)
                {
                    await listSource.AddItemsAsync(_currentSearchPage.Items);
                }
                await SetGridDataAsync(listSource);
            }
            finally
            {
                HideLocalProgressBar();
            }
        }

        /// <summary>
        /// A search state taken back from the history shows its own search text again; the text
        /// change must not start another search.
        /// </summary>
        private void UpdateSearchBox(bool fromBackButton)
        {
            if (fromBackButton && SearchTermTextBox.Text != _formStateHandler.Current.SearchValue)
            {
                SearchTermTextBox.TextChanged -= SearchTermTextBox_TextChanged;
                SearchTermTextBox.Text = _formStateHandler.Current.SearchValue;
                SearchTermTextBox.TextChanged += SearchTermTextBox_TextChanged;
            }
        }
    }
}
