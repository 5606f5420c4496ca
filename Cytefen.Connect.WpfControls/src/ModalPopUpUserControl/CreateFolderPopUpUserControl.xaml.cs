using System.Windows.Controls;
using System.Windows.Input;

namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    /// <summary>
    /// Interaction logic for CreateFolderPopUpUserControl.xaml: the name of a new folder.
    /// </summary>
    public partial class CreateFolderPopUpUserControl : UserControl
    {
        private string _folderName;

        public string FolderName
        {
            get => _folderName;
            set
            {
                _folderName = value;
                // The dialog's Create button is enabled from the name, so its CanExecute is asked
                // again on every key.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public CreateFolderPopUpUserControl()
        {
            InitializeComponent();

            CreateFolderRoot.DataContext = this;
        }
    }
}
