namespace Cytefen.Connect.WpfControls.EditMetadata.Objects
{
    using System;

    /// <summary>
    /// The date picker metadata object.
    /// </summary>
    public interface IDatePickerMetadataObject : ITextBoxMetadataObject
    {
        /// <summary>
        /// Gets or sets the selected date.
        /// </summary>
        /// <value>The selected date.</value>
        DateTime? SelectedDate { get; set; }
    }
}
