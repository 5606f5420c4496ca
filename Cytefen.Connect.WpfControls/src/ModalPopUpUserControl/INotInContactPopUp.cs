namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    /// <summary>
    /// Defines the <see cref="INotInContactPopUp" />.
    /// </summary>
    public interface INotInContactPopUp
    {
        /// <summary>
        /// Gets or sets add contact instance.
        /// </summary>
        IAddContactPopUp AddContact { get; set; }

        /// <summary>
        /// Gets or sets full name.
        /// </summary>
        string FullName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is added.
        /// </summary>
        bool IsAdded { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is deleted data.
        /// </summary>
        bool IsDeletedData { get; set; }
    }
}
