namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    /// <summary>
    /// Defines the <see cref="IExistingFileOverWritePopUpCollection" />
    /// </summary>
    public interface IExistingFileOverWritePopUpCollection
    {
        /// <summary>
        /// Gets or sets a value indicating whether all files should be selected.
        /// </summary>
        bool SelectAll { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether all files should be overwritten.
        /// </summary>
        bool OverwriteAll { get; set; }

        /// <summary>
        /// Gets or sets a collection of files data.
        /// </summary>
        ObservableCollection<IExistingFileOverWritePopUp> ExistingFilesCollection { get; set; }

        /// <summary>
        /// Gets the CheckBox selection command.
        /// </summary>
        ICommand CheckBoxEvent { get; }
    }
}
