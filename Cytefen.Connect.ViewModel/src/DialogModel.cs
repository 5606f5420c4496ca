using System.Collections.Generic;
using System.Windows.Controls;
using Cytefen.Connect.WpfControls.ModalPopUps;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Implements <see cref="IDialogModel"/>. A dialog Model
    /// </summary>
    public class DialogModel : BaseViewModel, IDialogModel
    {
        #region Fields

        private bool _showLogo;
        private IDialogButtonDef _primaryButton;
        private IDialogButtonDef _secondaryButton;
        private IList<IDialogButtonDef> _additionalButton;
        private UserControl _userControl;
        private string _windowHeader;
        private bool _isBusy;
        /// <summary>
        /// Starts empty rather than null, so the busy message binds to text from the start.
        /// </summary>
        private string _busyContent = string.Empty;

        #endregion

        #region Public members

        /// <summary>
        /// Decides wheather to hide or show the logo
        /// </summary>
        public bool ShowLogo
        {
            get => _showLogo;
            set
            {
                _showLogo = value;
                SignalPropertyChanged(nameof(ShowLogo));
            }
        }
        /// <summary>
        /// Primary button
        /// </summary>
        public IDialogButtonDef PrimaryButton
        {
            get => _primaryButton;
            set
            {
                _primaryButton = value;
                SignalPropertyChanged(nameof(PrimaryButton));
            }
        }
        /// <summary>
        /// Secondary button
        /// </summary>
        public IDialogButtonDef SecondaryButton
        {
            get => _secondaryButton;
            set
            {
                _secondaryButton = value;
                SignalPropertyChanged(nameof(SecondaryButton));
            }
        }
        /// <summary>
        /// Any additional button
        /// </summary>
        public IList<IDialogButtonDef> AdditionalButtons
        {
            get => _additionalButton;
            set
            {
                _additionalButton = value;
                SignalPropertyChanged(nameof(AdditionalButtons));
            }
        }
        /// <summary>
        /// Status flag was set to true to make the dialog busy
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // Only a real change raises a notification, so repeated sets do not redraw the
                // busy overlay.
                if (_isBusy != value)
                {
                    _isBusy = value;
                    SignalPropertyChanged(nameof(IsBusy));
                }
            }
        }

        /// <summary>
        /// Message content to be displayed on busy popup
        /// </summary>
        public string BusyContent
        {
            get => _busyContent;
            set
            {
                // Same guard as IsBusy.
                if (_busyContent != value)
                {
                    _busyContent = value;
                    SignalPropertyChanged(nameof(BusyContent));
                }
            }
        }

        /// <summary>
        /// User control to be binded to the dialog
        /// </summary>
        public UserControl UserControl
        {
            get => _userControl;
            set
            {
                // The control is hosted inside the dialog, so one instance can sit in only one
                // dialog at a time.
                _userControl = value;
                SignalPropertyChanged(nameof(UserControl));
            }
        }

        /// <summary>
        /// an option for header can be passed from the parent window
        /// </summary>
        public string WindowHeader
        {
            get => _windowHeader;
            set
            {
                _windowHeader = value;
                SignalPropertyChanged(nameof(WindowHeader));
            }
        }

        #endregion
    }
}
