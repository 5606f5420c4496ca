namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    using System.Collections.Generic;
    using System.Windows.Media;
    using Cytefen.Connect.WpfControls.Recommendations;
    using Cytefen.Connect.WpfControls.EditMetadata.Objects;
    using Cytefen.Connect.WpfControls.Common;
    using Cytefen.Connect.ViewModel;

    /// <summary>
    /// ViewModel Class that displays LogSuggestions
    /// </summary>
    public class LogSuggestionData : BaseViewModel, IRecommendationItem, IFolderItem
    {
        /// <summary>
        /// The log location datum
        /// </summary>
        private string _loglocationName;

        /// <summary>
        /// The root folder datum
        /// </summary>
        private string _rootFolderName;

        /// <summary>
        /// The loglocation name
        /// </summary>
        private string _loglocationDisplayName;

        /// <summary>
        /// The root folder  name
        /// </summary>
        private string _rootFolderDisplayName;

        /// <summary>
        /// The initials
        /// </summary>
        private string _initials;

        /// <summary>
        /// The root folder initials
        /// </summary>
        private string _rootFolderInitials;

        /// <summary>
        /// The root folder initials background
        /// </summary>
        private SolidColorBrush _rootFolderInitialsBackground;

        /// <summary>
        /// The recommendation item border
        /// </summary>
        private SolidColorBrush _recommendationItemBorder;

        /// <summary>
        /// The loglocation path
        /// </summary>
        private string _loglocationPath;

        /// <summary>
        /// The root folder path
        /// </summary>
        private string _rootFolderPath;

        /// <summary>
        /// The log count
        /// </summary>
        private int _logCount;

        /// <summary>
        /// The background
        /// </summary>
        private SolidColorBrush _background;

        /// <summary>
        /// The location paths
        /// </summary>
        private List<ILocation> _locationPaths;

        /// <summary>
        /// The location paths string
        /// </summary>
        private string _locationPathsString;

        /// <summary>
        /// The is disabled
        /// </summary>
        private bool _isDisabled;

        /// <summary>
        /// Gets or sets the name of the loglocation.
        /// </summary>
        /// <value>
        /// The name of the loglocation.
        /// </value>
        public string LoglocationName
        {
            get => _loglocationName;
            set
            {
                // Null or whitespace is stored as an empty string, so bindings to this name never
                // see null.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _loglocationName = "";
                }
                else
                {
                    _loglocationName = value;
                }
                SignalPropertyChanged(nameof(LoglocationName));
            }
        }

        /// <summary>
        /// Gets or sets the name of the root folder.
        /// </summary>
        /// <value>
        /// The name of the root folder.
        /// </value>
        public string RootFolderName
        {
            get => _rootFolderName;
            set
            {
                // The root name is normalized the same way before the initials are derived from
                // it.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _rootFolderName = "";
                }
                else
                {
                    _rootFolderName = value;
                }
                SignalPropertyChanged(nameof(RootFolderName));

                // The change notice for the name is raised before the initials are recomputed, so
                // a listener reacting to RootFolderName may still read the old initials.
                RootFolderInitials = Tools.GetInitials(RootFolderName);
            }
        }

        /// <summary>
        /// Gets or sets the name of the loglocation.
        /// </summary>
        /// <value>
        /// The name of the loglocation.
        /// </value>
        public string LoglocationDisplayName
        {
            get => _loglocationDisplayName;
            set
            {
                // Display names fall back to an empty string just like the internal names, so a
                // blank value never reaches the view.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _loglocationDisplayName = "";
                }
                else
                {
                    _loglocationDisplayName = value;
                }
                SignalPropertyChanged(nameof(LoglocationDisplayName));
            }
        }

        /// <summary>
        /// Gets or sets the name of the root folder.
        /// </summary>
        /// <value>
        /// The name of the root folder display.
        /// </value>
        public string RootFolderDisplayName
        {
            get => _rootFolderDisplayName;
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    _rootFolderDisplayName = "";
                }
                else
                {
                    _rootFolderDisplayName = value;
                }
                SignalPropertyChanged(nameof(RootFolderDisplayName));
            }
        }

        /// <summary>
        /// Gets or sets the initials.
        /// </summary>
        /// <value>
        /// The initials.
        /// </value>
        public string Initials
        {
            get => _initials;
            set
            {
                // Initials is set only from outside; unlike RootFolderInitials it is not derived
                // when LoglocationName changes.
                _initials = value;
                SignalPropertyChanged(nameof(Initials));
            }
        }

        /// <summary>
        /// Gets or sets the root folder initials.
        /// </summary>
        /// <value>
        /// The root folder initials.
        /// </value>
        public string RootFolderInitials
        {
            get => _rootFolderInitials;
            set
            {
                _rootFolderInitials = value;
                SignalPropertyChanged(nameof(RootFolderInitials));
            }
        }

        /// <summary>
        /// Gets or sets the root folder initials background.
        /// </summary>
        /// <value>
        /// The root folder initials background.
        /// </value>
        public SolidColorBrush RootFolderInitialsBackground
        {
            get => _rootFolderInitialsBackground;
            set
            {
                _rootFolderInitialsBackground = value;
                SignalPropertyChanged(nameof(RootFolderInitialsBackground));
            }
        }

        /// <summary>
        /// Gets or sets the recommendation item border.
        /// </summary>
        /// <value>
        /// The recommendation item border.
        /// </value>
        public SolidColorBrush RecommendationItemBorder
        {
            get => _recommendationItemBorder;
            set
            {
                _recommendationItemBorder = value;
                SignalPropertyChanged(nameof(RecommendationItemBorder));
            }
        }

        /// <summary>
        /// Gets or sets the loglocation path.
        /// </summary>
        /// <value>
        /// The loglocation path.
        /// </value>
        public string LoglocationPath
        {
            get => _loglocationPath;
            set
            {
                // Paths are stored as given, with no trimming or normalization, unlike the name
                // properties.
                _loglocationPath = value;
                SignalPropertyChanged(nameof(LoglocationPath));
            }
        }

        /// <summary>
        /// Gets or sets the root folder path.
        /// </summary>
        /// <value>
        /// The root folder path.
        /// </value>
        public string RootFolderPath
        {
            get => _rootFolderPath;
            set
            {
                _rootFolderPath = value;
                SignalPropertyChanged(nameof(RootFolderPath));
            }
        }

        /// <summary>
        /// Gets or sets the log count.
        /// </summary>
        /// <value>
        /// The log count.
        /// </value>
        public int LogCount
        {
            get => _logCount;
            set
            {
                // The count is stored without a range check, so negative values pass through
                // unchanged.
                _logCount = value;
                SignalPropertyChanged(nameof(LogCount));
            }
        }

        /// <summary>
        /// Gets or sets the background.
        /// </summary>
        /// <value>
        /// The background.
        /// </value>
        public SolidColorBrush Background
        {
            get => _background;
            set
            {
                _background = value;
                SignalPropertyChanged(nameof(Background));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is disabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is disabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisabled
        {
            get => _isDisabled;
            set
            {
                // IsDisabled only stores the flag and raises its notice; nothing in this class
                // reacts to it.
                _isDisabled = value;
                SignalPropertyChanged(nameof(IsDisabled));
            }
        }

        /// <summary>
        /// Gets or sets the location paths.
        /// </summary>
        /// <value>
        /// The location paths.
        /// </value>
        public List<ILocation> LocationPaths
        {
            get => _locationPaths;
            set
            {
                // The list and LocationPathsString are set separately, so keeping the string in
                // step with the list is up to the caller.
                _locationPaths = value;
                SignalPropertyChanged(nameof(LocationPaths));
            }
        }

        /// <summary>
        /// Gets or sets the location paths string.
        /// </summary>
        /// <value>
        /// The location paths string.
        /// </value>
        public string LocationPathsString
        {
            get => _locationPathsString;
            set
            {
                _locationPathsString = value;
                SignalPropertyChanged(nameof(LocationPathsString));
            }
        }
    }
}
