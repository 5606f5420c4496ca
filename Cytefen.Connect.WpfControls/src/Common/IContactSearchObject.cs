namespace Cytefen.Connect.WpfControls.Common
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// A contact search field: the contacts chosen and the suggestions for the typed text.
    /// </summary>
    public interface IContactSearchObject : ITextBoxObject
    {
        ObservableCollection<ICytefenContact> SelectedContacts { get; set; }

        ObservableCollection<ICytefenContact> ContactSuggestions { get; set; }

        bool AllowMultiple { get; set; }

        bool IsSearching { get; set; }
    }
}
