namespace Cytefen.Connect.WpfControls.EditMetadata.Objects
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using Cytefen.Connect.DataProvider.Base;

    /// <summary>
    /// The field object.
    /// </summary>
    public interface IPeoplePickerObject : ITextBoxMetadataObject
    {
        /// <summary>
        /// Gets or sets the selected users.
        /// </summary>
        /// <value>The selected users.</value>
        ObservableCollection<IUser> SelectedUsers { get; set; }

        /// <summary>
        /// Gets or sets the user suggestions.
        /// </summary>
        /// <value>The user suggestions.</value>
        ObservableCollection<IUserSuggestion> UserSuggestions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether allow multiple.
        /// </summary>
        /// <value><c>true</c> if allow multiple; otherwise, <c>false</c>.</value>
        bool AllowMultiple { get; set; }

        /// <summary>
        /// Gets or sets the user selection scope.
        /// </summary>
        /// <value>The user selection scope.</value>
        int UserSelectionScope { get; set; }

        /// <summary>
        /// Gets or sets the user selection mode.
        /// </summary>
        /// <value>The user selection mode.</value>
        int UserSelectionMode { get; set; }

        /// <summary>
        /// Gets or sets the web URL.
        /// </summary>
        /// <value>The web URL.</value>
        string WebUrl { get; set; }

        /// <summary>
        /// Gets or sets the on user selected.
        /// </summary>
        /// <value>The on user selected.</value>
        SelectionChangedEventHandler OnUserSelected { get; set; }

        /// <summary>
        /// Gets or sets the on user deleted.
        /// </summary>
        /// <value>The on user deleted.</value>
        UserDeleteEventHandler OnUserDeleted { get; set; }

        /// <summary>
        /// Gets or sets the search text changed.
        /// </summary>
        /// <value>The search text changed.</value>
        System.EventHandler SearchTextChanged { get; set; }

        /// <summary>
        /// Gets or sets the auto complete box populating.
        /// </summary>
        /// <value>The auto complete box populating.</value>
        RoutedEventHandler AutoCompleteBoxPopulating { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether true if auto complete event should be handled.
        /// </summary>
        /// <value><c>true</c> if is handled; otherwise, <c>false</c>.</value>
        bool IsHandled { get; set; }

        /// <summary>
        /// Gets or sets the on selection changed.
        /// </summary>
        /// <value>The on selection changed.</value>
        SelectionChangedEventHandler OnSelectionChanged { get; set; }
    }
}
