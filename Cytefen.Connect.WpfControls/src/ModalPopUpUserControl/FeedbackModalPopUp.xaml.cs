using System.Windows.Controls;
using Cytefen.Connect.WpfControls.ModalPopUps;

namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    /// <summary>
    /// The feedback form (product and support rating, comments, suggestions). Shown inside ModalDialog; its fields bind to the given model.
    /// </summary>
    public partial class FeedbackModalPopUp : UserControl
    {
        public FeedbackModalPopUp(IDialogFeedback model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
