namespace Cytefen.Connect.ViewModel
{
    using System.Windows.Media;
    using Cytefen.Connect.WpfControls.SaveEmailUpload;

    /// <summary>
    /// ViewModel for holding Exising files displayed on 
    /// </summary>
    public class ExistingFile: BaseViewModel, IExistingFile
    {
        /// <summary>
        /// The file path
        /// </summary>
        private string _filePath;

        /// <summary>
        /// The file name
        /// </summary>
        private string _fileName;

        /// <summary>
        /// The icon
        /// </summary>
        private ImageSource _icon;

        /// <summary>
        /// The selected
        /// </summary>
        private bool _selected;

        /// <summary>
        /// The overwrite
        /// </summary>
        private bool _overwrite;

        /// <summary>
        /// The rename text
        /// </summary>
        private string _renameText;

        /// <summary>
        /// The duplicate file suffix
        /// </summary>
        private int _duplicateFileSuffix;


        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        /// <value>
        /// The file path.
        /// </value>
        public string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                SignalPropertyChanged(nameof(FilePath));
            }
        }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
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
        /// Gets or sets the type of the file.
        /// </summary>
        /// <value>
        /// The type of the file.
        /// </value>
        public string FileType { get; set; }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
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
        /// Gets or sets a value indicating whether this <see cref="ExistingFile"/> is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if selected; otherwise, <c>false</c>.
        /// </value>
        public bool Selected
        {
            get => _selected;
            set
            {
                // Selecting also switches overwrite on, and deselecting switches it off, so a
                // selected file starts out in overwrite mode with renaming disabled.
                _selected = value;
                _overwrite = value;
                SignalPropertyChanged(nameof(Selected));
                SignalPropertyChanged(nameof(OverwriteDisabled));
                SignalPropertyChanged(nameof(Overwrite));
                SignalPropertyChanged(nameof(RenameTextDisabled));
                SignalPropertyChanged(nameof(RenameTextEnable));
                SignalPropertyChanged(nameof(RenameTextBackground));

                // Clearing the selection also clears any proposed name; selecting keeps the
                // current text.
                if (!value)
                {
                    RenameText = string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to overwrite.
        /// </summary>
        /// <value>
        ///   <c>true</c> if overwrite; otherwise, <c>false</c>.
        /// </value>
        public bool Overwrite
        {
            get => _overwrite;
            set
            {
                _overwrite = value;
                SignalPropertyChanged(nameof(Overwrite));
                SignalPropertyChanged(nameof(RenameTextDisabled));
                SignalPropertyChanged(nameof(RenameTextEnable));
                SignalPropertyChanged(nameof(RenameTextBackground));

                if (!value && Selected)
                {
                    // Only the last dot is treated as the extension, so "a.b.msg" keeps "a.b"; a
                    // null FileName throws here.
                    var extensionIndex = FileName.LastIndexOf('.');
                    var extensionsRemoved = extensionIndex >= 0 ? FileName.Substring(0, extensionIndex) : FileName;
                    // The suffix is zero-padded to three digits, so "report.msg" with suffix 7
                    // proposes "report_007"; the extension is not added back.
                    RenameText = extensionsRemoved + "_" + DuplicateFileSuffix.ToString("D3");
                }
                else
                {
                    // Turning overwrite on, or changing it while not selected, clears the rename
                    // text.
                    RenameText = string.Empty;
                }
            }
        }


        /// <summary>
        /// Gets a value indicating whether to overwrite is disabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if overwrite disabled; otherwise, <c>false</c>.
        /// </value>
        public bool OverwriteDisabled => !Selected;

        /// <summary>
        /// Gets or sets the rename text.
        /// </summary>
        /// <value>
        /// The rename text.
        /// </value>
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
        /// Gets a value indicating whether rename text is disabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if rename text disabled; otherwise, <c>false</c>.
        /// </value>
        public bool RenameTextDisabled => !Selected || Overwrite;

        /// <summary>
        /// Gets a value indicating whether rename text is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if rename text enabled; otherwise, <c>false</c>.
        /// </value>
        public bool RenameTextEnable => Selected && !Overwrite;

        /// <summary>
        /// Gets the rename text background.
        /// </summary>
        /// <value>
        /// The rename text background.
        /// </value>
        public string RenameTextBackground => Selected && !Overwrite ? "#F1F1F1" : "#FFFFFF";

        /// <summary>
        /// Gets or sets the duplicate file suffix.
        /// </summary>
        /// <value>
        /// The duplicate file suffix.
        /// </value>
        public int DuplicateFileSuffix
        {
            get => _duplicateFileSuffix;
            // No change notice is raised here, so a new suffix reaches RenameText only when
            // Overwrite is set again.
            set => _duplicateFileSuffix = value;
        }
    }
}
