/*
 * Holds a pin name edited through PinModalRoot's data context; each set calls
 * CommandManager.InvalidateRequerySuggested, so WPF asks the commands again whether they can run
 * as the name changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    /// <summary>
    /// Interaction logic for PinModal.xaml
    /// </summary>
    public partial class PinModal : UserControl
    {
        private string _pinName;

        public string PinName
        {
            get => _pinName;
            set
            {
                _pinName = value;
                CommandManager.InvalidateRequerySuggested();
            }
        }
        public PinModal()
        {
            InitializeComponent();

            PinModalRoot.DataContext = this;
        }

    }
}
