namespace Cytefen.Connect.WpfControls.Common
{
    using System.Collections.ObjectModel;
    using System.Windows.Controls;

    /// <summary>
    /// The field object.
    /// </summary>
    public interface IProjectSearchObject : ITextBoxObject
    {
        /// <summary>
        /// Gets or sets the selected projects.
        /// </summary>
        /// <value>The selected projects.</value>
        ObservableCollection<ICytefenProject> SelectedProjects { get; set; }

        /// <summary>
        /// Gets or sets the project suggestions.
        /// </summary>
        /// <value>The project suggestions.</value>
        ObservableCollection<ICytefenProject> ProjectSuggestions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether allow multiple.
        /// </summary>
        /// <value><c>true</c> if allow multiple; otherwise, <c>false</c>.</value>
        bool AllowMultiple { get; set; }

        /// <summary>
        /// Gets or sets the on project deleted.
        /// </summary>
        /// <value>The on project deleted.</value>
        ProjectDeleteEventHandler OnProjectDeleted { get; set; }

        /// <summary>
        /// Gets or sets the search text changed.
        /// </summary>
        /// <value>The search text changed.</value>
        System.EventHandler SearchTextChanged { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether true if auto complete event should be handled.
        /// </summary>
        /// <value><c>true</c> if is handled; otherwise, <c>false</c>.</value>
        bool IsHandled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is searching.
        /// </summary>
        /// <value><c>true</c> if is searching; otherwise, <c>false</c>.</value>
        bool IsSearching { get; set; }

        /// <summary>
        /// Gets or sets the on selection changed.
        /// </summary>
        /// <value>The on selection changed.</value>
        SelectionChangedEventHandler OnSelectionChanged { get; set; }
    }
}
