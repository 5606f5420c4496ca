/*
 * Binds its XAML to the view model given to the constructor; when a check box is checked or
 * unchecked, it assigns the view model's ExistingFilesCollection back to itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    /// <summary>
    /// Interaction logic for ExistingFileOverwritePopUp.xaml
    /// </summary>
    public partial class ExistingFileOverwritePopUp : UserControl
    {
        public ExistingFileOverwritePopUp(IExistingFileOverWritePopUpCollection viewModel)
        {
            InitializeComponent();

            ExistingFilePopUpRoot.DataContext = viewModel;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // If the data context has been replaced by an object that does not implement this
            // interface, the handler does nothing.
            if (ExistingFilePopUpRoot.DataContext is IExistingFileOverWritePopUpCollection viewModel)
            {
                // Self-assignment leaves the value unchanged and only runs the setter again, so
                // the effect is whatever that setter does.
                viewModel.ExistingFilesCollection = viewModel.ExistingFilesCollection;
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (ExistingFilePopUpRoot.DataContext is IExistingFileOverWritePopUpCollection viewModel)
            {
                viewModel.ExistingFilesCollection = viewModel.ExistingFilesCollection;
            }
        }
    }
}
