namespace Cytefen.Connect.WpfControls.EditMetadata.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    using Cytefen.Connect.DataProvider.Base;

    /// <summary>
    /// One attachment row in the metadata editor, holding its upload status, display text, metadata
    /// fields and row styling.
    /// </summary>
    public interface IEditMetadataAttachment
    {
        /// <summary>
        /// Gets or Sets the attachment object.
        /// </summary>
        /// <value> Returns the Attachment Object. </value>
        IUploadStatus AttachmentObject { get; set; }

        /// <summary>
        /// Gets or Sets the attachment file name.
        /// </summary>
        /// <value> Returns the instance of string. </value>
        string AttachmentFileName { get; set; }

        /// <summary>
        /// Gets or Sets the attachment size value.
        /// </summary>
        /// <value> Returns the instance of string. </value>
        string AttachmentSizeValue { get; set; }

        /// <summary>
        /// Gets or Sets the created time.
        /// </summary>
        /// <value> Returns the Created Time. </value>
        string CreatedTime { get; set; }

        /// <summary>
        /// Gets or Sets the created date time.
        /// </summary>
        /// <value> Returns Date Time. </value>
        DateTime CreatedDateTime { get; set; }

        /// <summary>
        /// Gets or Sets the Fields <see cref="List{IField}"/>.
        /// </summary>
        /// <value> Returns the List of IField. </value>
        List<IField> Fields { get; set; }

        /// <summary>
        /// Gets or Sets the icon.
        /// </summary>
        /// <value> Returns the image source. </value>
        ImageSource Icon { get; set; }

        /// <summary>
        /// Gets or Sets the error icon visibility.
        /// </summary>
        /// <value> Returns visibility. </value>
        Visibility ErrorIconVisibility { get; set; }

        /// <summary>
        /// Gets or Sets the background.
        /// </summary>
        /// <value> Returns the instance of ColorBrush. </value>
        SolidColorBrush Background { get; set; }

        /// <summary>
        /// Gets or Sets the Attachment Selected Event.
        /// </summary>
        /// <value> Returns the instance of MouseButtonEventHandler. </value>
        MouseButtonEventHandler Selected { get; set; }
    }
}
