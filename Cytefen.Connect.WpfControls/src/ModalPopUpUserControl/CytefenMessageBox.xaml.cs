/*
 * Shows a Message string bound through MessageRoot's data context, and limits its size to half the
 * primary screen's height and width.
 */
using System.Windows;
using System.Windows.Controls;


namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    /// <summary>
    /// Interaction logic for MessageBox.xaml
    /// </summary>
    public partial class CytefenMessageBox : UserControl
    {
        /// <summary>
        /// Raises no change notice, so bindings see only the value that is present when they first
        /// read it.
        /// </summary>
        public string Message { get; set; }
        public CytefenMessageBox()
        {
            InitializeComponent();

            MessageRoot.DataContext = this;

            MaxHeight = System.Windows.SystemParameters.PrimaryScreenHeight * 0.5;
            MaxWidth = System.Windows.SystemParameters.PrimaryScreenWidth * 0.5;

        }
    }
}
