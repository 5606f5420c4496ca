namespace Cytefen.Model.Enums
{
    /// <summary>
    /// Not currently in use.
    /// </summary>
    public enum WebPartUpdateMode
    {
        /// <summary>
        /// If a WebPart already exists, do not try to update it.
        /// </summary>
        SkipExisting,

        /// <summary>
        /// Remove existing WebPart and add a new one with updated properties.
        /// </summary>
        ReplaceExisting,

        /// <summary>
        /// Remove ALL WebParts on page, and add a new one with updated properties.
        /// </summary>
        ClearAndAdd,
    }
}
