using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.Common
{
    /// <summary>
    /// The "edit metadata" button of a logged mail's details: its inner button carries the control itself as
    /// DataContext and the control carries the LoggedEmailDetails, so a Click handler (TopBarAndContainer's
    /// EditMetadata_OnClick / EditConversationMetadata_OnClick) finds the logged mail from the clicked button.
    /// </summary>
    public class EditMetaDataButton : UserControl
    {
        public EditMetaDataButton()
        {
            Content = new Button { Content = "...", DataContext = this };
        }
    }
}
