using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    /// <summary>
    /// Interaction logic for DeleteWarning.xaml: the question shown before files or folders are
    /// deleted.
    /// </summary>
    public partial class DeleteWarning : UserControl
    {
        public string Message { get; set; }

        public DeleteWarning()
        {
            InitializeComponent();

            DeleteWarningRoot.DataContext = this;
        }
    }
}
