/*
 * A dialog that lists the files of an ISaveEmailUpload and records in UserResponse how the user
 * left it. Confirm keeps each file's Selected, Overwrite and RenameText choices, while Cancel and
 * the close button first clear them on every ExistingFiles item, so a caller reading the list
 * after a non-confirm exit finds no selections. Enter acts as a click on Confirm.
 */
using System.Windows;
using System.Windows.Input;

namespace Cytefen.Connect.WpfControls.SaveEmailUpload
{
    public partial class SaveEmailUpload
    {
        public enum Response
        {
            Confirm, Close, Cancel
        }
        /// <summary>
        /// Until a button handler runs, it holds default(Response), which is Confirm, the enum's
        /// first value.
        /// </summary>
        public Response UserResponse { get; private set; }

        public event RoutedEventHandler ConfirmClick;

        public event RoutedEventHandler CancelClick;

        public SaveEmailUpload()
        {
            InitializeComponent();
            Root.DataContext = this;
        }
        
        public static readonly DependencyProperty SaveEmailUploadDataProperty =
            DependencyProperty.Register(
                "SaveEmailUploadData",
                typeof(ISaveEmailUpload),
                typeof(SaveEmailUpload));

        public ISaveEmailUpload SaveEmailUploadData
        {
            get { return (ISaveEmailUpload)GetValue(SaveEmailUploadDataProperty); }
            set { SetValue(SaveEmailUploadDataProperty, value); }
        }
        
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            UserResponse = Response.Confirm;
            Close();
        }
        
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The choices are cleared before Close() is called, so they are already reset by the
            // time the window closes.
            foreach (var item in SaveEmailUploadData.ExistingFiles)
            {
                item.Selected = false;
                item.Overwrite = false;
                item.RenameText = string.Empty;
            }
            UserResponse = Response.Cancel;
            Close();
        }

        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {
            foreach (var item in SaveEmailUploadData.ExistingFiles)
            {
                item.Selected = false;
                item.Overwrite = false;
                item.RenameText = string.Empty;
            }
            UserResponse = Response.Close;
            Close();
        }

        private void Overwrite_CellChecked(object sender, RoutedEventArgs e)
        {
          // Assigns the list to itself, so the line's only effect is whatever the ExistingFiles
          // setter does; the three handlers below repeat it for the other checkbox changes.
          SaveEmailUploadData.ExistingFiles = SaveEmailUploadData.ExistingFiles;
        }

        private void Upload_CellChecked(object sender, RoutedEventArgs e)
        {
            SaveEmailUploadData.ExistingFiles = SaveEmailUploadData.ExistingFiles;
        }

        private void Overwrite_CellUnChecked(object sender, RoutedEventArgs e)
        {
            SaveEmailUploadData.ExistingFiles = SaveEmailUploadData.ExistingFiles;
        }

        private void Upload_CellUnChecked(object sender, RoutedEventArgs e)
        {
            SaveEmailUploadData.ExistingFiles = SaveEmailUploadData.ExistingFiles;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return is handled; it raises Click on the Confirm element, so that element's
            // Click handlers run just as they do for a mouse click.
            if (e.Key == Key.Return)
                Confirm.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }
    }

}
