namespace Cytefen.Connect.WpfControls.EditMetadata.Objects
{
    using Cytefen.LocationData.Abstraction.Schema.Information;

    /// <summary>
    /// The object used to hold Metadata values.
    /// </summary>
    public interface IMetadataObject
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        string Value { get; set; }

        /// <summary>
        /// Gets the formatted value.
        /// </summary>
        /// <value>The formatted value.</value>
        string FormattedValue { get; }

        /// <summary>
        /// Gets or sets a value indicating whether required.
        /// </summary>
        /// <value><c>true</c> if required; otherwise, <c>false</c>.</value>
        bool Required { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is read only.
        /// </summary>
        /// <value><c>true</c> if is read only; otherwise, <c>false</c>.</value>
        bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        string Type { get; set; }

        /// <summary>
        /// Gets or sets the location data field.
        /// </summary>
        /// <value>The location data field.</value>
        IField LocationDataField { get; set; }
    }
}
