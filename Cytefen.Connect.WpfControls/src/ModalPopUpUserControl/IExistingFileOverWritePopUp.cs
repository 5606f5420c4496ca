namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Defines the <see cref="IExistingFileOverWritePopUp" />
    /// </summary>
    public interface IExistingFileOverWritePopUp
    {
        /// <summary>
        /// Gets or sets the FilePath
        /// </summary>
        string FilePath { get; set; }

        /// <summary>
        /// Gets or sets the FileName
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        /// Gets or sets the FileType
        /// </summary>
        string FileType { get; set; }

        /// <summary>
        /// Gets or sets the Icon
        /// </summary>
        ImageSource Icon { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Selected
        /// </summary>
        bool Selected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Overwrite
        /// </summary>
        bool Overwrite { get; set; }

        /// <summary>
        /// Gets or sets the RenameText
        /// </summary>
        string RenameText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether RenameTextReadOnly
        /// </summary>
        bool RenameTextReadOnly { get; set; }

        /// <summary>
        /// Gets or sets the DuplicateFileSuffix
        /// </summary>
        int DuplicateFileSuffix { get; set; }
    }
}
