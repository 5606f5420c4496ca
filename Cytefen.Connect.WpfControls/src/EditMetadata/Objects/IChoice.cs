namespace Cytefen.Connect.WpfControls.EditMetadata.Objects
{
    /// <summary>
    /// The Choice interface
    /// </summary>
    public interface IChoice
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        string Id { get; }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>The display name.</value>
        string DisplayName { get; }

        /// <summary>
        /// Gets or sets a value indicating whether is selected.
        /// </summary>
        /// <value><c>true</c> if is selected; otherwise, <c>false</c>.</value>
        bool IsSelected { get; set; }
    }
}
