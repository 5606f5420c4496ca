namespace Cytefen.Connect.WpfControls.EditMetadata.Objects
{
    using System.Collections.Generic;

    /// <summary>
    /// The ComboBox metadata object.
    /// </summary>
    public interface IComboBoxMetadataObject : ITextBoxMetadataObject
    {
        /// <summary>
        /// Gets the choices.
        /// </summary>
        /// <value>The choices.</value>
        IReadOnlyList<string> Choices { get; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        string Text { get; set; }
    }
}
