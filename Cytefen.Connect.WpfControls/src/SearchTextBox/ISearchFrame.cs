/*
 * Gives a search frame a settable collection of search results.
 */
namespace Cytefen.Connect.WpfControls.SearchTextBox
{
    public interface ISearchFrame
    {
        ISearchResultCollection SearchResultCollection { get; set; }
    }
}
