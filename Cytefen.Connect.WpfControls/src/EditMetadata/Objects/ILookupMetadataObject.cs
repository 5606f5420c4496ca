namespace Cytefen.Connect.WpfControls.EditMetadata.Objects
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// The lookup metadata object.
    /// </summary>
    public interface ILookupMetadataObject : ITextBoxMetadataObject
    {
        /// <summary>
        /// Gets the choices.
        /// </summary>
        /// <value>The choices.</value>
        ObservableCollection<IChoiceMetadataObject> Choices { get; }

        /// <summary>
        /// Gets or sets the selected choice.
        /// </summary>
        /// <value>The selected choice.</value>
        IChoiceMetadataObject SelectedChoice { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        string Text { get; set; }
    }
}
