/*
 * Represents one already-existing file in an overwrite prompt. It tracks whether the user selected
 * the file, whether it is to be overwritten, and a proposed new name. Selected and Overwrite drive
 * each other: setting Selected copies its value into Overwrite, and Overwrite fills or clears
 * RenameText and its read-only flag. FileName and DuplicateFileSuffix therefore need to be set
 * before the flags are toggled.
 */
using System.Windows.Media;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// DialogExistingFileOverWritePopUp
    /// </summary>
    public class DialogExistingFileOverWritePopUp : BaseViewModel, IExistingFileOverWritePopUp
    {
        private string _fileName;
        private ImageSource _icon;
        private bool _selected;
        private bool _overwrite;
        private string _renameText;
        private bool _renameTextEnable;

        /// <summary>
        /// File path in file server
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// File name
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                SignalPropertyChanged(nameof(FileName));
            }
        }
        /// <summary>
        /// File type
        /// </summary>
        public string FileType { get; set; }
        /// <summary>
        /// Icon
        /// </summary>
        public ImageSource Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                SignalPropertyChanged(nameof(Icon));
            }
        }
        /// <summary>
        /// Selected
        /// </summary>
        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                // _selected is already updated, so the Overwrite setter takes its clearing branch
                // whichever value this is. A new name is proposed only when Overwrite is later
                // turned off on a file that is still selected.
                Overwrite = value;
                if (!value)
                {
                    RenameText = string.Empty;
                    RenameTextReadOnly = true;
                }
                SignalPropertyChanged(nameof(Selected));
            }
        }
        /// <summary>
        /// Overwrite
        /// </summary>
        public bool Overwrite
        {
            get => _overwrite;
            set
            {
                _overwrite = value;
                if (!value && Selected)
                {
                    // Strips only the last extension and appends a three-digit suffix. For
                    // FileName "report.v2.docx" and DuplicateFileSuffix 7 the proposal is
                    // "report.v2_007", without an extension. A name with no dot is used whole.
                    var extensionIndex = FileName.LastIndexOf('.');
                    var originalName = extensionIndex >= 0 ? FileName.Substring(0, extensionIndex) : FileName;
                    RenameText = originalName + "_" + DuplicateFileSuffix.ToString("D3");
                    RenameTextReadOnly = false;
                }
                else
                {
                    RenameText = string.Empty;
                    RenameTextReadOnly = true;
                }
                SignalPropertyChanged(nameof(Overwrite));
            }
        }
        /// <summary>
        /// RenameText
        /// </summary>
        public string RenameText
        {
            get => _renameText;
            set
            {
                _renameText = value;
                SignalPropertyChanged(nameof(RenameText));
            }
        }
        /// <summary>
        /// RenameTextReadOnly
        /// </summary>
        public bool RenameTextReadOnly
        {
            // Despite the backing field's name, the stored value is the read-only flag: true
            // whenever there is no proposed name to edit.
            get => _renameTextEnable;
            set
            {
                _renameTextEnable = value;
                SignalPropertyChanged(nameof(RenameTextReadOnly));
            }
        }

        /// <summary>
        /// File number append to the each duplicate file
        /// </summary>
        public int DuplicateFileSuffix { get; set; }
    }
}
